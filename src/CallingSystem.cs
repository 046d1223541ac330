namespace Mivolin.Thumbnails
{
    /// <summary>
    /// Represents integration system that calls thumbnail generation service.
    /// </summary>
    public enum CallingSystem : byte
    {
        /// <summary>
        /// Unspecified system.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Lab.
        /// </summary>
        Lab,

        /// <summary>
        /// Pix.
        /// </summary>
        Pix
    }
}
