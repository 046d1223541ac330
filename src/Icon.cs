/*
 * Byte-backed icon option: None is 0, Lock is 1.
 */
namespace Mivolin.Thumbnails
{
    public enum Icon : byte
    {
        None = 0,
        Lock = 1
    }
}
