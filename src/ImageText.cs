/*
 * Compact-serializable text overlay whose control byte marks presence; the payload is a position
 * byte, a style byte, then the text.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;

	public class ImageText : ICompactSerializable
	{
		public string Text { get; set; }
		public Position Position { get; set; }
		public ImageTextStyle Style { get; set; }

		/// <summary>
		/// Needs non-empty text and a position other than None; otherwise nothing follows and the
		/// style is not kept either.
		/// </summary>
		byte ICompactSerializable.GetControlByte()
		{
			return !string.IsNullOrEmpty(Text) && Position != Position.None
				? (byte)1
				: (byte)0;
		}

		IEnumerable<byte> ICompactSerializable.GetBytes()
		{
			if (((ICompactSerializable)this).GetControlByte() == 0)
			{
				yield break;
			}

			yield return (byte)Position;
			yield return (byte)Style;

			foreach (var b in ByteConverter.GetBytes(Text))
			{
				yield return b;
			}
		}

		/// <summary>
		/// Reads the two single bytes before the string, in the order GetBytes writes them.
		/// </summary>
		void ICompactSerializable.Populate(byte controlByte, IEnumerator<byte> bytes)
		{
			if (controlByte == 0)
			{
				return;
			}

			Position = (Position)ByteConverter.GetByte(bytes);
			Style = (ImageTextStyle)ByteConverter.GetByte(bytes);
			Text = ByteConverter.GetString(bytes);
		}
	}
}
