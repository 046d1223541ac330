/*
 * Compact-serializable mount setting. A control byte flags presence, and then the size, colour,
 * Large flag and scale follow in that order.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;

	public class MountColor : ICompactSerializable
	{
		public double? MountSize { get; set; }
		public float Scale { get; set; }
		public string Color { get; set; }
		public bool Large { get; set; }

		/// <summary>
		/// Present only with a non-empty colour and a non-zero size; e.g. a colour with a null size
		/// gives 0, so Large and Scale are not written.
		/// </summary>
		public byte GetControlByte()
		{
			return !string.IsNullOrEmpty(Color) && MountSize.GetValueOrDefault() != 0
				? (byte)1
				: (byte)0;
		}

		public IEnumerable<byte> GetBytes()
		{
			if (GetControlByte() == 0) yield break;

			foreach (var b in ByteConverter.GetBytes(MountSize))
			{
				yield return b;
			}
			foreach (var b in ByteConverter.GetBytes(Color))
			{
				yield return b;
			}
			foreach (var b in ByteConverter.GetBytes(Large))
			{
				yield return b;
			}
			foreach (var b in ByteConverter.GetBytes(Scale))
			{
				yield return b;
			}
		}

		/// <summary>
		/// Reads the fields in the order GetBytes writes them; a zero control byte leaves every
		/// property at its current value.
		/// </summary>
		public void Populate(byte controlByte, IEnumerator<byte> bytes)
		{
			if (controlByte == 0)
			{
				return;
			}

			MountSize = ByteConverter.GetDoudleNullable(bytes);
			Color = ByteConverter.GetString(bytes);
			Large = ByteConverter.GetBool(bytes);
			Scale = ByteConverter.GetFloat(bytes);
		}
	}
}
