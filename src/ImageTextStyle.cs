/*
 * Byte-backed style value with no member at zero, so the default value has no name.
 */
namespace Mivolin.Thumbnails
{
    public enum ImageTextStyle : byte
    {        
        PrintsCount = 0x01
    }
}
