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
		/// The count is capped at 127, so at most the first 127 points are kept.
		/// </summary>
		byte ICompactSerializable.GetControlByte() => (byte)System.Math.Min(Coordinates.Count, 0x7f);

		IEnumerable<byte> ICompactSerializable.GetBytes()
		{
			byte length = ((ICompactSerializable)this).GetControlByte();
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
