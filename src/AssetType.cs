/*
 * Byte-backed asset kinds numbered 0 to 18 with no gaps. When used as a property type, the
 * serialization generator writes each value as a single byte.
 */
namespace Mivolin.Thumbnails
{
    public enum AssetType : byte
    {
        Background = 0,
        Frame = 1,
        Sticker = 2,
        Theme = 3,
        Product = 4,
        Book = 5,
        Overlay = 6,
        Mask = 7,
        Composition = 8,
        LeatherBackground = 9,
        GoldStamping = 10,
        USticker = 11,
        GenuineLeatherBackground = 12,
        TextBubbles = 13,
        SmartGrid = 14,
        Logo = 15,
        FabricBackground = 16,
        FabricDieCutBackground = 17,
        Text = 18
    }
}
