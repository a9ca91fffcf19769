/*
 * Checks that the status of a whole dataset is the highest-ranked status among all its variables,
 * including variables in blocks of groups.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;

public class DatasetStatusTests
{
    /// <summary>
    /// Makes an Int variable with a given status; its value plays no part here.
    /// </summary>
    static InstanceVariable Var(string id, InstanceDataStatusTypes status)
    {
        return new InstanceVariable(id, InstanceDataTypes.Int) { Status = status };
    }

    [Fact]
    public void DatasetStatusTakesTheHighestRankedVariableStatus()
    {
        var data = new InstanceVariables(true);
        data.Variables.Add(Var("A", InstanceDataStatusTypes.allDataLoaded));
        data.Variables.Add(Var("B", InstanceDataStatusTypes.validModified));
        data.Variables.Add(Var("C", InstanceDataStatusTypes.allDataLoaded));
        // a read value after a changed one does not hide the change
        Assert.Equal(InstanceDataStatusTypes.validModified, data.BuildDatasetStatus());

        var block = new Block(1);
        block.Variables.Add(Var("D", InstanceDataStatusTypes.invalidModified));
        // The FB group already exists in a fresh InstanceVariables(true), and the variables of its
        // blocks count towards the dataset status.
        data.Groups["FB"].Blocks.Add(block);
        Assert.Equal(InstanceDataStatusTypes.invalidModified, data.BuildDatasetStatus());
    }
}
