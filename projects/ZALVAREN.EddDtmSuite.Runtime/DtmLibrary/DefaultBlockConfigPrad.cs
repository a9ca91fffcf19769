namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    using ZALVAREN.EddDtmSuite.Runtime.Variables;
    using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

    /// <summary>
    /// Default blocks of the PRAD radio receivers (170xxx): one HART radio input per measuring
    /// point with its function block; the 17061x types have one measuring point, the others five.
    /// </summary>
    public class DefaultBlockConfigPrad
    {
        private InstanceVariables variables;
        private Parameters parameters;
        private string deviceTypeId;

        public DefaultBlockConfigPrad(InstanceVariables variables, Parameters parameters, string deviceTypeId)
        {
            this.variables = variables;
            this.parameters = parameters;
            this.deviceTypeId = deviceTypeId ?? "";
        }

        public void CreateConfiguration()
        {
            BlockBuilder builder = new BlockBuilder(this.variables, this.parameters);
            int count = deviceTypeId.StartsWith("17061") ? 1 : 5;
            for (int i = 1; i <= count; i++)
            {
                builder.CreateBlock(i, new BlockDefEbHartPRad(i.ToString(), "0"));
                builder.CreateBlock(i, new BlockDefFbStandard(i.ToString(), "TAG No. " + i));
            }
            builder.CreateBlock(1, new BlockDefCB("1"));
        }
    }
}
