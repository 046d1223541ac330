/*
 * Compact-serializable rectangle given by two corners as unsigned 16-bit coordinates. The control
 * byte is 0 for an empty rectangle, which then has no payload. Otherwise GetCoordinates writes
 * LeftX, LeftY, RightX and RightY, and PopulateCoordinates reads them back in that order. Both
 * helpers are protected, so derived types can reuse the layout.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;

	public class Rectangle : ICompactSerializable
	{
		public ushort LeftX { get; set; }
		public ushort LeftY { get; set; }
		public ushort RightX { get; set; }
		public ushort RightY { get; set; }

		/// <summary>
		/// Empty means zero or negative width or height; the ushort values are promoted to int
		/// before subtracting, so e.g. LeftX 10 and RightX 4 give -6 and count as empty instead of
		/// wrapping.
		/// </summary>
		byte ICompactSerializable.GetControlByte() => (byte)(IsEmpty ? 0 : 1);

		IEnumerable<byte> ICompactSerializable.GetBytes()
		{
			if (((ICompactSerializable)this).GetControlByte() == 0)
			{
				yield break;
			}

			foreach (var b in GetCoordinates())
			{
				yield return b;
			}
		}

		/// <summary>
		/// A zero control byte keeps the current coordinates, so an empty rectangle reads back as
		/// all zeros only on a fresh instance.
		/// </summary>
		void ICompactSerializable.Populate(byte controlByte, IEnumerator<byte> bytes)
		{
			if (controlByte == 0)
			{
				return;
			}

			PopulateCoordinates(bytes);
		}

		/// <summary>
		/// Returns <c>true</c> if the rectangle is empty and <c>false</c> otherwise.
		/// </summary>
		public bool IsEmpty => RightX - LeftX <= 0 || RightY - LeftY <= 0;

		protected IEnumerable<byte> GetCoordinates()
		{
			foreach (var b in ByteConverter.GetBytes(LeftX))
			{
				yield return b;
			}

			foreach (var b in ByteConverter.GetBytes(LeftY))
			{
				yield return b;
			}

			foreach (var b in ByteConverter.GetBytes(RightX))
			{
				yield return b;
			}

			foreach (var b in ByteConverter.GetBytes(RightY))
			{
				yield return b;
			}
		}

		protected void PopulateCoordinates(IEnumerator<byte> bytes)
		{
			LeftX = ByteConverter.GetUInt16(bytes);
			LeftY = ByteConverter.GetUInt16(bytes);
			RightX = ByteConverter.GetUInt16(bytes);
			RightY = ByteConverter.GetUInt16(bytes);
		}
	}
}
