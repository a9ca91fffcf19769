using Jigfdt.Fdt100;

namespace VVO.EddDtmSuite.Runtime
{
    /// <summary>
    /// Callback of a DTM user interface: the business object sends it messages
    /// (e.g. "ContextChanged", "GuiDataModified").
    /// </summary>
    public interface IDtmGui
    {
        void CallbackMessageVoid(string messageType, string messageData);
        string CallbackMessageString(string messageType, string messageData);
    }

    /// <summary>
    /// The DTM business object as its core (the COM object the frame creates) drives it.
    /// </summary>
    public interface IDtmBo
    {
        /// <summary>First call: the ProgId the DTM is registered with gives its installation.</summary>
        void Init(string fdtRegisteredProgId);
        void CallbackMessageVoid(string messageType, string messageData);
        /// <summary>Private message of the core or a GUI (e.g. "GetContext"); the answer as text.</summary>
        string CallbackMessageString(string messageType, string messageData);
        bool CallbackRegisterGui(string invokeId, string applicationId, IDtmGui control);
        bool CallbackUnRegisterGui(string invokeId);
    }

    /// <summary>
    /// The DTM core as a user interface sees it: the object passed to IDtmActiveXControl.Init.
    /// </summary>
    public interface IDtmCore
    {
        IFdtContainer GetFdtContainer();
        bool RegisterGui(string invokeId, string applicationId, IDtmGui gui, bool sendFunctionChanged);
        bool UnRegisterGui(string invokeId, bool sendFunctionChanged);
        string SendPrivateMessage(string messageType, string messageData);
    }
}
