/*
 * Tests each option piece alone through ICompactSerializable: Write captures the control byte and
 * body a piece produces, and Read feeds them to Populate on a fresh instance. They check that a
 * zero control byte means no body, which incomplete pieces collapse to it, and how named and
 * custom sizes are laid out.
 */
using System;
using System.Linq;
using Mivolin.Thumbnails.CodeGeneration;
using Xunit;

namespace Mivolin.Thumbnails.Tests
{
	public class PieceTests
	{
		private static (byte Control, byte[] Body) Write(ICompactSerializable piece) => (piece.GetControlByte(), piece.GetBytes().ToArray());

		/// <summary>
		/// Read shares no state with the written piece, so any restored field must have passed
		/// through the control byte or the body.
		/// </summary>
		private static T Read<T>(ICompactSerializable piece) where T : ICompactSerializable, new()
		{
			var (control, body) = Write(piece);
			var back = new T();
			back.Populate(control, ByteConverter.EnumerateArray(body));
			return back;
		}

		[Fact]
		public void HiddenWatermarkWritesNoBody()
		{
			var hidden = new Watermark { Visibility = ShowWatermark.Never, Text = "lost", MaxWidth = 9 };
			var back = Read<Watermark>(hidden);

			Assert.Equal(0, Write(hidden).Control);
			Assert.Empty(Write(hidden).Body);
			// Text was set but comes back null, since a hidden watermark writes nothing.
			Assert.Equal((ShowWatermark.Never, null), (back.Visibility, back.Text));
		}

		[Fact]
		public void PiecesAreWrittenOnlyWhenComplete()
		{
			Assert.Equal(0, Write(new ImageText { Text = "x", Position = Position.None }).Control);
			Assert.Equal(0, Write(new ImageText { Text = "", Position = Position.Top }).Control);
			Assert.Equal(1, Write(new ImageText { Text = "x", Position = Position.Top }).Control);

			Assert.Empty(Write(new ImageBorder { Width = 2, Scale = 3 }).Body);
			// A border needs a color and a nonzero width or height, and a mount a color and a
			// nonzero size; otherwise the control byte is 0.
			Assert.Equal(0, Write(new ImageBorder { Color = "red", Width = 0, Height = null }).Control);
			Assert.Equal(1, Write(new ImageBorder { Color = "red", Height = 1 }).Control);

			Assert.Empty(Write(new MountColor { MountSize = 2, Large = true }).Body);
			Assert.Equal(0, Write(new MountColor { Color = "red", MountSize = 0 }).Control);
			Assert.Equal(1, Write(new MountColor { Color = "red", MountSize = 1 }).Control);
		}

		[Fact]
		public void TransformWithOnlyRotationOrFlagRoundTrips()
		{
			Assert.Equal(0, Write(new Transform()).Control);
			Assert.Equal(90, Read<Transform>(new Transform { Rotation = 90 }).Rotation);
			Assert.True(Read<Transform>(new Transform { AutoCorrect = true }).AutoCorrect);
			Assert.True(Read<Transform>(new Transform { FlipHorizontal = true }).FlipHorizontal);
		}

		[Fact]
		public void ImageIconPacksIconAndGridInOneByte()
		{
			var icon = new ImageIcon { Icon = Icon.Lock, Grid = Grid.Grid1x1 };

			Assert.Equal(0x11, Write(icon).Control);
			Assert.Empty(Write(icon).Body);
			var back = Read<ImageIcon>(icon);
			Assert.Equal((Icon.Lock, Grid.Grid1x1), (back.Icon, back.Grid));
		}

		[Fact]
		public void NamedSizeIsControlByteAloneAndCustomAddsDimensions()
		{
			var named = Write(new MaxSize(ThumbnailSize.MyProjectsThumb));
			var custom = Write(new MaxSize(300, 200));

			Assert.Equal((0x0D, 0), (named.Control, named.Body.Length));
			Assert.Equal(0, custom.Control);
			// 300 is 0x012C and 200 is 0x00C8, each written as two little-endian bytes after the
			// control byte 0 that marks a custom size.
			Assert.Equal(new byte[] { 0x2C, 0x01, 0xC8, 0x00 }, custom.Body);
			var back = Read<MaxSize>(new MaxSize(300, 200));
			Assert.Equal((ThumbnailSize.Custom, 300, 200), (back.ThumbnailSize, back.ThumbnailWidth, back.ThumbnailHeight));
		}
	}
}
