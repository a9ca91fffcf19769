/*
 * Checks that DocumentationUtil.FormattedVariableValue renders one instance variable as its
 * parameter description prescribes, using the 10061 parameter file from the test data folder.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

public class DocumentationTests
{
    static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    static Parameters LoadParameters()
    {
        using (var reader = new StreamReader(Path.Combine(DataDir, "xml", "Parameters_10061.xml")))
            return (Parameters)new XmlSerializer(typeof(Parameters)).Deserialize(reader);
    }

    /// <summary>
    /// Arguments come in id, value pairs. Each becomes an Ascii variable marked allDataLoaded, as
    /// device data would be after an upload.
    /// </summary>
    static InstanceVariables Data(params string[] idValue)
    {
        var data = new InstanceVariables();
        for (int i = 0; i < idValue.Length; i += 2)
        {
            var v = new InstanceVariable(idValue[i], InstanceVariables.InstanceDataTypes.Ascii);
            v.ValueStr = idValue[i + 1];
            v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            data.Variables.Add(v);
        }
        return data;
    }

    [Fact]
    public void ValuesAreFormattedAsTheirDescriptionSays()
    {
        Parameters parameters = LoadParameters();
        InstanceVariables data = Data("MinAdjustment", "0.5", "DeviceTag", "Tank 1");
        var context = new DtmContext();
        var dictionary = new TextProvider("");

        // The description of MinAdjustment asks for three decimals, so 0.5 is formatted as
        // 0.5.ToString("F3") in the current culture.
        Assert.Equal(0.5.ToString("F3"), DocumentationUtil.FormattedVariableValue("MinAdjustment", context, data, parameters.Items.GetItemByName("MinAdjustment"), dictionary));
        Assert.Equal("Tank 1", DocumentationUtil.FormattedVariableValue("DeviceTag", context, data, parameters.Items.GetItemByName("DeviceTag"), dictionary));
        // A variable missing from the data yields an empty string, even when a description is
        // passed.
        Assert.Equal("", DocumentationUtil.FormattedVariableValue("Missing", context, data, parameters.Items.GetItemByName("DeviceTag"), dictionary));
    }
}
