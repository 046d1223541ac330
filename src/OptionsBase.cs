/*
 * Base for option classes that turn tagged properties into short text codes and back. Writing asks
 * SerializationLogicGenerator for a group's serialization method, Base64-encodes the bytes and
 * swaps two characters. Reading reverses those steps and hands the bytes to the group's populate
 * method, which fills an existing instance.
 */
namespace Mivolin.Thumbnails
{
	using Mivolin.Thumbnails.CodeGeneration;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public abstract class OptionsBase
	{
		/// <summary>
		/// A null instance is replaced by a new T, and an empty code leaves the instance untouched,
		/// so an absent code group is simply skipped.
		/// </summary>
		protected static T PopulateFromCode<T>(T options, string codeGroup, string codeValue)
			where T : OptionsBase, new()
		{
			options ??= new T();

			if (!string.IsNullOrEmpty(codeValue))
			{
				var bytes = Convert.FromBase64String(PseudoUrlDecode(codeValue)).ToList();
				var method = SerializationLogicGenerator.GetPopulateMethod<T>(codeGroup);

				method(bytes, options);
			}

			return options;
		}

		protected static string GetCode<T>(T options, string codeGroup) where T : OptionsBase
		{
			var method = SerializationLogicGenerator.GetSerializationMethod<T>(codeGroup);

			return PseudoUrlEncode(Convert.ToBase64String(method(options).ToArray()));
		}

		/// <summary>
		/// Group names passed to the generator; a property can belong to several groups, with its
		/// own slot in each.
		/// </summary>
		internal static class CodeGroups
		{
			public const string ACode = "aCode";
			public const string BCode = "bCode";
			public const string GCode = "gCode";
			public const string ICode = "iCode";
			public const string OCode = "oCode";
			public const string PCode = "pCode";
			public const string SCode = "sCode";
			public const string TCode = "tCode";
		}

		protected static IEnumerator<byte> EnumerateArray(byte[] array)
		{
			for (int i = 0; i < array.Length; i++)
			{
				yield return array[i];
			}
		}

		/// <summary>
		/// Swaps '/' for '-' and '+' for '_' so the Base64 text needs no URL escaping; Base64 never
		/// contains '-' or '_', so PseudoUrlDecode restores it exactly.
		/// </summary>
		protected static string PseudoUrlEncode(string base64String)
		{
			return base64String.Replace('/', '-').Replace('+', '_');
		}

		protected static string PseudoUrlDecode(string encodedString)
		{
			return encodedString.Replace('-', '/').Replace('_', '+');
		}
	}
}
