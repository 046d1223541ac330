/*
 * Smart print thumbnail options that add print and lab order details to the product options,
 * encoded in slots 1 to 8 of the bCode group. The inherited pCode and gCode properties stay in
 * their own groups. PopulateFromCodes fills all of them into one instance.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System;
	using System.Collections.Generic;

	[CompactSerializable]
	public class SmartPrintThumbnailOptions : ProductThumbnailOptions
	{
		[CompactSerializableProperty(1, CodeGroups.BCode)]
		public int PrintType { get; set; }

		[CompactSerializableProperty(2, CodeGroups.BCode)]
		public string PrintSize { get; set; }

		[CompactSerializableProperty(3, CodeGroups.BCode)]
		public Guid PrintImagePoolId { get; set; }

		/// <summary>
		/// Defaults to true, so a new instance asks for a single thumbnail unless a decoded bCode
		/// sets it otherwise.
		/// </summary>
		[CompactSerializableProperty(4, CodeGroups.BCode)]
		public bool ReturnSingleThumb { get; set; } = true;

		[CompactSerializableProperty(5, CodeGroups.BCode)]
		public bool GetFromLabJob { get; set; }

		[CompactSerializableProperty(6, CodeGroups.BCode)]
		public string LabOrderNumber { get; set; }

		[CompactSerializableProperty(7, CodeGroups.BCode)]
		public string LabOrderJobNumber { get; set; }

		[CompactSerializableProperty(8, CodeGroups.BCode)]
		public Guid? LabOrderPrintItemId { get; set; }

		public string BCode() => GetCode<SmartPrintThumbnailOptions>(this, CodeGroups.BCode);

		/// <summary>
		/// Fills this instance from each group-name and code pair, so pCode, gCode and bCode can
		/// arrive together in one dictionary.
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
