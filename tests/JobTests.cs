/*
 * Round-trip and behaviour tests for the thumbnail option types. FullOptions builds one instance
 * with every piece set away from its default, each code pair is written and parsed back, and
 * AssertFull checks every field against literals. Further tests fill product, photo book, smart
 * print and home decor options through PopulateFromCodes from a dictionary of named codes, and
 * cover the coordinate mapping, named sizes and the attribute-driven serializer on a test-owned
 * generic type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Mivolin.Thumbnails.CodeGeneration;
using Xunit;

namespace Mivolin.Thumbnails.Tests
{
	public class JobTests
	{
		private static readonly Guid Id = Guid.Parse("3f2504e0-4f89-11d3-9a0c-0305e82c3301");

		/// <summary>
		/// Values are chosen to catch lossy encodings: a negative redeye X, a null border height
		/// beside a set width, a fractional frame ratio and scale, and two flags that default to
		/// false set to true.
		/// </summary>
		internal static ThumbnailOptions FullOptions() => new ThumbnailOptions
		{
			ImageId = Id,
			Transform = new Transform { LeftX = 1, LeftY = 2, RightX = 801, RightY = 602, Rotation = 270, AutoCorrect = true, FlipHorizontal = true },
			CropRectangle = new Rectangle { LeftX = 10, LeftY = 20, RightX = 300, RightY = 400 },
			FullFrame = new FullFrame(1.5f),
			ImageText = new ImageText { Text = "Hello", Position = Position.Top, Style = ImageTextStyle.PrintsCount },
			Redeye = new RedeyePreview { Coordinates = new List<Point> { new Point(5, 6), new Point(-7, 8) } },
			Filter = ImageFilter.Sepia,
			MaskUrl = "masks/heart.png",
			MaskAngle = 45,
			ImageBorder = new ImageBorder { Color = "#FF0000", Width = 2.5, Height = null, Scale = 0.5f },
			MaxSize = new MaxSize(640, 480),
			Watermark = new Watermark { Visibility = ShowWatermark.OnLargeImage, Transparecncy = 30, Position = Position.BottomLeft, MaxWidth = 50, Style = WatermarkStyle.Black, Text = "Proof" },
			ImageIcon = new ImageIcon { Icon = Icon.Lock, Grid = Grid.Grid1x1 }
		};

		/// <summary>
		/// Expected values are literals rather than reads from FullOptions, so a shared mistake in
		/// building and checking cannot hide a field that fails to round trip.
		/// </summary>
		internal static void AssertFull(ThumbnailOptions o)
		{
			Assert.Equal(Id, o.ImageId);
			Assert.Equal((1, 2, 801, 602, 270, true, true), (o.Transform.LeftX, o.Transform.LeftY, o.Transform.RightX, o.Transform.RightY, o.Transform.Rotation, o.Transform.AutoCorrect, o.Transform.FlipHorizontal));
			Assert.Equal((10, 20, 300, 400), (o.CropRectangle.LeftX, o.CropRectangle.LeftY, o.CropRectangle.RightX, o.CropRectangle.RightY));
			Assert.Equal(1.5f, o.FullFrame.AspectRatio);
			Assert.Equal(("Hello", Position.Top, ImageTextStyle.PrintsCount), (o.ImageText.Text, o.ImageText.Position, o.ImageText.Style));
			Assert.Equal(new[] { new Point(5, 6), new Point(-7, 8) }, o.Redeye.Coordinates);
			Assert.Equal((ImageFilter.Sepia, "masks/heart.png", 45), (o.Filter, o.MaskUrl, o.MaskAngle));
			Assert.Equal(("#FF0000", (double?)2.5, (double?)null, 0.5f), (o.ImageBorder.Color, o.ImageBorder.Width, o.ImageBorder.Height, o.ImageBorder.Scale));
			Assert.Equal((ThumbnailSize.Custom, 640, 480), (o.MaxSize.ThumbnailSize, o.MaxSize.ThumbnailWidth, o.MaxSize.ThumbnailHeight));
			var w = o.Watermark;
			Assert.Equal((ShowWatermark.OnLargeImage, 30, Position.BottomLeft, 50, WatermarkStyle.Black, "Proof"), (w.Visibility, w.Transparecncy, w.Position, w.MaxWidth, w.Style, w.Text));
			Assert.Equal((Icon.Lock, Grid.Grid1x1), (o.ImageIcon.Icon, o.ImageIcon.Grid));
		}

		[Fact]
		public void ThumbnailCodesRoundTrip()
		{
			var options = FullOptions();

			AssertFull(ThumbnailOptions.Parse(options.ICode(), options.GCode()));
		}

		[Fact]
		public void GeneratedThumbnailCodesRoundTrip()
		{
			var options = FullOptions();

			// ICodeNew, GCodeNew and ParseNew form a second writer and reader that must restore
			// the same fields; codes from one pair are never fed to the other here, so nothing is
			// asserted about compatibility between them.
			AssertFull(ThumbnailOptions.ParseNew(options.ICodeNew(), options.GCodeNew()));
		}

		[Fact]
		public void LegacyLayoutRoundTrips()
		{
			var full = FullOptions();
			// Each piece of FullOptions is assigned to ThumbnailOptionsBroken so both of its code
			// pairs are checked against the same expected values.
			var broken = new ThumbnailOptionsBroken
			{
				ImageId = full.ImageId, Transform = full.Transform, CropRectangle = full.CropRectangle, FullFrame = full.FullFrame,
				ImageText = full.ImageText, Redeye = full.Redeye, Filter = full.Filter, MaskUrl = full.MaskUrl, MaskAngle = full.MaskAngle,
				ImageBorder = full.ImageBorder, MaxSize = full.MaxSize, Watermark = full.Watermark, ImageIcon = full.ImageIcon
			};

			AssertFull(ThumbnailOptionsBroken.Parse(broken.ICode(), broken.GCode()));
			AssertFull(ThumbnailOptionsBroken.ParseNew(broken.ICodeNew(), broken.GCodeNew()));
		}

		[Fact]
		public void ThumbnailCoordinateMapsRotatedFramedPointIntoMaxSize()
		{
			// The input point (300,150) is first taken relative to the crop corner (100,50),
			// giving the (200,100) that the comment below starts from.
			var options = new ThumbnailOptions
			{
				Transform = new Transform { LeftX = 100, LeftY = 50, RightX = 500, RightY = 350, Rotation = 90 },
				FullFrame = new FullFrame(0.5f),
				MaxSize = new MaxSize(300, 300)
			};

			// (200,100) in the 400x300 crop turns to (200,200) in 300x400, pads to 300x600 (Y+100), then halves.
			Assert.Equal(new PointF(100, 150), options.ThumbnailCoordinate(new Point(300, 150)));
		}

		[Fact]
		public void NamedSizesTakeTheirAttributeWidth()
		{
			// Named sizes resolve to squares: CropPic to 355, VeryLargeThumb through RenderMaxSize
			// to 1024, and the Default options to 90; a fresh ThumbnailOptions has zero size while
			// Default does not.
			Assert.Equal(new Size(355, 355), new MaxSize(ThumbnailSize.CropPic).ActualSize);
			Assert.Equal(new Size(1024, 1024), new RenderMaxSize(ThumbnailSize.VeryLargeThumb).ActualSize);
			Assert.Equal(new Size(90, 90), ThumbnailOptions.Default.MaxSize.ActualSize);
			Assert.False(ThumbnailOptions.Default.IsZeroSize);
			Assert.True(new ThumbnailOptions().IsZeroSize);
		}

		[Fact]
		public void AssetCodesRoundTrip()
		{
			var jobId = Guid.NewGuid();
			// ACode alone carries type, id, job id and size, while the iCode and gCode pair
			// restores only type, id and size, so the pair check leaves JobId out.
			var options = new AssetOptions { AssetType = AssetType.Sticker, AssetId = Id, JobId = jobId, MaxSize = new MaxSize(ThumbnailSize.MiniThumb) };

			var fromACode = AssetOptions.Parse(options.ACode());
			Assert.Equal((AssetType.Sticker, Id, (Guid?)jobId, ThumbnailSize.MiniThumb), (fromACode.AssetType, fromACode.AssetId, fromACode.JobId, fromACode.MaxSize.ThumbnailSize));

			var fromPair = AssetOptions.Parse(options.ICode(), options.GCode());
			Assert.Equal((AssetType.Sticker, Id, ThumbnailSize.MiniThumb), (fromPair.AssetType, fromPair.AssetId, fromPair.MaxSize.ThumbnailSize));
		}

		[Fact]
		public void OriginalImageCodeRoundTrips()
		{
			Assert.Equal(Id, OriginalOptions.Parse(new OriginalOptions { ImageId = Id }.OCode()).ImageId);
		}

		[Fact]
		public void ProductCodesRoundTrip()
		{
			var cart = Guid.NewGuid();
			// OptionalItemId is null to check that a nullable Guid comes back null.
			var options = new ProductThumbnailOptions { CartJobId = cart, ProductType = 3, OptionalItemId = null, MaxSize = new MaxSize(200, 100) };
			var pCode = options.PCode();
			var gCode = options.GCode();

			var both = ProductThumbnailOptions.ParseProductCode(pCode, gCode);
			Assert.Equal(((Guid?)cart, 3, (Guid?)null, (short)200, (short)100), (both.CartJobId, both.ProductType, both.OptionalItemId, both.MaxSize.ThumbnailWidth, both.MaxSize.ThumbnailHeight));

			// Parsing the pCode alone restores cart and product type but leaves MaxSize null,
			// whereas ThumbnailOptions.Parse gives a Custom 0x0 size for missing codes.
			var pOnly = ProductThumbnailOptions.ParseProductCode(pCode);
			Assert.Equal(((Guid?)cart, 3), (pOnly.CartJobId, pOnly.ProductType));
			Assert.Null(pOnly.MaxSize);

			// PopulateFromCodes looks codes up by name and returns the filled options, which later
			// tests cast back to the subclass they started from.
			var populated = new ProductThumbnailOptions().PopulateFromCodes(new Dictionary<string, string> { ["pCode"] = pCode, ["gCode"] = gCode });
			Assert.Equal(((Guid?)cart, 3, (short)200), (populated.CartJobId, populated.ProductType, populated.MaxSize.ThumbnailWidth));
		}

		[Fact]
		public void PhotoBookCodesPopulateWithProductCode()
		{
			var book = new PhotoBookThumbnailOptions { PageNumber = 4, IsLeftSide = 1, IsFbCover = true, IsRealCover = true };
			var pCode = new ProductThumbnailOptions { CartJobId = Id, ProductType = 9 }.PCode();

			// One dictionary carries the book's bCode and a pCode from a plain
			// ProductThumbnailOptions; the result must hold page fields and cart fields together.
			var parsed = (PhotoBookThumbnailOptions)new PhotoBookThumbnailOptions().PopulateFromCodes(new Dictionary<string, string> { ["bCode"] = book.BCode(), ["pCode"] = pCode });

			Assert.Equal(((int?)4, 1, true, true, (Guid?)Id, 9), (parsed.PageNumber, parsed.IsLeftSide, parsed.IsFbCover, parsed.IsRealCover, parsed.CartJobId, parsed.ProductType));
			// Page 4 is an ordinary page, so IsCover is true only because IsRealCover is set.
			Assert.True(parsed.IsCover);
		}

		[Fact]
		public void SmartPrintCodesPopulate()
		{
			var itemId = Guid.NewGuid();
			// Only a bCode is passed below, so every smart print field must live in it; the two
			// booleans are set to opposite values.
			var print = new SmartPrintThumbnailOptions
			{
				PrintType = 2, PrintSize = "10x15", PrintImagePoolId = Id, ReturnSingleThumb = false,
				GetFromLabJob = true, LabOrderNumber = "L-77", LabOrderJobNumber = "J-3", LabOrderPrintItemId = itemId
			};

			var p = (SmartPrintThumbnailOptions)new SmartPrintThumbnailOptions().PopulateFromCodes(new Dictionary<string, string> { ["bCode"] = print.BCode() });

			Assert.Equal((2, "10x15", Id, false, true, "L-77", "J-3", (Guid?)itemId),
				(p.PrintType, p.PrintSize, p.PrintImagePoolId, p.ReturnSingleThumb, p.GetFromLabJob, p.LabOrderNumber, p.LabOrderJobNumber, p.LabOrderPrintItemId));
		}

		[Fact]
		public void HomeDecorCodesPopulate()
		{
			// MaskAngle is negative and the border has a null width with a set height, the reverse
			// of FullOptions, so both nullable positions are exercised.
			var decor = new HomeDecorThumbnailOptions
			{
				Filter = ImageFilter.BW, MaskAngle = -90, MaskUrl = "m.png",
				MountColor = new MountColor { Color = "white", MountSize = 3.5, Large = true, Scale = 2f },
				ImageBorder = new ImageBorder { Color = "black", Width = null, Height = 1.25, Scale = 1f }
			};

			var h = (HomeDecorThumbnailOptions)new HomeDecorThumbnailOptions().PopulateFromCodes(new Dictionary<string, string> { ["bCode"] = decor.BCode() });

			Assert.Equal((ImageFilter.BW, -90, "m.png"), (h.Filter, h.MaskAngle, h.MaskUrl));
			Assert.Equal(("white", (double?)3.5, true, 2f), (h.MountColor.Color, h.MountColor.MountSize, h.MountColor.Large, h.MountColor.Scale));
			Assert.Equal(("black", (double?)null, (double?)1.25, 1f), (h.ImageBorder.Color, h.ImageBorder.Width, h.ImageBorder.Height, h.ImageBorder.Scale));
		}

		// Generic, as a generic caller type's setters are reached only through a member reference.
		[CompactSerializable]
		public class Sample<T>
		{
			/// <summary>
			/// Indexes run 2, 1, 3, 4 against declaration order, and the expected bytes below show
			/// that the index, not source order, sets the layout.
			/// </summary>
			[CompactSerializableProperty(2)]
			public string Name { get; set; }

			[CompactSerializableProperty(1)]
			public short Count { get; set; }

			[CompactSerializableProperty(3)]
			public MaxSize Size { get; set; }

			[CompactSerializableProperty(4)]
			public ThumbnailSize Named { get; set; }
		}

		[Fact]
		public void SerializerHandlesCallersOwnType()
		{
			// Count 258 is 0x0102, written as 2 then 1; EditPic and MiniThumb appear as 6 and 2.
			var bytes = SerializationLogicGenerator.GetSerializationMethod<Sample<int>>()(new Sample<int> { Name = "ab", Count = 258, Size = new MaxSize(ThumbnailSize.EditPic), Named = ThumbnailSize.MiniThumb }).ToArray();

			// Control byte of Size, then Count (little-endian), then Name's length and text, then the byte enum; a named size has no body.
			Assert.Equal(new byte[] { 6, 2, 1, 2, 0, (byte)'a', (byte)'b', 2 }, bytes);
			var back = SerializationLogicGenerator.GetPopulateMethod<Sample<int>>()(bytes, new Sample<int>());
			Assert.Equal(("ab", (short)258, ThumbnailSize.EditPic, ThumbnailSize.MiniThumb), (back.Name, back.Count, back.Size.ThumbnailSize, back.Named));
		}

		[Fact]
		public void ThirdMatReusesSecondMatWidth()
		{
			// ThirdMatWidth reads 0 until ThirdMatColor is set, then reports SecondMatWidth, here
			// 2.
			Assert.Equal(0, new FrameOptions { SecondMatWidth = 2 }.ThirdMatWidth);
			Assert.Equal(2, new FrameOptions { SecondMatWidth = 2, ThirdMatColor = "red" }.ThirdMatWidth);
		}
	}
}
