using System.Reflection;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;

namespace Runtime.Tests
{
    public class XmlAndCompressionTests
    {
        // The root's default namespace is reachable under the prefix "x"; the schema is told by that namespace.
        [Fact]
        public void FunctionCallSchemaIsRecognisedByItsNamespace()
        {
            string xml = "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><FDTFunctionCall/></FDT>";
            Assert.True(XmlSchemaCheck.CheckXmlFunctionCallSchema(xml));
            Assert.False(XmlSchemaCheck.CheckXmlFunctionsSchema(xml));
            Assert.False(XmlSchemaCheck.CheckXmlFunctionCallSchema(xml.Replace("DTMFunctionCallSchema", "DTMParameterSchema")));
            Assert.False(XmlSchemaCheck.CheckXmlFunctionCallSchema("<FDT"));
        }

        // VvoCompression has no public entry point and no caller; its bit decoding is checked directly.
        [Fact]
        public void CompressedByteDecodesToSignedDifference()
        {
            VvoCompression c = new VvoCompression();
            MethodInfo byteToBits = typeof(VvoCompression).GetMethod("byteToBits", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo calcDiff = typeof(VvoCompression).GetMethod("calcDiff", BindingFlags.NonPublic | BindingFlags.Instance);
            object[] args = { (byte)0xA5, new short[8], 0 };
            byteToBits.Invoke(c, args);
            short[] bits = (short[])args[1];
            Assert.Equal(new short[] { 1, 0, 1, 0, 0, 1, 0, 1 }, bits);
            // 8-bit field with offset 6: sign 1, inverted 1011010 = 90 -> -(90 + 1) - 6
            Assert.Equal((short)-97, calcDiff.Invoke(c, new object[] { bits, 0, (short)0, (short)2 }));
            // 3-bit field with offset 2: 0,1,0 -> 2 + 2
            Assert.Equal((short)4, calcDiff.Invoke(c, new object[] { new short[] { 0, 1, 0 }, 0, (short)0, (short)1 }));
        }
    }
}
