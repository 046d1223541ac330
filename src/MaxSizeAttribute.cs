/*
 * Attribute placed on ThumbnailSize members to give their pixel dimensions, read by ActualSize in
 * MaxSize and RenderMaxSize.
 */
namespace Mivolin.Thumbnails
{
	using System;

	public class MaxSizeAttribute : Attribute
	{
		public short Width { get; set; }
		public short Height { get; set; }

		public MaxSizeAttribute(short width, short height)
		{
			Width = width;
			Height = height;
		}

		/// <summary>
		/// A single value gives a square, e.g. 50 means 50 by 50.
		/// </summary>
		public MaxSizeAttribute(short maxWidth)
		{
			Width = maxWidth;
			Height = maxWidth;
		}
	}
}
