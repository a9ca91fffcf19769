/*
 * Creates a fixed default layout with these blocks: one HART and one EbStrom edge block, and one
 * function block with preset variables. It adds three relay, three current-output and one AbDis
 * application block, plus one failure-signal block. It also creates six process blocks, three
 * linearization tables, three transducer blocks, fifteen MB blocks and one CB resource block.
 * Every block goes through one BlockBuilder built from the stored variables and parameters. No
 * variable is read to choose the layout.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
using ZALVAREN;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

public class DefaultBlockConfigMet624
    {
        private InstanceVariables variables;
        private Parameters parameters;

        public DefaultBlockConfigMet624(InstanceVariables variables, Parameters parameters)
        {
            this.variables = variables;
            this.parameters = parameters;
        }

        public void CreateConfiguration()
        {

            int i;
            BlockBuilder builder;

            builder = new BlockBuilder(this.variables, this.parameters);

            builder.CreateBlock(1, new BlockDefEbHart());

            builder.CreateBlock(16, new BlockDefEbStrom());

            builder.CreateBlock(1, new BlockDefFbStandard("1", "TAG No. 1"));

            // Written after function block 1 is created, so they replace any value that call set.
            // 16 matches the number of the EbStrom edge block.
            builder.variables.GetVariable("FbType", "FB", 1).ValueInt = 2;
            builder.variables.GetVariable("FbSensorType", "FB", 1).ValueInt = 10;
            builder.variables.GetVariable("FbUnitSel", "FB", 1).ValueInt = 39;
            builder.variables.GetVariable("FbAdjustMinPhysical", "FB", 1).ValueInt = 4;
            builder.variables.GetVariable("FbAdjustMaxPhysical", "FB", 1).ValueInt = 20;
            builder.variables.GetVariable("FbSourceBlock", "FB", 1).ValueInt = 16;

            builder.CreateBlock(1, new BlockDefFailureSignalAB());

            builder.CreateBlock(8, new BlockDefAbStandardRelais("1"));

            // Relay 8 gets "1" while relays 9 and 10 get "0"; current outputs 2 to 4 all get "1".
            builder.CreateBlock(9, new BlockDefAbStandardRelais("0"));

            builder.CreateBlock(10, new BlockDefAbStandardRelais("0"));

            builder.CreateBlock(2, new BlockDefAbStromStd("1"));

            builder.CreateBlock(3, new BlockDefAbStromStd("1"));

            builder.CreateBlock(4, new BlockDefAbStromStd("1"));

            builder.CreateBlock(18, new BlockDefAbDis("1"));

            // Only process block 1 gets "1"; blocks 2 to 6 get "0".
            for (i = 1; i <= 6; i++)
            {
                if (i == 1)
                {
                    builder.CreateBlock(i, new BlockDefPB("1"));
                }
                else
                {
                    builder.CreateBlock(i, new BlockDefPB("0"));
                }
            }

            // Three tables, 128 to 130, are created. Right after creation, each one has point 1 of
            // X and Y set to 100.
            for (i = 128; i <= 130; i++)
            {
                builder.CreateBlock(i, new BlockDefLT());

                this.variables.GetVariable("LinTabX", "LT", i, 1).ValueDbl = 100;
                this.variables.GetVariable("LinTabY", "LT", i, 1).ValueDbl = 100;
            }

            builder.CreateBlock(0, new BlockDefTB("34"));
            builder.CreateBlock(1, new BlockDefTB("33"));
            builder.CreateBlock(2, new BlockDefTB("33"));

            for (i = 1; i <= 15; i++)
            {
                builder.CreateBlock(i, new BlockDefMB(0, 0));
            }

            builder.CreateBlock(1, new BlockDefCB("1"));

        }
    }
}
