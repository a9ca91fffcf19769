/*
 * Checks how device blocks are built from a test device description in which each parameter names
 * its block type and default value. The default configuration fills a whole set of FB, AB and LT
 * blocks into the instance data. A second build of a block number replaces the earlier block
 * rather than adding to it.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace DtmLib.Tests
{
    public class BlockBuilderTests
    {
        /// <summary>
        /// The description stores its properties as named constant values, and the builder reads
        /// BlockType, Default and Array from them.
        /// </summary>
        private static ElementPropertyConst prop(string name, string value)
        {
            ElementPropertyConst p = new ElementPropertyConst();
            p.Name = name;
            p.ConstValue = value;
            return p;
        }

        /// <summary>Device description with block parameters: name, block type, default[, array length].</summary>
        private static Parameters parameters(params string[][] defs)
        {
            Parameters pars = new Parameters();
            foreach (string[] d in defs)
            {
                Parameter p = new Parameter();
                p.Name = d[0];
                p.PropertyList.Add(prop("BlockType", d[1]));
                p.PropertyList.Add(prop("Default", d[2]));
                // The Array property is added only when a fourth entry gives the array length, as
                // the LinTabX and LinTabY definitions do.
                if (d.Length > 3) p.PropertyList.Add(prop("Array", d[3]));
                pars.Items.Add(p);
            }
            return pars;
        }

        [Fact]
        public void DefaultConfigurationBuildsTheBlocksOfTheDevice()
        {
            Parameters pars = parameters(
                new[] { "FbType", "FB", "0" }, new[] { "FbTag", "FB", "---" }, new[] { "FbSensorType", "FB", "0" },
                new[] { "FbUnitSel", "FB", "0" }, new[] { "FbAdjustMinPhysical", "FB", "0" }, new[] { "FbAdjustMaxPhysical", "FB", "0" },
                new[] { "FbSourceBlock", "FB", "0" }, new[] { "AbType", "AB", "0" }, new[] { "AbSwitchOnDelay", "AB", "5" },
                new[] { "LinTabX", "LT", "0", "3" }, new[] { "LinTabY", "LT", "0", "3" });
            InstanceVariables data = new InstanceVariables(true);
            // ApprovalSil 0 is the input that makes the configuration choose the non-SIL AB type
            // asserted below.
            InstanceVariable sil = new InstanceVariable("ApprovalSil", InstanceVariables.InstanceDataTypes.Int);
            sil.ValueStr = "0";
            data.Variables.Add(sil);

            // CreateConfiguration writes the blocks straight into data. Values set by the
            // configuration's own definitions override the description defaults, and the defaults
            // fill in where no definition gives a value.
            new DefaultBlockConfigMet391(data, pars).CreateConfiguration();

            Assert.Equal("TAG No. 1", data.GetVariable("FbTag", "FB", 1).ValueStr);   // definition over description default
            Assert.Equal(16, data.GetVariable("FbSourceBlock", "FB", 1).ValueInt);
            Assert.Equal(6, data.GetVariable("AbType", "AB", 13).ValueInt);             // failure signal without SIL
            Assert.Equal("5", data.GetVariable("AbSwitchOnDelay", "AB", 8).ValueStr);   // description default
            // LT block 128 holds its X table as an array, and element index 1 is read here.
            Assert.Equal(100.0, data.GetVariable("LinTabX", "LT", 128, 1).ValueDbl);
            Assert.Equal(InstanceVariables.InstanceDataStatusTypes.defaultData, data.GetVariable("AbType", "AB", 8).Status);
        }

        [Fact]
        public void RebuiltBlockReplacesTheOldOneAndIsMarkedChanged()
        {
            InstanceVariables data = new InstanceVariables(true);
            // The builder keeps data and the description, so repeated CreateBlock calls act on the
            // same instance data.
            BlockBuilder builder = new BlockBuilder(data, parameters(new[] { "AbType", "AB", "0" }, new[] { "AbRelaisModeSel", "AB", "0" }));
            builder.CreateBlock(4, new BlockDefAbPumpStRelais("2", 15));
            // Rebuilding block 4 leaves a single AB block whose values come from the new
            // definition and the defaults, so AbRelaisModeSel reads "0". The validModified status
            // passed in shows up as Modified 1.
            builder.CreateBlock(4, new BlockDefAbStromStd("3"), InstanceVariables.InstanceDataStatusTypes.validModified);

            Assert.Equal(1, data.Groups.GetItemByType("AB").Blocks.Count);
            Assert.Equal("3", data.GetVariable("AbType", "AB", 4).ValueStr);
            Assert.Equal("0", data.GetVariable("AbRelaisModeSel", "AB", 4).ValueStr);
            Assert.Equal(1, data.GetVariable("AbType", "AB", 4).Modified);
        }
    }
}
