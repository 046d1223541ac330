namespace Mivolin.Thumbnails
{
    /// <summary>
    /// Defines color filter that must be applied on image.
    /// </summary>    
    public enum ImageFilter
    {
        /// <summary>
        /// No color filter.
        /// </summary>
        None = 0,

        /// <summary>
        /// Sepia color filter.
        /// </summary>
        Sepia = 1,

        /// <summary>
        /// Black and White color filter.
        /// </summary>
        BW = 2
    }
}
