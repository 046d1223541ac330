/*
 * Extends the product thumbnail options with home-decor rendering settings (filter, mask, mount
 * colour and image border), all encoded in the bCode group alongside the inherited pCode and gCode
 * properties.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;

	[CompactSerializable]
	public class HomeDecorThumbnailOptions : ProductThumbnailOptions
	{
		/// <summary>
		/// Mount and border start non-null but without colour or size, so a fresh instance encodes
		/// both with control byte 0.
		/// </summary>
		public HomeDecorThumbnailOptions()
		{
			ImageBorder = new ImageBorder();
			MountColor = new MountColor();
		}

		[CompactSerializableProperty(1, CodeGroups.BCode)]
		public ImageFilter Filter { get; set; }

		[CompactSerializableProperty(2, CodeGroups.BCode)]
		public int MaskAngle { get; set; }

		[CompactSerializableProperty(3, CodeGroups.BCode)]
		public string MaskUrl { get; set; }

		[CompactSerializableProperty(4, CodeGroups.BCode)]
		public MountColor MountColor { get; set; }

		[CompactSerializableProperty(5, CodeGroups.BCode)]
		public ImageBorder ImageBorder { get; set; }

		public string BCode() => GetCode<HomeDecorThumbnailOptions>(this, CodeGroups.BCode);

		/// <summary>
		/// Each entry pairs a code group name with its code and fills this same instance; an entry
		/// with an empty code leaves it unchanged.
		/// </summary>
		public override ProductThumbnailOptions PopulateFromCodes(Dictionary<string, string> codesData)
		{
			foreach (KeyValuePair<string, string> code in codesData)
			{
				PopulateFromCode(this, code.Key, code.Value);
			}

			return this;
		}
	}
}
