/*
 * Creates a fixed default layout built around the numbers "1" to "3". It has two HART edge blocks
 * and an EbStrom edge block 16, plus two standard function blocks and a difference block 3. Each
 * of the three numbers gets one relay, one current-output and one AbDis application block. Process
 * blocks 1 to 3 carry their own number, and 4 to 6 get "0". Linearization tables, transducer
 * blocks and resource blocks follow. Every block goes through one BlockBuilder built from the
 * stored variables and parameters.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
using ZALVAREN;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

public class DefaultBlockConfigMet625
    {
        private InstanceVariables variables;
        private Parameters parameters;

        public DefaultBlockConfigMet625(InstanceVariables variables, Parameters parameters)
        {
            this.variables = variables;
            this.parameters = parameters;
        }

        public void CreateConfiguration()
        {

            // Edge blocks
            int i;
            BlockBuilder builder;

            builder = new BlockBuilder(this.variables, this.parameters);

            builder.CreateBlock(1, new BlockDefEbHart());

            builder.CreateBlock(2, new BlockDefEbHart());

            builder.CreateBlock(16, new BlockDefEbStrom());

            // Function blocks
            builder.CreateBlock(1, new BlockDefFbStandard("1", "TAG No. 1"));
            builder.CreateBlock(2, new BlockDefFbStandard("2", "TAG No. 2"));

            // Unlike function blocks 1 and 2, block 3 uses a difference definition and is given
            // only a tag.
            builder.CreateBlock(3, new BlockDefFbDifference("TAG No. 3"));

            // Application blocks
            builder.CreateBlock(1, new BlockDefFailureSignalAB());

            // Relays 8, 9 and 10 get "1", "2" and "3" in turn. Current outputs 2 to 4 and AbDis
            // blocks 18 to 20 follow the same pattern.
            builder.CreateBlock(8, new BlockDefAbStandardRelais("1"));

            builder.CreateBlock(9, new BlockDefAbStandardRelais("2"));

            builder.CreateBlock(10, new BlockDefAbStandardRelais("3"));

            builder.CreateBlock(2, new BlockDefAbStromStd("1"));

            builder.CreateBlock(3, new BlockDefAbStromStd("2"));

            builder.CreateBlock(4, new BlockDefAbStromStd("3"));

            builder.CreateBlock(18, new BlockDefAbDis("1"));

            builder.CreateBlock(19, new BlockDefAbDis("2"));

            builder.CreateBlock(20, new BlockDefAbDis("3"));

            // Process blocks
            builder.CreateBlock(1, new BlockDefPB("1"));
            builder.CreateBlock(2, new BlockDefPB("2"));
            builder.CreateBlock(3, new BlockDefPB("3"));
            builder.CreateBlock(4, new BlockDefPB("0"));
            builder.CreateBlock(5, new BlockDefPB("0"));
            builder.CreateBlock(6, new BlockDefPB("0"));

            // Tables 128 to 130 each get point 1 of X and Y set to 100. These writes go through
            // the stored variables rather than the builder.
            for (i = 128; i <= 130; i++)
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

            // CB blocks are created only for 1 to 3, one per number, while MB blocks cover 1 to
            // 15.
            builder.CreateBlock(1, new BlockDefCB("1"));
            builder.CreateBlock(2, new BlockDefCB("2"));
            builder.CreateBlock(3, new BlockDefCB("3"));
        }
    }
}
