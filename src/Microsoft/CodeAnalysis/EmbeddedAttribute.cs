/*
 * Empty internal marker attribute in the Microsoft.CodeAnalysis namespace, declaring no members.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
	}
}
