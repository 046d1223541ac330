/*
 * Byte-backed watermark visibility choice: Never is 0, Always is 1, OnLargeImage is 2.
 */
namespace Mivolin.Thumbnails
{
    public enum ShowWatermark : byte
    {
        Never = 0, 
        Always = 1, 
        OnLargeImage = 2
    }
}
