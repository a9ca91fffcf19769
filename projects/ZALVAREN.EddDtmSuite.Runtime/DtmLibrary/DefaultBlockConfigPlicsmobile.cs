/*
 * Passes block definitions to one BlockBuilder that shares the instance variables and parameters,
 * creating four edge blocks, fifteen resource blocks and one CB block.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
using ZALVAREN;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

/// <summary>
/// Minimal layout with only edge and resource blocks; no function, application, process or
/// transducer blocks are created.
/// </summary>
public class DefaultBlockConfigPlicsmobile
    {
        /// <summary>
        /// Kept from the constructor and handed to the BlockBuilder, so the new blocks are written
        /// into this instance's variables.
        /// </summary>
        private InstanceVariables variables;
        private Parameters parameters;

        public DefaultBlockConfigPlicsmobile(InstanceVariables variables, Parameters parameters)
        {
            this.variables = variables;
            this.parameters = parameters;
        }

        public void CreateConfiguration()
        {
            BlockBuilder builder;

            builder = new BlockBuilder(this.variables, this.parameters);

            // Edge blocks
            for (int counter = 1; counter <= 4; counter++)
            {
                // Edge blocks 1 to 4 all get the same definition; no current edge block 16 is
                // created here.
                builder.CreateBlock(counter, new BlockDefEbHartPMobile());
            }

            // Resource blocks
            for (int counter = 1; counter <= 15; counter++)
            {
                builder.CreateBlock(counter, new BlockDefMB(0, 0));
            }

            // Only CB block 1 is created, after the resource blocks.
            builder.CreateBlock(1, new BlockDefCB("1"));
        }
    }
}
