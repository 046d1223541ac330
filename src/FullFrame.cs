/*
 * Compact-serializable holder of one aspect ratio, where the control byte says whether the float
 * payload follows.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;

	public class FullFrame : ICompactSerializable
	{
		public float AspectRatio { get; set; }

		public FullFrame()
		{
		}

		public FullFrame(float aspectRatio)
		{
			AspectRatio = aspectRatio;
		}

		/// <summary>
		/// An exact 0 ratio gives control byte 0, so it is written as that byte alone and reads
		/// back as 0.
		/// </summary>
		byte ICompactSerializable.GetControlByte() => (byte)(AspectRatio == 0 ? 0 : 1);

		IEnumerable<byte> ICompactSerializable.GetBytes()
		{
			if (((ICompactSerializable)this).GetControlByte() == 0)
			{
				yield break;
			}

			foreach (var b in ByteConverter.GetBytes(AspectRatio))
			{
				yield return b;
			}
		}

		/// <summary>
		/// Reads the float only for a non-zero control byte, mirroring GetBytes.
		/// </summary>
		void ICompactSerializable.Populate(byte controlByte, IEnumerator<byte> bytes)
		{
			if (controlByte == 0)
			{
				return;
			}

			AspectRatio = ByteConverter.GetFloat(bytes);
		}
	}
}
