/*
 * Checks that sgTextBox validates its current text against the format and length given to its
 * constructor.
 */
using Xunit;
using ZALVAREN.EddDtmSuite.sgControls;

public class SgTextBoxTests
{
    [Fact]
    public void InputIsCheckedAgainstFormatAndFormatInfo()
    {
        // a 4 digit PIN field
        var pin = new sgTextBox(Format.Integer, 4);
        pin.CurrentValue = "1234";
        Assert.True(pin.ValidateInputFormat());
        pin.CurrentValue = "12345";
        // Five digits exceed the length of 4, and a letter breaks the integer format.
        Assert.False(pin.ValidateInputFormat());
        pin.CurrentValue = "12a4";
        Assert.False(pin.ValidateInputFormat());

        // decimal comma is read like a point
        var distance = new sgTextBox(Format.Float, 3);
        distance.CurrentValue = "1,5";
        Assert.True(distance.ValidateInputFormat());
        distance.CurrentValue = "1.5 m";
        // A unit after the number is not accepted.
        Assert.False(distance.ValidateInputFormat());
    }
}
