/*
 * Base product thumbnail options: cart job, product type and optional item in the pCode group, and
 * a size limit in the gCode group. Subclasses add a bCode group and override PopulateFromCodes.
 * PopulateFromCodes feeds each group-name and code pair of a dictionary through
 * OptionsBase.PopulateFromCode into this same instance.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System;
	using System.Collections.Generic;

	[CompactSerializable]
	public class ProductThumbnailOptions : OptionsBase, IGCodeOptions
	{
		[CompactSerializableProperty(1, CodeGroups.PCode)]
		public virtual Guid? CartJobId { get; set; }

		[CompactSerializableProperty(2, CodeGroups.PCode)]
		public virtual int ProductType { get; set; }

		[CompactSerializableProperty(3, CodeGroups.PCode)]
		public virtual Guid? OptionalItemId { get; set; }

		/// <summary>
		/// No default is set, so this stays null unless a gCode fills it.
		/// </summary>
		[CompactSerializableProperty(1, CodeGroups.GCode)]
		public MaxSize MaxSize { get; set; }

		/// <summary>
		/// Has no serialization attribute, so no code carries it.
		/// </summary>
		public virtual CallingSystem CallingSystem { get; set; }

		/// <summary>
		/// Applies pCode, then gCode; the two groups share no properties.
		/// </summary>
		public static ProductThumbnailOptions ParseProductCode(string pCode, string gCode)
		{
			var options = new ProductThumbnailOptions();
			PopulateFromCode(options, CodeGroups.PCode, pCode);
			PopulateFromCode(options, CodeGroups.GCode, gCode);

			return options;
		}

		public static ProductThumbnailOptions ParseProductCode(string pCode)
		{
			var options = new ProductThumbnailOptions();
			PopulateFromCode(options, CodeGroups.PCode, pCode);

			return options;
		}

		/// <summary>
		/// Mutates and returns this instance; an entry with an empty code leaves its group's
		/// properties unchanged.
		/// </summary>
		public virtual ProductThumbnailOptions PopulateFromCodes(Dictionary<string, string> codesData)
		{
			foreach (KeyValuePair<string, string> code in codesData)
			{
				PopulateFromCode(this, code.Key, code.Value);
			}

			return this;
		}

		public string PCode() => GetCode<ProductThumbnailOptions>(this, CodeGroups.PCode);
		public string GCode() => GetCode<ProductThumbnailOptions>(this, CodeGroups.GCode);
	}
}
