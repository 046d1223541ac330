/*
 * Contract for option objects that expose a settable MaxSize value.
 */
namespace Mivolin.Thumbnails
{
    public interface IGCodeOptions
    {
        MaxSize MaxSize { get; set; }
    }
}
