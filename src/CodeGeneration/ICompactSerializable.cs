/*
 * Contract for values written as one control byte plus data bytes, then rebuilt from both by
 * Populate.
 */
using System.Collections.Generic;

namespace Mivolin.Thumbnails.CodeGeneration
{
    public interface ICompactSerializable
    {
        byte GetControlByte();
        IEnumerable<byte> GetBytes();
        void Populate(byte controlByte, IEnumerator<byte> bytes);
    }
}
