/*
 * Tests for Vvo3Transaction, built from a structure in an XML definition, a version string and the
 * document's enum node. They check the field count per version, request encoding, response
 * decoding, error text and XML round-tripping of a field. Responses are read by passing one index
 * through the fields in Content order, so each field starts where the previous one stopped.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using ZALVAREN.Comtest;

namespace Comtest.Tests
{
	public class TransactionTests
	{
		private static XmlDocument LoadDefinition()
		{
			XmlDocument doc = new XmlDocument();
			// The definition is read from a TestData folder beside the test binaries, so that file
			// must be copied to the output directory.
			doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData", "TransactionDefinition.xml"));
			return doc;
		}

		private static Vvo3Transaction Build(XmlDocument doc, string name, string version)
		{
			// The structure's Index attribute is parsed with int.Parse, so it must be an integer.
			XmlElement structure = (XmlElement)doc.SelectSingleNode("/VVO3Definition/VVO3structures/VVO3structure[@Name='" + name + "']");
			return new Vvo3Transaction(int.Parse(structure.GetAttribute("Index")), structure, version,
				doc.SelectSingleNode("/VVO3Definition/VVO3enums"));
		}

		// The README example: load a definition, encode a request, decode a response.
		[Fact]
		public void RequestEncodesAndResponseDecodesFromDefinition()
		{
			Vvo3Transaction tr = Build(LoadDefinition(), "SensorInfo", "1");
			Assert.Equal("", tr.LastError);
			Assert.Equal(1200, tr.Index);

			// Inputs follow Content order, one string per field; ";" separates array items and the
			// enum value is given as a number with its label.
			string[] input = { "LT-101", "1.5", "-2;300", "1 (Run)", "5" };
			byte[] request = new byte[0];
			for (int i = 0; i < tr.Content.Length; i++)
				request = tr.Content[i].AddRequestData(request, tr.Content[i].ParseContent(input[i]));
			// Expected: the tag zero-padded to 8 bytes, 1.5 as big-endian float 0x3FC00000, -2 and
			// 300 as 0xFFFE and 0x012C, then one enum byte 0x01 and 0x0005 for 5.
			Assert.Equal(new byte[] { (byte)'L', (byte)'T', (byte)'-', (byte)'1', (byte)'0', (byte)'1', 0, 0,
				0x3F, 0xC0, 0, 0, 0xFF, 0xFE, 0x01, 0x2C, 0x01, 0x00, 0x05 }, request);

			// The tag ends at the first zero, so the 'X' after it is not shown; 0x41200000 is
			// 10.0, and 0x0064 and 0xFF9C are 100 and -100.
			byte[] response = { (byte)'T', (byte)'A', (byte)'N', (byte)'K', (byte)'1', 0, (byte)'X', 0,
				0x41, 0x20, 0, 0, 0x00, 0x64, 0xFF, 0x9C, 0x00, 0x00, 0x0A };
			int idx = 0;
			foreach (TransactionContent content in tr.Content)
				content.Data = content.ReadResponseData(response, ref idx);
			// idx reaching 19 shows that the fields consumed every byte.
			Assert.Equal(response.Length, idx);
			Assert.Equal(new[] { "TANK1", "10", "100;-100", "0 (Off)", "10 (Maintenance | ...)" },
				tr.Content.Select(c => c.FormattedData).ToArray());
		}

		[Fact]
		public void VersionSelectsElementsUpToIt()
		{
			XmlDocument doc = LoadDefinition();
			// Version 1 yields five elements, and version 2 adds Temperature as a sixth.
			Assert.Equal(5, Build(doc, "SensorInfo", "1").Content.Length);
			Vvo3Transaction v2 = Build(doc, "SensorInfo", "2");
			Assert.Equal("Temperature", v2.Content.Last().ParameterName);
			Assert.Equal(6, v2.Content.Length);
		}

		[Fact]
		public void MissingEnumIsReported()
		{
			// A missing enum is reported through LastError rather than thrown.
			Assert.Equal("VVO3enum nicht vorhanden:NoSuchEnum", Build(LoadDefinition(), "BadEnum", "1").LastError);
		}

		[Fact]
		public void HartUploadRequestIsPresetFromItsDefinition()
		{
			XmlDocument doc = LoadDefinition();
			XmlNode structures = doc.SelectSingleNode("/VVO3Definition/VVO3structures");
			Vvo3Transaction tr = new Vvo3Transaction("9", 2000, (XmlElement)structures.SelectSingleNode("*[@Name='SensorInfo']"),
				(XmlElement)structures.SelectSingleNode("*[@Name='StatusRequest']"), "1", doc.SelectSingleNode("/VVO3Definition/VVO3enums"));
			// The resulting index, 2009, is 2000 plus the "9" passed first.
			Assert.Equal(2009, tr.Index);
			Assert.Equal("3 (Failure | Maintenance)", tr.ContentUploadRequest[0].FormattedData);
		}

		[Fact]
		public void TooLongStringAndWrongArrayCountAreRejected()
		{
			Vvo3Transaction tr = Build(LoadDefinition(), "SensorInfo", "1");
			Assert.Equal("String too long in <TagName> Max-Len=8",
				Assert.Throws<Exception>(() => tr.Content[0].ParseContent("TOO-LONG-TAG")).Message);
			Assert.Equal("Too many input data in <Thresholds>",
				Assert.Throws<Exception>(() => tr.Content[2].ParseContent("1;2;3")).Message);
		}

		[Fact]
		public void PlainVcharElementReadsOneCharacter()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<VVO3Definition><VVO3structures><VVO3structure Name='Unit' Index='1300'><Elements Version='1'>"
				+ "<Element Name='Letter' DataType='VCHAR'/><Element Name='Count' DataType='VU8'/></Elements></VVO3structure></VVO3structures></VVO3Definition>");
			Vvo3Transaction tr = Build(doc, "Unit", "1");
			int idx = 0;
			Assert.Equal("m", tr.Content[0].ReadResponseData(new byte[] { (byte)'m', 7 }, ref idx));
			Assert.Equal((byte)7, tr.Content[1].ReadResponseData(new byte[] { (byte)'m', 7 }, ref idx));
			// DataLength counts one byte for VCHAR and one for VU8.
			Assert.Equal(2, tr.DataLength);
		}

		[Fact]
		public void StringFieldReadBackFromXmlReadsItsWidth()
		{
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(TransactionContentString));
			var saved = new StringWriter();
			// The field's 8-byte width must survive the serializer round trip, or the read below
			// would not take all eight bytes.
			serializer.Serialize(saved, Build(LoadDefinition(), "SensorInfo", "1").Content[0]);
			var field = (TransactionContent)serializer.Deserialize(new StringReader(saved.ToString()));
			int idx = 0;
			Assert.Equal("TANK1", field.ReadResponseData(new byte[] { (byte)'T', (byte)'A', (byte)'N', (byte)'K', (byte)'1', 0, 0, 0 }, ref idx));
		}

		[Fact]
		public void ShortResponseLeavesFieldUnread()
		{
			Vvo3Transaction tr = Build(LoadDefinition(), "SensorInfo", "1");
			int idx = 0;
			// Only two of the float's four bytes are present, so the read returns null and leaves
			// idx at 0.
			Assert.Null(tr.Content[1].ReadResponseData(new byte[] { 0x41, 0x20 }, ref idx));
			Assert.Equal(0, idx);
		}
	}
}
