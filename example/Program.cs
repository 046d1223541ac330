/*
 * Builds thumbnail options with a transform, caption, named size and watermark, writes them as an
 * iCode and gCode pair, then parses the pair back and prints each restored value so the output can
 * be checked against the input.
 */
using System;

namespace Mivolin.Thumbnails.Example
{
	public static class Program
	{
		public static void Main()
		{
			var options = new ThumbnailOptions
			{
				ImageId = Guid.Parse("3f2504e0-4f89-11d3-9a0c-0305e82c3301"),
				Transform = new Transform { LeftX = 10, LeftY = 20, RightX = 810, RightY = 620, Rotation = 90 },
				ImageText = new ImageText { Text = "Summer 2026", Position = Position.Bottom, Style = ImageTextStyle.PrintsCount },
				MaxSize = new MaxSize(ThumbnailSize.LargeThumb),
				Watermark = new Watermark { Visibility = ShowWatermark.Always, Position = Position.BottomRight, MaxWidth = 40, Style = WatermarkStyle.Black, Text = "Proof" }
			};

			// Both codes are Base64 with '/' and '+' replaced, so they can be used in a URL
			// unescaped.
			var iCode = options.ICode();
			var gCode = options.GCode();
			Console.WriteLine("iCode: " + iCode);
			Console.WriteLine("gCode: " + gCode);

			var parsed = ThumbnailOptions.Parse(iCode, gCode);
			var t = parsed.Transform;
			Console.WriteLine("ImageId:   " + parsed.ImageId);
			Console.WriteLine("Transform: ({0},{1})-({2},{3}) rotated {4}", t.LeftX, t.LeftY, t.RightX, t.RightY, t.Rotation);
			Console.WriteLine("Text:      {0} at {1}", parsed.ImageText.Text, parsed.ImageText.Position);
			// ActualSize resolves the named LargeThumb to pixel dimensions, while ThumbnailSize
			// prints the name itself.
			Console.WriteLine("Size:      {0} ({1})", parsed.MaxSize.ThumbnailSize, parsed.MaxSize.ActualSize);
			Console.WriteLine("Watermark: {0} '{1}' at {2}, {3}", parsed.Watermark.Visibility, parsed.Watermark.Text, parsed.Watermark.Position, parsed.Watermark.Style);
		}
	}
}
