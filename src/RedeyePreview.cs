namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;
	using System.Drawing;

	/// <summary>
	/// Contains list of coordinates representing redeyes automatically detected on a picture.
	/// </summary>
	public class RedeyePreview : ICompactSerializable
	{
		public IList<Point> Coordinates { get; set; }

		public RedeyePreview()
		{
			Coordinates = new List<Point>();
		}

		/// <summary>
		/// The count is masked to seven bits, so at most 127 points are kept; with 130 points only
		/// the first 2 are written, as 130 &amp; 0x7f is 2.
		/// </summary>
		byte ICompactSerializable.GetControlByte() => (byte)(Coordinates.Count & 0x7f);

		IEnumerable<byte> ICompactSerializable.GetBytes()
		{
			byte length = (byte)(Coordinates.Count & 0x7f);
			for (int i = 0; i < length; i++)
			{
				var point = Coordinates[i];

				// Coordinates are cast to short, so values outside -32768 to 32767 wrap.
				foreach (var b in ByteConverter.GetBytes((short)point.X))
				{
					yield return b;
				}

				foreach (var b in ByteConverter.GetBytes((short)point.Y))
				{
					yield return b;
				}
			}
		}

		void ICompactSerializable.Populate(byte controlByte, IEnumerator<byte> bytes)
		{
			// Points are appended to the existing list, so parsing into a populated instance adds
			// to it.
			for (int i = 0; i < controlByte; i++)
			{
				Point point = new Point
				{
					X = ByteConverter.GetInt16(bytes),
					Y = ByteConverter.GetInt16(bytes),
				};
				Coordinates.Add(point);
			}
		}
	}
}
