namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
  /// <summary>
  /// Construction and release of the callback object that relays the core's messages to the screen.
  /// </summary>
  public partial class GuiInterfaceCallback
  {
    public GuiInterfaceCallback(VVO.EddDtmSuite.Runtime.IDtmGui guiControl)
    {
      myGuiControl = guiControl;
      vbCallback = new CallaVia.VbGuiCallbackObjectClass();
      vbCallback.CallbackEvent += new CallaVia.__VbGuiCallbackObject_CallbackEventEventHandler(vbCallback_CallbackEvent);
    }

    /// <summary>Detaches the screen; later messages are answered with "".</summary>
    public void Release()
    {
      if (vbCallback != null)
        vbCallback.CallbackEvent -= new CallaVia.__VbGuiCallbackObject_CallbackEventEventHandler(vbCallback_CallbackEvent);
      vbCallback = null;
      myGuiControl = null;
    }
  }
}
