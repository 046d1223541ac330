/*
 * Photo book thumbnail options that add page and cover settings in the bCode group, on top of the
 * inherited pCode and gCode properties. Populating from several codes writes into this one
 * instance.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System.Collections.Generic;

	[CompactSerializable]
	public class PhotoBookThumbnailOptions : ProductThumbnailOptions
	{
		/// <summary>
		/// null and -1 both indicate a cover when using a smartbook template
		/// </summary>
		[CompactSerializableProperty(1, CodeGroups.BCode)]
		public int? PageNumber { get; set; }

		[CompactSerializableProperty(2, CodeGroups.BCode)]
		public int IsLeftSide { get; set; }

		[CompactSerializableProperty(3, CodeGroups.BCode)]
		public bool IsFbCover { get; set; }

		[CompactSerializableProperty(4, CodeGroups.BCode)]
		public bool IsRealCover { get; set; }

		/// <summary>
		/// A null page or page -1 is always a cover; any other page is a cover only if IsRealCover
		/// is set, e.g. page 3 with IsRealCover false is not a cover.
		/// </summary>
		public bool IsCover => PageNumber != null && PageNumber != -1 ? IsRealCover : true;

		public PhotoBookThumbnailOptions()
		{
			// ProductType starts at 6 for every photo book instance.
			ProductType = 6;
		}

		public string BCode() => GetCode<PhotoBookThumbnailOptions>(this, CodeGroups.BCode);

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
