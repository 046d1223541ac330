/*
 * Tests how option codes are read: absent, URL- or HTML-encoded, cut short or ending early, the
 * replaced Base64 characters, the coordinate mapping across crops, rotations and frame ratios, the
 * photo book cover rule and what an asset iCode holds. Decode and Encode convert between a code
 * and its raw bytes so tests can cut or build codes by hand.
 */
using System;
using System.Drawing;
using System.Linq;
using Xunit;

namespace Mivolin.Thumbnails.Tests
{
	public class ParseRuleTests
	{
		/// <summary>
		/// Codes are Base64 with '/' written as '-' and '+' as '_', padding kept; Decode undoes
		/// that before Convert reads it, Encode applies it afterwards.
		/// </summary>
		internal static byte[] Decode(string code) => Convert.FromBase64String(code.Replace('-', '/').Replace('_', '+'));

		internal static string Encode(byte[] bytes) => Convert.ToBase64String(bytes).Replace('/', '-').Replace('+', '_');

		[Fact]
		public void EmptyCodesLeaveDefaults()
		{
			foreach (var code in new[] { null, "" })
			{
				// Null and empty codes must behave alike and leave every piece at its default.
				var o = ThumbnailOptions.Parse(code, code);
				Assert.Null(o.ImageId);
				Assert.Equal((ThumbnailSize.Custom, 0, 0), (o.MaxSize.ThumbnailSize, o.MaxSize.ThumbnailWidth, o.MaxSize.ThumbnailHeight));
				Assert.Equal((ShowWatermark.Never, Position.Center, 95, WatermarkStyle.White), (o.Watermark.Visibility, o.Watermark.Position, o.Watermark.MaxWidth, o.Watermark.Style));
			}
		}

		[Fact]
		public void UrlAndHtmlEncodedCodesParseAsPlain()
		{
			var options = JobTests.FullOptions();
			var iCode = options.ICode();
			var gCode = options.GCode();

			// Each form spells the codes' first character another way.
			string Url(string code) => $"%{(int)code[0]:X2}{code[1..]}";
			string Html(string code) => $"&#{(int)code[0]};{code[1..]}";
			JobTests.AssertFull(ThumbnailOptions.Parse(Url(iCode), Url(gCode)));
			JobTests.AssertFull(ThumbnailOptions.Parse(Html(iCode), Html(gCode)));
		}

		[Fact]
		public void CutICodeThrowsWithBothCodesAndReadersException()
		{
			var options = JobTests.FullOptions();
			var gCode = options.GCode();
			// Five control bytes and the Guid, then the transform body is cut short.
			var cut = Encode(Decode(options.ICode()).Take(5 + 16 + 4).ToArray());

			var ex = Assert.Throws<ParseThumbnailOptionsException>(() => ThumbnailOptions.Parse(cut, gCode));

			// The outer exception names both codes in its message and wraps the reader's exception
			// from the cut body.
			Assert.Contains(cut, ex.Message);
			Assert.Contains(gCode, ex.Message);
			Assert.IsType<ParseThumbnailOptionsException>(ex.InnerException);
		}

		[Fact]
		public void ICodeEndingAfterBodiesLeavesTailDefaults()
		{
			var id = Guid.NewGuid();
			// Five zero control bytes mark every optional piece absent, so the Guid follows
			// directly and the code ends there; reading must stop without error and leave later
			// fields at their defaults.
			var code = Encode(new byte[5].Concat(id.ToByteArray()).ToArray());

			var o = ThumbnailOptions.Parse(code, null);

			Assert.Equal(id, o.ImageId);
			Assert.Equal((ImageFilter.None, "", 0), (o.Filter, o.MaskUrl, o.MaskAngle));
			Assert.Equal(0, o.ImageBorder.GetControlByte());
		}

		[Fact]
		public void CodesHoldNoSlashOrPlus()
		{
			// 0xFB 0xFF bytes give both '+' and '/' in plain Base64.
			var options = new ThumbnailOptions { ImageId = new Guid(Enumerable.Repeat(new byte[] { 0xFB, 0xFF }, 8).SelectMany(b => b).ToArray()) };
			var iCode = options.ICode();
			var raw = Convert.ToBase64String(Decode(iCode));
			Assert.Contains("+", raw);
			Assert.Contains("/", raw);

			Assert.DoesNotContain("+", iCode);
			Assert.DoesNotContain("/", iCode);
			Assert.Equal(options.ImageId, ThumbnailOptions.Parse(iCode, null).ImageId);
		}

		[Fact]
		public void LegacyParseThrowsCutCodeUnwrapped()
		{
			var broken = new ThumbnailOptionsBroken { ImageId = Guid.NewGuid() };
			var cut = Encode(Decode(broken.ICode()).Take(10).ToArray());

			// Unlike ThumbnailOptions.Parse, ThumbnailOptionsBroken.Parse lets the reader's
			// exception out unwrapped.
			var ex = Assert.Throws<ParseThumbnailOptionsException>(() => ThumbnailOptionsBroken.Parse(cut, null));

			Assert.Null(ex.InnerException);
		}

		[Theory]
		[InlineData(0, 0, 0, 0f, 100, 100, 0f, 0f)] // empty transform
		[InlineData(400, 300, 0, 0f, 800, 300, 100f, 50f)] // box wider than the photo: fit by height
		[InlineData(400, 300, 0, 0f, 200, 200, 50f, 25f)] // box narrower: fit by width
		[InlineData(400, 300, 180, 0f, 400, 300, 300f, 250f)]
		[InlineData(400, 300, 270, 0f, 300, 400, 50f, 300f)]
		[InlineData(400, 300, 0, 0.5f, 600, 300, 200f, 50f)] // 0.5 frame turned to 2 for a landscape photo
		[InlineData(300, 400, 0, 2f, 300, 600, 100f, 150f)] // 2 frame turned to 0.5 for a portrait photo
		public void ThumbnailCoordinateRules(int rightX, int rightY, short rotation, float aspect, short maxW, short maxH, float x, float y)
		{
			// With point (100,50): rotation 180 in 400x300 gives (300,250); rotation 270 gives
			// (50, 400-100) = (50,300) in 300x400; a 200x200 box scales 400x300 by min(0.5, 0.67)
			// = 0.5, giving (50,25); frame 0.5 on the landscape crop becomes 2, padding it to
			// 600x300 and shifting X by 100.
			var options = new ThumbnailOptions
			{
				Transform = new Transform { RightX = (ushort)rightX, RightY = (ushort)rightY, Rotation = rotation },
				FullFrame = new FullFrame(aspect),
				MaxSize = new MaxSize(maxW, maxH)
			};

			Assert.Equal(new PointF(x, y), options.ThumbnailCoordinate(new Point(100, 50)));
		}

		[Fact]
		public void PhotoBookCoverRules()
		{
			// A missing or negative page number counts as a cover, and IsRealCover makes any page
			// a cover.
			Assert.True(new PhotoBookThumbnailOptions { PageNumber = null }.IsCover);
			Assert.True(new PhotoBookThumbnailOptions { PageNumber = -1 }.IsCover);
			Assert.False(new PhotoBookThumbnailOptions { PageNumber = 2 }.IsCover);
			Assert.True(new PhotoBookThumbnailOptions { PageNumber = 2, IsRealCover = true }.IsCover);
		}

		[Fact]
		public void AssetICodeCarriesNoJobOrSize()
		{
			var options = new AssetOptions { AssetType = AssetType.Logo, AssetId = Guid.NewGuid(), JobId = Guid.NewGuid(), MaxSize = new MaxSize(ThumbnailSize.Lightbox) };

			var parsed = AssetOptions.Parse(options.ICode(), null);

			// The iCode is 17 bytes, the id's 16 and one more, and parsing it without a gCode
			// gives a null JobId and a Custom size.
			Assert.Equal(17, Decode(options.ICode()).Length);
			Assert.Equal((AssetType.Logo, options.AssetId, (Guid?)null, ThumbnailSize.Custom), (parsed.AssetType, parsed.AssetId, parsed.JobId, parsed.MaxSize.ThumbnailSize));
		}
	}
}
