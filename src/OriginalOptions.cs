/*
 * Options naming an original image by its id, carried in a single oCode group. OCode writes the
 * code, and Parse fills a fresh instance from one, leaving ImageId as Guid.Empty when the code is
 * empty.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System;

	[CompactSerializable]
	public class OriginalOptions : OptionsBase
	{
		[CompactSerializableProperty(1, CodeGroups.OCode)]
		public Guid ImageId { get; set; }

		public OriginalOptions()
		{
			ImageId = Guid.Empty;
		}

		public string OCode() => GetCode<OriginalOptions>(this, CodeGroups.OCode);

		public static OriginalOptions Parse(string oCode)
		{
			var options = new OriginalOptions();
			PopulateFromCode(options, CodeGroups.OCode, oCode);

			return options;
		}
	}
}
