/*
 * Round-trips instance variables through their XML form and checks that bad input gives null.
 * Variables at top level, and in a numbered block of a group, are found again by GetVariable, with
 * and without group and block.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

public class InstanceVariablesTests
{
    [Fact]
    public void VariablesSerialiseToXmlAndBack()
    {
        var data = new InstanceVariables(true);
        data.Variables.Add(new InstanceVariable("DeviceUnit", InstanceVariables.InstanceDataTypes.Int) { ValueInt = 45 });
        var tag = new InstanceVariable("Tag", InstanceVariables.InstanceDataTypes.Ascii) { ValueStr = "Tank\t1" };
        // SetOfflineChanged marks the tag as changed, and the copy must report this as
        // validModified.
        tag.SetOfflineChanged();
        data.Variables.Add(tag);
        var block = new Block(1);
        block.Variables.Add(new InstanceVariable("Damping", InstanceVariables.InstanceDataTypes.Real) { ValueStr = "2.5" });
        data.Groups["FB"].Blocks.Add(block);

        // DeSerialize gets exactly the string Serialize produced, so values, data types and status
        // must all survive the round trip.
        InstanceVariables copy = InstanceVariables.DeSerialize(data.Serialize());

        Assert.Equal(45, copy.GetVariable("DeviceUnit").ValueInt);
        // the tab is written as a character reference so that it survives reading
        Assert.Equal("Tank\t1", copy.GetVariable("Tag").ValueStr);
        Assert.Equal(InstanceVariables.InstanceDataStatusTypes.validModified, copy.GetVariable("Tag").Status);
        // Block variables are looked up by name, group and block number 1.
        Assert.Equal(InstanceVariables.InstanceDataTypes.Real, copy.GetVariable("Damping", "FB", 1).DataType);
        Assert.Equal("2.5", copy.GetVariable("Damping", "FB", 1).ValueStr);
    }

    [Fact]
    public void UnreadableContentGivesNull()
    {
        // Unclosed elements are not well formed, and the result is null rather than an exception.
        Assert.Null(InstanceVariables.DeSerialize("<InstanceVariables><Variables>"));
        // document type declarations are refused
        Assert.Null(InstanceVariables.DeSerialize("<!DOCTYPE InstanceVariables []><InstanceVariables />"));
    }
}
