/*
 * Byte-backed grid option: None is 0, Grid1x1 is 1.
 */
namespace Mivolin.Thumbnails
{
    public enum Grid : byte
    {
        None = 0,
        Grid1x1 = 1,
    }
}
