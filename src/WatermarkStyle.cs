namespace Mivolin.Thumbnails
{
    /// <summary>
    /// Watermark image style.
    /// </summary>
    public enum WatermarkStyle : byte
    {
        /// <summary>
        /// Black watermark.
        /// </summary>
        Black = 0x01,

        /// <summary>
        /// White watermark.
        /// </summary>
        White = 0x02
    }
}
