/*
 * Describes a thumbnail size limit as either a named ThumbnailSize or a custom width and height,
 * and resolves it to pixels. In the compact form the control byte is the ThumbnailSize value
 * itself. Only Custom adds a payload, two 16-bit values for width then height, so a named size
 * costs a single byte.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;
	using System.Drawing;

	public class MaxSize : ICompactSerializable
	{
		public ThumbnailSize ThumbnailSize { get; set; }
		public short ThumbnailWidth { get; set; }
		public short ThumbnailHeight { get; set; }

		/// <summary>
		/// Two arguments select the (short, short) constructor, so the default is Custom 0 by 0.
		/// </summary>
		public MaxSize() : this(0, 0)
		{
		}

		public MaxSize(ThumbnailSize size)
		{
			ThumbnailSize = size;
			ThumbnailWidth = 0;
			ThumbnailHeight = 0;
		}

		public MaxSize(short width, short height)
		{
			ThumbnailSize = ThumbnailSize.Custom;
			ThumbnailWidth = width;
			ThumbnailHeight = height;
		}

		/// <summary>
		/// Square custom limit, e.g. 200 gives 200 by 200.
		/// </summary>
		public MaxSize(short size)
		{
			ThumbnailSize = ThumbnailSize.Custom;
			ThumbnailWidth = size;
			ThumbnailHeight = size;
		}

		public Size ActualSize
		{
			get
			{
				// Custom returns the stored numbers as they are, even 0 by 0.
				if (ThumbnailSize == ThumbnailSize.Custom)
				{
					return new Size(ThumbnailWidth, ThumbnailHeight);
				}

				// Named sizes take their dimensions from a MaxSizeAttribute on the enum member; a
				// member without one, or an undefined value, falls back to 50 by 50.
				var attribs = (MaxSizeAttribute[])ThumbnailSize.GetType()
													.GetField(ThumbnailSize.ToString())
													?.GetCustomAttributes(typeof(MaxSizeAttribute), false);
				var attrib = attribs == null || attribs.Length == 0 ? new MaxSizeAttribute(50) : attribs[0];

				return new Size(attrib.Width, attrib.Height);
			}
		}

		/// <summary>
		/// The enum value is cast straight to a byte, so its numeric value must fit in one byte.
		/// </summary>
		byte ICompactSerializable.GetControlByte() => (byte)ThumbnailSize;

		IEnumerable<byte> ICompactSerializable.GetBytes()
		{
			if (ThumbnailSize != ThumbnailSize.Custom)
			{
				yield break;
			}

			foreach (var b in ByteConverter.GetBytes(ThumbnailWidth))
			{
				yield return b;
			}
			foreach (var b in ByteConverter.GetBytes(ThumbnailHeight))
			{
				yield return b;
			}
		}

		/// <summary>
		/// ThumbnailSize is restored from the control byte before the payload check, so the control
		/// byte is needed even when no bytes follow.
		/// </summary>
		void ICompactSerializable.Populate(byte controlByte, IEnumerator<byte> bytes)
		{
			ThumbnailSize = (ThumbnailSize)controlByte;
			
			if (ThumbnailSize != ThumbnailSize.Custom)
			{
				return;
			}

			ThumbnailWidth = ByteConverter.GetInt16(bytes);
			ThumbnailHeight = ByteConverter.GetInt16(bytes);
		}
	}
}
