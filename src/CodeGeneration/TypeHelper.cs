/*
 * Extension that returns a type's public parameterless constructor and throws ArgumentException
 * naming the type when there is none. The populate generator uses it to create property values.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Mivolin.Thumbnails.CodeGeneration
{
    internal static class TypeHelper
    {
        public static ConstructorInfo GetConstructorWithoutParameters(this Type type)
        {
            var ctor = type.GetConstructor(Type.EmptyTypes);
            if (ctor == null)
            {
                throw new ArgumentException(string.Format("Failed to locate parameterless constructor for type ({0})", type.FullName));
            }
            return ctor;
        }
    }
    
}
