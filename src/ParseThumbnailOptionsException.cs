/*
 * Exception for thumbnail option codes that cannot be parsed; one constructor puts both input
 * codes in the message and keeps the cause as the inner exception.
 */
namespace Mivolin.Thumbnails
{
	using System;

	public class ParseThumbnailOptionsException : Exception
	{
		public ParseThumbnailOptionsException() : base("Can't parse ThumbnailOptions")
		{
		}

		public ParseThumbnailOptionsException(string iCode, string gCode, Exception ex = null)
			: base($"Can't parse ThumbnailOptions: iCode='{iCode}' gCode='{gCode}'", ex)
		{
		}
	}
}
