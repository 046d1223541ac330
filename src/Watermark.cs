/*
 * Describes a watermark and serialises it as a compact piece whose control byte is the Visibility
 * value itself, so a Never watermark costs one byte and no body.
 */
using System.Collections.Generic;
using Mivolin.Thumbnails.CodeGeneration;

namespace Mivolin.Thumbnails
{
    public class Watermark : ICompactSerializable
    {
        public string Text { get; set; }
        public byte Transparecncy { get; set; }
        public ShowWatermark Visibility { get; set; }
        public Position Position { get; set; }
        public byte MaxWidth { get; set; }
        public WatermarkStyle Style { get; set; }

        byte ICompactSerializable.GetControlByte()
        {
            // The cast keeps only the low byte of the enum value, which Populate turns straight
            // back into Visibility.
            return (byte)Visibility;
        }

        IEnumerable<byte> ICompactSerializable.GetBytes()
        {
            if (Visibility == ShowWatermark.Never)
                yield break;
            yield return Transparecncy;
            yield return (byte)Position;
            yield return MaxWidth;
            yield return (byte)Style;
            foreach (byte bT in ByteConverter.GetBytes(Text))
            {
                yield return bT;
            }
        }

        void ICompactSerializable.Populate(byte controlByte, IEnumerator<byte> bytes)
        {
            // Visibility is set before the early return, so a Never byte hides the watermark while
            // the other fields keep their old values.
            Visibility = (ShowWatermark)controlByte;
            if (Visibility == ShowWatermark.Never)
                return;
            Transparecncy = ByteConverter.GetByte(bytes);
            Position = (Position)ByteConverter.GetByte(bytes);
            MaxWidth = ByteConverter.GetByte(bytes);
            Style = (WatermarkStyle) ByteConverter.GetByte(bytes);
            Text = ByteConverter.GetString(bytes);
        }
    }
}
