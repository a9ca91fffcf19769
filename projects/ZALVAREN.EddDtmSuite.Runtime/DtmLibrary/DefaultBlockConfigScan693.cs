/*
 * Creates a fixed default layout sized to fifteen. It has HART edge blocks 1 to 15 plus EbStrom
 * 16, and function blocks 1 to 15, each with its own number and tag. It adds one failure-signal
 * block and AbDis blocks 18 to 32. Process blocks 1 to 30, linearization tables 128 to 142,
 * transducer blocks 0 to 14 and resource blocks 1 to 15 follow. Every block goes through one
 * BlockBuilder built from the stored variables and parameters.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
using ZALVAREN;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

public class DefaultBlockConfigScan693
    {
        private InstanceVariables variables;
        private Parameters parameters;

        public DefaultBlockConfigScan693(InstanceVariables variables, Parameters parameters)
        {
            this.variables = variables;
            this.parameters = parameters;
        }

        public void CreateConfiguration()
        {

            BlockBuilder builder;

            builder = new BlockBuilder(this.variables, this.parameters);

            // Edge blocks
            for (int counter = 1; counter < 16; counter++)
	        {
                // The loop bound is exclusive, so counter runs from 1 to 15 and block 16 is left
                // for EbStrom below.
                builder.CreateBlock(counter, new BlockDefEbHart());
	        }

            builder.CreateBlock(16, new BlockDefEbStrom());

            // Function blocks
            for (int counter = 1; counter < 16; counter++)
	        {
			    // Counter 3, for example, gives number "3" and tag "TAG No. 3".
			    builder.CreateBlock(counter, new BlockDefFbStandard(counter.ToString(), "TAG No. " + counter.ToString()));
	        }

            // Application blocks
            builder.CreateBlock(1, new BlockDefFailureSignalAB());

            for (int counter = 18; counter <= 32; counter++)
            {
                // Subtracting 17 maps blocks 18 to 32 onto "1" to "15"; for example, block 20 gets
                // "3".
                builder.CreateBlock(counter, new BlockDefAbDis((counter-17).ToString()));
            }

            // Process blocks
            for (int counter = 1; counter <= 30; counter++)
            {
                // Process blocks 1 to 15 take their own number; blocks 16 to 30 get "0".
                if (counter <= 15)
                {
                    builder.CreateBlock(counter, new BlockDefPB(counter.ToString()));
                }
                else
                {
                    builder.CreateBlock(counter, new BlockDefPB("0"));
                }
            }

            for (int counter = 128; counter <= 142; counter++)
            {
                // Fifteen tables are created. Each one has point 1 of X and Y set to 100.
                builder.CreateBlock(counter, new BlockDefLT());

                this.variables.GetVariable("LinTabX", "LT", counter, 1).ValueDbl = 100;
                this.variables.GetVariable("LinTabY", "LT", counter, 1).ValueDbl = 100;
            }

            // Transducer blocks
            builder.CreateBlock(0, new BlockDefTB("16"));

            for (int counter = 1; counter <= 14; counter++)
            {
                // Block 0 gets "16", while blocks 1 to 14 all get "6".
                builder.CreateBlock(counter, new BlockDefTB("6"));
            }

            // Resource blocks
            for (int counter = 1; counter <= 15; counter++)
            {
                builder.CreateBlock(counter, new BlockDefMB(0, 0));
            }

            for (int counter = 1; counter <= 15; counter++)
            {
                builder.CreateBlock(counter, new BlockDefCB(counter.ToString()));
            }
        }
    }
}
