/*
 * Plain settings for a picture frame, its up to three mats and engraving, with no serialization
 * logic.
 */
namespace Mivolin.Thumbnails
{
	public class FrameOptions
	{
		public string FramePath { get; set; }
		public string TopMatColor { get; set; }
		public double TopMatWidth { get; set; }
		public string SecondMatColor { get; set; }
		public string ThirdMatColor { get; set; }
		public double SecondMatWidth { get; set; }
		/// <summary>
		/// Derived, not stored: a third mat takes the second mat's width when it has a colour, and
		/// is 0 otherwise.
		/// </summary>
		public double ThirdMatWidth => ThirdMatColor == null ? 0 : SecondMatWidth;
		public string EngravingCode { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }
		public double FrameWidth { get; set; }
		public double MatGap { get; set; }
	}
}
