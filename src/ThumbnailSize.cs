/*
 * Byte-backed thumbnail sizes, each tagged with a MaxSizeAttribute maxWidth; Custom carries 0.
 * Three members also carry a System.ComponentModel Description whose text equals their width.
 * Widths don't follow enum value order: MyProjectsThumb (0x0D) has 160 while VeryVeryLargeThumb
 * (0x0C) has 1440, so a higher value does not mean a larger size.
 */
using System.ComponentModel;

namespace Mivolin.Thumbnails
{
    public enum ThumbnailSize : byte
    {
        [MaxSizeAttribute(maxWidth: 0)]
        Custom = 0,

        [MaxSizeAttribute(maxWidth: 50)]
        LightboxThumb = 0x01,

        [MaxSizeAttribute(maxWidth: 60)]
        MiniThumb = 0x02,

        [MaxSizeAttribute(maxWidth: 90)]
        SmallThumb = 0x03,

        [MaxSizeAttribute(maxWidth: 120)]
        LargeThumb = 0x04,

        [MaxSizeAttribute(maxWidth: 355)]
        [Description("355")]
        CropPic = 0x05,

        [MaxSizeAttribute(maxWidth: 295)]
        EditPic = 0x06,

        [MaxSizeAttribute(maxWidth: 350)]
        Lightbox = 0x07,

        [MaxSizeAttribute(maxWidth: 198)]
        [Description("198")]
        SharedPic = 0x08,

        [MaxSizeAttribute(maxWidth: 110)]
        MobileImg = 0x09,

        [MaxSizeAttribute(maxWidth: 150)]
        MiddleThumb = 0x0A,

        [MaxSizeAttribute(maxWidth: 1024)]
        [Description("1024")]
        VeryLargeThumb = 0x0B,

        [MaxSizeAttribute(maxWidth: 1440)]
        VeryVeryLargeThumb = 0x0C,

        [MaxSizeAttribute(maxWidth: 160)]
        MyProjectsThumb = 0x0D
    }
}
