/*
 * Fills the instance data with the device's default blocks through a single BlockBuilder. Blocks 1
 * to 4 each get an EB and an FB definition, and then EB 16 and CB 1 follow.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    using ZALVAREN.EddDtmSuite.Runtime.Variables;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

    /// <summary>
    /// Default blocks of the PRAD 662 (160662): four HART radio inputs, each with its function
    /// block, and one switching input (block 16).
    /// </summary>
    public class DefaultBlockConfigPrad662
    {
        private InstanceVariables variables;
        private Parameters parameters;

        public DefaultBlockConfigPrad662(InstanceVariables variables, Parameters parameters)
        {
            this.variables = variables;
            this.parameters = parameters;
        }

        public void CreateConfiguration()
        {
            BlockBuilder builder = new BlockBuilder(this.variables, this.parameters);
            // EB and FB blocks are numbered separately, so EB 1 and FB 1 coexist. Calling
            // CreateConfiguration again rebuilds the same blocks and discards their current
            // values.
            for (int i = 1; i <= 4; i++)
            {
                builder.CreateBlock(i, new BlockDefEbHartPRad(i.ToString(), "0"));
                builder.CreateBlock(i, new BlockDefFbStandard(i.ToString(), "TAG No. " + i));
            }
            builder.CreateBlock(16, new BlockDefEbSchaltPRad());
            builder.CreateBlock(1, new BlockDefCB("1"));
        }
    }
}
