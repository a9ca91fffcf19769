/*
 * Builds a fixed default block layout through one BlockBuilder, creating blocks in this order:
 * edge, function, application, process, linearization-table, transducer and resource blocks. The
 * builder receives the stored InstanceVariables and Parameters. A few variables are also written
 * directly, each right after its block has been created. The "ApprovalSil" variable is read first
 * and decides how application blocks 8 to 13 are set up. Block numbers repeat across kinds, so
 * each CreateBlock call is told apart by its definition type as well as its number.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
using ZALVAREN;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

public class DefaultBlockConfigMet391
    {
        private InstanceVariables variables;
        private Parameters parameters;

        /// <summary>
        /// Only stores both references; nothing is built until CreateConfiguration runs.
        /// </summary>
        public DefaultBlockConfigMet391(InstanceVariables variables, Parameters parameters)
        {
            this.variables = variables;
            this.parameters = parameters;
        }

        public void CreateConfiguration()
        {
            // Edge blocks
            int i;
            bool ApprovalSil = false;
            // Only a value of exactly 1 selects the SIL layout; any other integer takes the else
            // branch.
            ApprovalSil = (variables.GetVariable("ApprovalSil").ValueInt == 1);
            BlockBuilder builder;

            builder = new BlockBuilder(this.variables, this.parameters);

            builder.CreateBlock(1, new BlockDefEbHart());

            builder.CreateBlock(16, new BlockDefEbStrom());

            for (i = 11; i <= 14; i++)
            {
                builder.CreateBlock(i, new BlockDefEbDigital());
            }

            // Function blocks
            builder.CreateBlock(1, new BlockDefFbStandard("1", "TAG No. 1"));

            // These writes run after function block 1 is created, so they replace any value that
            // call gave these variables. Source block 16 is the number of the EbStrom edge block
            // created above.
            builder.variables.GetVariable("FbType", "FB", 1).ValueInt = 2;
            builder.variables.GetVariable("FbSensorType", "FB", 1).ValueInt = 10;
            builder.variables.GetVariable("FbUnitSel", "FB", 1).ValueInt = 39;
            builder.variables.GetVariable("FbAdjustMinPhysical", "FB", 1).ValueInt = 4;
            builder.variables.GetVariable("FbAdjustMaxPhysical", "FB", 1).ValueInt = 20;
            builder.variables.GetVariable("FbSourceBlock", "FB", 1).ValueInt = 16;

            // Application blocks
            builder.CreateBlock(1, new BlockDefFailureSignalAB());
            // With SIL, blocks 8 to 13 all become relay blocks with "1". Without it, block 8 gets
            // "1", blocks 9 to 12 get "0" and block 13 becomes a second failure-signal block.
            if(ApprovalSil == true)
            {
                for (i = 8; i <= 9; i++)
                {
                    builder.CreateBlock(i, new BlockDefAbStandardRelais("1"));
                }
                for (i = 10; i <= 13; i++)
                {
                    builder.CreateBlock(i, new BlockDefAbStandardRelais("1"));
                }
            }
            else
            {
                builder.CreateBlock(8, new BlockDefAbStandardRelais("1"));

                for (i = 9; i <= 12; i++)
                {
                    builder.CreateBlock(i, new BlockDefAbStandardRelais("0"));
                }
                builder.CreateBlock(13, new BlockDefFailureSignalAB());
            }
            builder.CreateBlock(2, new BlockDefAbStromStd("1"));
            builder.CreateBlock(18, new BlockDefAbDis("1"));
            // Only process block 1 gets "1"; blocks 2 to 4 get "0".
            for (i = 1; i <= 4; i++)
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

            // The range holds only 128, so one linearization table is created, and its first X and
            // Y points are set to 100.
            for (i = 128; i <= 128; i++)
            {
                builder.CreateBlock(i, new BlockDefLT());

                this.variables.GetVariable("LinTabX", "LT", i, 1).ValueDbl = 100;
                this.variables.GetVariable("LinTabY", "LT", i, 1).ValueDbl = 100;
            }

            // Transducer blocks
            builder.CreateBlock(0, new BlockDefTB("34"));
            builder.CreateBlock(1, new BlockDefTB("33"));
            builder.CreateBlock(2, new BlockDefTB("33"));

            // Resource blocks
            for (i = 1; i <= 15; i++)
            {
                builder.CreateBlock(i, new BlockDefMB(0, 0));
            }

            builder.CreateBlock(1, new BlockDefCB("1"));
        }
    }
}
