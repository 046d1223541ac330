/*
 * Converts values to and from a compact byte stream. Each GetBytes overload lazily yields the
 * encoding of one value, and each Get method reads one value back by advancing a shared
 * IEnumerator<byte>. Integers are written little-endian by hand, while float, double and Guid use
 * the BitConverter and Guid.ToByteArray layouts. Strings carry an Int16 UTF-8 byte-count prefix,
 * and nullable values carry a leading flag byte. Because the readers just consume the next bytes,
 * values must be read in the same order and with the same types they were written, and a reader
 * that runs out of bytes throws ParseThumbnailOptionsException.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Text;
using System.Web;

namespace Mivolin.Thumbnails.CodeGeneration;

public static class ByteConverter
{
    /// <summary>
    /// Reads one raw byte; MoveNext is called before Current, so a fresh enumerator starts at the
    /// first byte.
    /// </summary>
    public static byte GetByte(IEnumerator<byte> bytes)
    {
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        return bytes.Current;
    }

    public static bool GetBool(IEnumerator<byte> bytes)
    {
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        // Only the byte 1 reads as true; 0 and every other value read as false.
        return bytes.Current == 1;
    }

    public static Int16 GetInt16(IEnumerator<byte> bytes)
    {
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var first = bytes.Current;
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var second = bytes.Current;

        // Little-endian: bytes 0x34, 0x12 give 0x1234 (4660); bytes 0xFF, 0xFF give 0xFFFF, which
        // the cast turns into -1.
        return (Int16)(first | (second << 8));
    }
    public static UInt16 GetUInt16(IEnumerator<byte> bytes)
    {
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var first = bytes.Current;
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var second = bytes.Current;

        return (UInt16)(first | (second << 8));
    }

    public static Int32 GetInt32(IEnumerator<byte> bytes)
    {
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var first = bytes.Current;
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var second = bytes.Current;
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var third = bytes.Current;
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var fourth = bytes.Current;

        // Each byte is promoted to int before shifting, so the fourth byte lands in the sign bit:
        // 0xFF, 0xFF, 0xFF, 0xFF gives -1.
        return first | (second << 8) | (third << 16) | (fourth << 24);
    }

    public static Int32? GetInt32Nullable(IEnumerator<byte> bytes)
    {
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        // The flag byte must be exactly 1 for a value to follow; any other flag returns null and
        // consumes nothing more.
        var isNotNull = bytes.Current == 1;
        if (!isNotNull) { return null; }
        return GetInt32(bytes);
    }

    public static float GetFloat(IEnumerator<byte> bytes)
    {
        byte[] array = new byte[4];
        for (int i = 0; i < 4; i++)
        {
            if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
            array[i] = bytes.Current;
        }

        // Byte order follows BitConverter, that is the running machine's endianness, matching
        // GetBytes(float).
        return BitConverter.ToSingle(array, 0);
    }

    public static Guid GetGuid(IEnumerator<byte> bytes)
    {
        byte[] array = new byte[16];
        for (int i = 0; i < 16; i++)
        {
            if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
            array[i] = bytes.Current;
        }

        // The Guid(byte[]) constructor reverses Guid.ToByteArray, so bytes written by
        // GetBytes(Guid) round-trip.
        return new Guid(array);
    }

    public static double GetDouble(IEnumerator<byte> bytes)
    {
        var bitsInDoubble = 64;
        var bitsInByte = 8;
        byte[] array = new byte[bitsInDoubble / bitsInByte];
        for (int i = 0; i < (bitsInDoubble / bitsInByte); i++)
        {
            if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
            array[i] = bytes.Current;
        }

        return BitConverter.ToDouble(array, 0);
    }

    public static Guid? GetGuidNullable(IEnumerator<byte> bytes)
    {
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var isNotNull = bytes.Current == 1;
        if (!isNotNull) { return null; }
        return GetGuid(bytes);
    }

    public static bool? GetBoolNullable(IEnumerator<byte> bytes)
    {
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var isNotNull = bytes.Current == 1;
        if (!isNotNull) { return null; }
        return GetBool(bytes);
    }

    public static string GetString(IEnumerator<byte> bytes)
    {
        // The length prefix is the UTF-8 byte count, not the character count; a prefix of 0 yields
        // an empty string.
        var stringSize = GetInt16(bytes);
        byte[] array = new byte[stringSize];
        for (int i = 0; i < stringSize; i++)
        {
            if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
            array[i] = bytes.Current;
        }

        return System.Text.Encoding.UTF8.GetString(array);
    }

    public static double? GetDoudleNullable(IEnumerator<byte> bytes)
    {
        if (!bytes.MoveNext()) { throw new ParseThumbnailOptionsException(); }
        var isNotNull = bytes.Current == 1;
        if (!isNotNull) { return null; }
        return GetDouble(bytes);
    }


    /// <summary>
    /// Iterator methods run lazily, so no bytes are computed until the result is enumerated. A
    /// value writes flag 1 plus 16 bytes, and null writes the single byte 0.
    /// </summary>
    public static IEnumerable<byte> GetBytes(Guid? value)
    {
        if (value != null)
        {
            yield return 1;
            var bytes = (value ?? Guid.Empty).ToByteArray();
            foreach (var item in bytes)
            {
                yield return item;
            }
        }
        else
        {
            yield return 0;
        }
    }

    public static IEnumerable<byte> GetBytes(Guid value)
    {
        var bytes = value.ToByteArray();
        foreach (var item in bytes)
        {
            yield return item;
        }
    }

    public static IEnumerable<byte> GetBytes(byte value)
    {
        yield return value;
    }

    public static IEnumerable<byte> GetBytes(bool value)
    {
        yield return value == true ? (byte)1 : (byte)0;
    }

    public static IEnumerable<byte> GetBytes(Int16 value)
    {
        yield return (byte)(0xFF & value);
        // Arithmetic shift keeps the sign bits, so -1 writes 0xFF, 0xFF, which GetInt16 turns back
        // into -1.
        yield return (byte)(0xFF & (value >> 8));
    }

    public static IEnumerable<byte> GetBytes(UInt16 value)
    {
        yield return (byte)(0xFF & value);
        yield return (byte)(0xFF & (value >> 8));
    }

    public static IEnumerable<byte> GetBytes(Int32 value)
    {
        yield return (byte)(0xFF & value);
        yield return (byte)(0xFF & (value >> 8));
        yield return (byte)(0xFF & (value >> 16));
        yield return (byte)(0xFF & (value >> 24));
    }

    public static IEnumerable<byte> GetBytes(double? value)
        {
            if (value != null)
            {
                yield return 1;
                var bytes = BitConverter.GetBytes(value.Value);
                foreach (var item in bytes)
                {
                    yield return item;
                }
            }
            else
            {
                yield return 0;
            }
        }
    public static IEnumerable<byte> GetBytes(Int32? value)
    {
        if (value != null)
        {
            yield return 1;
            // Delegates to the Int32 overload, so a present value takes 5 bytes: the flag plus
            // four little-endian bytes.
            var bytes = GetBytes(value.Value);
            foreach (var item in bytes)
            {
                yield return item;
            }
        }
        else
        {
            yield return 0;
        }
    }
        public static IEnumerable<byte> GetBytes(bool? value)
    {
        if (value != null)
        {
            yield return 1;
            var bytes = GetBytes(value.Value);
            foreach (var item in bytes)
            {
                yield return item;
            }
        }
        else
        {
            yield return 0;
        }
    }

    public static IEnumerable<byte> GetBytes(float value)
    {
        var bytes = BitConverter.GetBytes(value);
        foreach (var item in bytes)
        {
            yield return item;
        }
    }

    public static IEnumerable<byte> GetBytes(string value)
    {
        // Null is written as an empty string, so it reads back as "" rather than null; the output
        // is just 00 00.
        if (value == null) { value = ""; }
        // Example: "hé" has 3 UTF-8 bytes, giving 03 00 68 C3 A9.
        Int16 size = (Int16)System.Text.Encoding.UTF8.GetByteCount(value);

        foreach (var item in GetBytes(size))
        {
            yield return item;
        }
        foreach (var item in System.Text.Encoding.UTF8.GetBytes(value))
        {
            yield return item;
        }
    }

    /// <summary>
    /// Wraps an array as the IEnumerator&lt;byte&gt; that the Get methods advance. One enumerator
    /// should be shared across all reads of a buffer so each read continues where the previous one
    /// stopped.
    /// </summary>
    public static IEnumerator<byte> EnumerateArray(byte[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            yield return array[i];
        }
    }
}
