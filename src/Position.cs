/*
 * Byte-backed placement: None is 0, and the nine positions run row by row from TopLeft (1) to
 * BottomRight (9).
 */
namespace Mivolin.Thumbnails
{
    public enum Position : byte
    {        
        None = 0,        
        TopLeft = 1,
        Top = 2,
        TopRight = 3,
        Left = 4,
        Center = 5,
        Right = 6,
        BottomLeft = 7,
        Bottom = 8,
        BottomRight = 9
    }
}
