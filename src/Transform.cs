/*
 * Adds rotation and two flags to a rectangle and serialises them as one compact piece: control
 * byte 0 means no body, otherwise coordinates, rotation as a 16-bit value and the two flag bytes
 * follow.
 */
using System.Collections.Generic;
using Mivolin.Thumbnails.CodeGeneration;

namespace Mivolin.Thumbnails
{
    public class Transform : Rectangle, ICompactSerializable
    {
        public short Rotation { get; set; }
        public bool AutoCorrect { get; set; }
        public bool FlipHorizontal { get; set; }

        byte ICompactSerializable.GetControlByte()
        {
            // Any rotation or flag alone forces a body, even when the rectangle is empty.
            return IsEmpty && Rotation == 0 && (AutoCorrect == false) && (FlipHorizontal == false) ? (byte)0 : (byte)1;
        }

        IEnumerable<byte> ICompactSerializable.GetBytes()
        {
            if (((ICompactSerializable) this).GetControlByte() == 0)
                yield break;
            foreach (var b in GetCoordinates())
            {
                yield return b;
            }
            foreach (var b in ByteConverter.GetBytes(Rotation))
            {
                yield return b;
            }
            yield return AutoCorrect ? (byte)1 : (byte)0;
            yield return FlipHorizontal ? (byte) 1 : (byte) 0;
        }

        /// <summary>
        /// Reads in GetBytes' order; any non-zero flag byte counts as true, and a zero control byte
        /// leaves all fields unchanged.
        /// </summary>
        void ICompactSerializable.Populate(byte controlByte, IEnumerator<byte> bytes)
        {
            if (controlByte == 0)
                return;
            PopulateCoordinates(bytes);
            Rotation = ByteConverter.GetInt16(bytes);
            AutoCorrect = ByteConverter.GetByte(bytes) != 0;
            FlipHorizontal = ByteConverter.GetByte(bytes) != 0;
        }
    }
}
