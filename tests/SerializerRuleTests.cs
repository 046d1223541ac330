/*
 * Tests ByteConverter's byte layouts and the attribute-driven SerializationLogicGenerator: integer
 * byte order, nullable markers, string lengths, failure on short input, and which types, groups
 * and property types the generator accepts.
 */
using System;
using System.Linq;
using Mivolin.Thumbnails.CodeGeneration;
using Xunit;

namespace Mivolin.Thumbnails.Tests
{
	public class SerializerRuleTests
	{
		[Fact]
		public void IntegersAreLittleEndian()
		{
			Assert.Equal(new byte[] { 0x34, 0x12 }, ByteConverter.GetBytes((short)0x1234));
			Assert.Equal((short)-2, ByteConverter.GetInt16(ByteConverter.EnumerateArray(new byte[] { 0xFE, 0xFF })));
			Assert.Equal(new byte[] { 0x04, 0x03, 0x02, 0x01 }, ByteConverter.GetBytes(0x01020304));
			Assert.Equal(0x01020304, ByteConverter.GetInt32(ByteConverter.EnumerateArray(new byte[] { 0x04, 0x03, 0x02, 0x01 })));
		}

		[Fact]
		public void NullablesCarryAMarker()
		{
			// A nullable writes 0 for null, or 1 followed by the value's own bytes.
			Assert.Equal(new byte[] { 0 }, ByteConverter.GetBytes((int?)null));
			Assert.Equal(new byte[] { 1, 5, 0, 0, 0 }, ByteConverter.GetBytes((int?)5));
			Assert.Equal(new byte[] { 1, 1 }, ByteConverter.GetBytes((bool?)true));
			Assert.Null(ByteConverter.GetGuidNullable(ByteConverter.EnumerateArray(new byte[] { 0 })));
			Assert.Equal(2.5, ByteConverter.GetDoudleNullable(ByteConverter.EnumerateArray(ByteConverter.GetBytes((double?)2.5).ToArray())));
		}

		[Fact]
		public void StringLengthCountsUtf8Bytes()
		{
			// The length prefix counts UTF-8 bytes, not characters: Z, r, i, c, h and the space
			// take one each, ü two and € three, 11 in all, as a little-endian short.
			var bytes = ByteConverter.GetBytes("Zürich €").ToArray();

			Assert.Equal(new byte[] { 11, 0 }, bytes.Take(2));
			Assert.Equal("Zürich €", ByteConverter.GetString(ByteConverter.EnumerateArray(bytes)));
		}

		[Fact]
		public void RunningOutOfInputThrows()
		{
			// Three bytes cannot fill an Int32, and the string's prefix claims 3 bytes where only
			// one follows.
			Assert.Throws<ParseThumbnailOptionsException>(() => ByteConverter.GetInt32(ByteConverter.EnumerateArray(new byte[] { 1, 2, 3 })));
			Assert.Throws<ParseThumbnailOptionsException>(() => ByteConverter.GetString(ByteConverter.EnumerateArray(new byte[] { 3, 0, 65 })));
		}

		public class Unmarked
		{
			[CompactSerializableProperty(1)]
			public int Value { get; set; }
		}

		[CompactSerializable]
		public class WithDate
		{
			[CompactSerializableProperty(1)]
			public DateTime When { get; set; }
		}

		[Fact]
		public void GeneratorRejectsUnmarkedTypesUnknownGroupsAndUnsupportedProperties()
		{
			// Unmarked lacks CompactSerializable, xCode names no group on OriginalOptions, and
			// WithDate has a DateTime property, which the generator rejects as unsupported.
			Assert.Throws<ArgumentException>(() => SerializationLogicGenerator.GetSerializationMethod<Unmarked>());
			Assert.Throws<ArgumentException>(() => SerializationLogicGenerator.GetPopulateMethod<OriginalOptions>("xCode"));
			Assert.Throws<NotSupportedException>(() => SerializationLogicGenerator.GetSerializationMethod<WithDate>());
		}

		[Fact]
		public void GroupNamesMatchWhateverTheirCase()
		{
			var id = Guid.NewGuid();
			// A method made for one spelling of the group reads bytes written under another.
			var bytes = SerializationLogicGenerator.GetSerializationMethod<OriginalOptions>("OCODE")(new OriginalOptions { ImageId = id });

			Assert.Equal(id, SerializationLogicGenerator.GetPopulateMethod<OriginalOptions>("ocode")(bytes, new OriginalOptions()).ImageId);
		}
	}
}
