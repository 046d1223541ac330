/*
 * Counterpart of MaxSize with int dimensions and no serialization, resolving a named ThumbnailSize
 * or a custom width and height to pixels.
 */
namespace Mivolin.Thumbnails
{
	using System.Drawing;

	public class RenderMaxSize
	{

		public ThumbnailSize ThumbnailSize { get; set; }
		public int ThumbnailWidth { get; set; }
		public int ThumbnailHeight { get; set; }

		/// <summary>
		/// Two int arguments select the (int, int) constructor, giving Custom 0 by 0.
		/// </summary>
		public RenderMaxSize() : this(0, 0)
		{
		}

		public RenderMaxSize(ThumbnailSize size)
		{
			ThumbnailSize = size;
			ThumbnailWidth = 0;
			ThumbnailHeight = 0;
		}

		public RenderMaxSize(int width, int height)
		{
			ThumbnailSize = ThumbnailSize.Custom;
			ThumbnailWidth = width;
			ThumbnailHeight = height;
		}

		public RenderMaxSize(int size)
		{
			ThumbnailSize = ThumbnailSize.Custom;
			ThumbnailWidth = size;
			ThumbnailHeight = size;
		}

		public Size ActualSize
		{
			get
			{
				if (ThumbnailSize == ThumbnailSize.Custom)
				{
					return new Size(ThumbnailWidth, ThumbnailHeight);
				}

				// Named sizes read MaxSizeAttribute from the enum member; a member without one
				// gives 50 by 50.
				var attribs = (MaxSizeAttribute[])ThumbnailSize.GetType()
													.GetField(ThumbnailSize.ToString())
													.GetCustomAttributes(typeof(MaxSizeAttribute), false);
				var attrib = attribs.Length == 0 ? new MaxSizeAttribute(50) : attribs[0];

				return new Size(attrib.Width, attrib.Height);
			}
		}
	}
}
