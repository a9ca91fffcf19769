using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace Gui.Tests
{
    public class InputLegalityTests
    {
        // An entry the input field rejects is kept but marks the variable invalid, which locks the
        // page; a legal entry marks it only modified.
        [Fact]
        public void IllegalEntryIsStoredAsInvalid()
        {
            InstanceVariables data = new InstanceVariables();
            data.Variables.Add(new InstanceVariable("Offset", InstanceVariables.InstanceDataTypes.Real) { ValueStr = "1" });
            DtmMethodArgument arg = new DtmMethodArgument(data, null, null, 0, null);
            PlicsMethods f = new PlicsMethods();

            Assert.False(f.ChangeVariable("Offset", "none", 0, "1,2,", arg, null, false));
            Assert.Equal("1,2,", data.GetVariable("Offset").ValueStr);
            Assert.Equal(InstanceVariables.InstanceDataStatusTypes.invalidModified, data.GetVariable("Offset").Status);

            Assert.True(f.ChangeVariable("Offset", "none", 0, "2", arg, null, true));
            Assert.Equal(InstanceVariables.InstanceDataStatusTypes.validModified, data.GetVariable("Offset").Status);
        }
    }
}
