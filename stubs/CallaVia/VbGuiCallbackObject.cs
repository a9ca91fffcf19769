// Stands in for the interop types tlbimp generates from the VB6 callback library CallaVia
// (and its copy CallaViaKr, built with KR defined): the GUI callback object, its CallbackEvent
// and the event sink pieces the EventProvider of CallaVia and CallaViaKr uses. The callback object relays a
// message to whoever listens to CallbackEvent and returns the listener's answer.
#if KR
namespace CallaViaKr
#else
namespace CallaVia
#endif
{
	/// <summary>Handler of CallbackEvent: the listener writes its answer into result.</summary>
	public delegate void __VbGuiCallbackObject_CallbackEventEventHandler(string messageType, string messageData, ref string result);

	/// <summary>Event interface of the callback object (add/remove of CallbackEvent).</summary>
	public interface __VbGuiCallbackObject_Event
	{
		void add_CallbackEvent(__VbGuiCallbackObject_CallbackEventEventHandler handler);
		void remove_CallbackEvent(__VbGuiCallbackObject_CallbackEventEventHandler handler);
	}

	/// <summary>Sink advised at the connection point; forwards CallbackEvent to its delegate.</summary>
	public sealed class __VbGuiCallbackObject_SinkHelper
	{
		public __VbGuiCallbackObject_CallbackEventEventHandler m_CallbackEventDelegate;
		public int m_dwCookie;

		public void CallbackEvent(ref string messageType, ref string messageData, ref string result)
		{
			if (m_CallbackEventDelegate != null)
				m_CallbackEventDelegate(messageType, messageData, ref result);
		}
	}

	/// <summary>The GUI callback object: IDtmGui_CallbackMessageString raises CallbackEvent.</summary>
	public class VbGuiCallbackObjectClass
	{
		public event __VbGuiCallbackObject_CallbackEventEventHandler CallbackEvent;

		public virtual string IDtmGui_CallbackMessageString(string messageType, string messageData)
		{
			string result = "";
			__VbGuiCallbackObject_CallbackEventEventHandler handler = CallbackEvent;
			if (handler != null)
				handler(messageType, messageData, ref result);
			return result;
		}
	}
}
