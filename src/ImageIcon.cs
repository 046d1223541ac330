/*
 * Packs an icon and a grid choice into the control byte alone, with no payload bytes.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;

	public class ImageIcon : ICompactSerializable
	{
		public Icon Icon { get; set; }
		public Grid Grid { get; set; }

		/// <summary>
		/// Icon takes the low four bits and Grid the high four, e.g. Icon 3 and Grid 2 give 0x23;
		/// each value must fit in 0 to 15 to survive the round trip.
		/// </summary>
		byte ICompactSerializable.GetControlByte() => (byte)((byte)Icon | ((byte)Grid << 4));

		IEnumerable<byte> ICompactSerializable.GetBytes()
		{
			yield break;
		}

		void ICompactSerializable.Populate(byte controlByte, IEnumerator<byte> bytes)
		{
			Icon = (Icon)(controlByte & 0x0f);
			Grid = (Grid)((controlByte & 0xf0) >> 4);
		}
	}
}
