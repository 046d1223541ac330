/*
 * Holds the options that identify an asset thumbnail and converts them to and from short text
 * codes. Each encoded property is tagged with a slot number for one or more code groups. ACode,
 * ICode and GCode pass the instance and a group name to OptionsBase.GetCode. The Parse overloads
 * build a fresh instance and fill it from either an aCode alone, or a gCode followed by an iCode.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System;

	[CompactSerializable]
	public class AssetOptions : OptionsBase
	{
		/// <summary>
		/// AssetType and AssetId take the same slots in both aCode and iCode, so either code
		/// carries them.
		/// </summary>
		[CompactSerializableProperty(1, CodeGroups.ACode)]
		[CompactSerializableProperty(1, CodeGroups.ICode)]
		public AssetType AssetType { get; set; }

		[CompactSerializableProperty(2, CodeGroups.ACode)]
		[CompactSerializableProperty(2, CodeGroups.ICode)]
		public Guid AssetId { get; set; }

		[CompactSerializableProperty(3, CodeGroups.ACode)]
		public Guid? JobId { get; set; }
		
		[CompactSerializableProperty(4, CodeGroups.ACode)]
		[CompactSerializableProperty(1, CodeGroups.GCode)]
		public MaxSize MaxSize { get; set; }

		/// <summary>
		/// Has no serialization attribute, so it is never part of any code.
		/// </summary>
		public RenderMaxSize RenderMaxSize { get; set; }

		public AssetOptions()
		{
			// Starts as a custom 0 by 0 limit instead of null.
			MaxSize = new MaxSize(0, 0);
		}

		public string ACode() => GetCode<AssetOptions>(this, CodeGroups.ACode);
		public string ICode() => GetCode<AssetOptions>(this, CodeGroups.ICode);
		public string GCode() => GetCode<AssetOptions>(this, CodeGroups.GCode);

		public static AssetOptions Parse(string aCode)
		{
			var options = new AssetOptions();
			PopulateFromCode(options, CodeGroups.ACode, aCode);

			return options;
		}

		/// <summary>
		/// The gCode and iCode groups share no properties, so the order of these two calls does not
		/// change the result.
		/// </summary>
		public static AssetOptions Parse(string iCode, string gCode)
		{
			var options = new AssetOptions();
			PopulateFromCode(options, CodeGroups.GCode, gCode);
			PopulateFromCode(options, CodeGroups.ICode, iCode);

			return options;
		}
	}
}
