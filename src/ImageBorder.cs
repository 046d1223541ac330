/*
 * Compact-serializable image border. The control byte flags whether a border is present, and only
 * then do width, height, colour and scale follow in that fixed order.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;

	public class ImageBorder : ICompactSerializable
	{
		public string Color { get; set; }
		public double? Width { get; set; }
		public double? Height { get; set; }
		public float Scale { get; set; }

		public IEnumerable<byte> GetBytes()
		{
			if (GetControlByte() == 0)
			{
				yield break;
			}

			foreach (var b in ByteConverter.GetBytes(Width))
			{
				yield return b;
			}
			foreach (var b in ByteConverter.GetBytes(Height))
			{
				yield return b;
			}
			foreach (var b in ByteConverter.GetBytes(Color))
			{
				yield return b;
			}
			foreach (var b in ByteConverter.GetBytes(Scale))
			{
				yield return b;
			}
		}

		/// <summary>
		/// A border counts only with a non-empty colour and at least one non-zero dimension; e.g.
		/// colour set, Width 0 and Height null gives 0, so nothing else is written and Scale is not
		/// kept.
		/// </summary>
		public byte GetControlByte()
		{
			return !string.IsNullOrEmpty(Color) && (Width.GetValueOrDefault() != 0 || Height.GetValueOrDefault() != 0)
				? (byte)1 : (byte)0;
		}

		/// <summary>
		/// Must read in exactly the order GetBytes writes: Width, Height, Color, then Scale.
		/// </summary>
		public void Populate(byte controlByte, IEnumerator<byte> bytes)
		{
			if (controlByte == 0) return;

			Width = ByteConverter.GetDoudleNullable(bytes);
			Height = ByteConverter.GetDoudleNullable(bytes);
			Color = ByteConverter.GetString(bytes);
			Scale = ByteConverter.GetFloat(bytes);
		}
	}
}
