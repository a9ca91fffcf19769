/*
 * Connects .NET handlers to a COM object's event source through a connection point. The
 * constructor keeps the container, and the first handler added looks up the connection point
 * through Init. Each handler gets its own sink helper, advised on that point, with the returned
 * cookie saved for unadvising. Removing the only handler, or disposing, releases the connection
 * point and drops the list, so a later add runs Init again.
 */
namespace CallaViaKr
{
	internal sealed partial class __VbGuiCallbackObject_EventProvider : global::CallaViaKr.__VbGuiCallbackObject_Event, global::System.IDisposable
	{
		private global::System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;
		private global::System.Collections.ArrayList m_aEventSinkHelpers;
		private global::System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			global::System.Runtime.InteropServices.UCOMIConnectionPoint tmpConnectionPoint = null;
			// Interface identifier of the event interface whose connection point is requested.
			global::System.Guid tmpIID = new global::System.Guid(new byte[] { 0xce, 0x17, 0x81, 0x67, 0x24, 0x2c, 0xe8, 0x42, 0x9a, 0x5b, 0x45, 0x77, 0xc3, 0xfd, 0x33, 0xe9 });
			m_ConnectionPointContainer.FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
			m_ConnectionPoint = tmpConnectionPoint;
			m_aEventSinkHelpers = new global::System.Collections.ArrayList();
		}


		public void add_CallbackEvent(global::CallaViaKr.__VbGuiCallbackObject_CallbackEventEventHandler handler)
		{
			lock (this)
			{
				// Null both before the first add and after a release, so Init here also recreates
				// the sink list.
				if (m_ConnectionPoint == null)
					Init();

				global::CallaViaKr.__VbGuiCallbackObject_SinkHelper tmpSinkHelper = new global::CallaViaKr.__VbGuiCallbackObject_SinkHelper();
				int tmpCookie;
				// The cookie returned by Advise names this one registration; without storing it
				// the sink could never be unadvised.
				m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
				tmpSinkHelper.m_dwCookie = tmpCookie;
				tmpSinkHelper.m_CallbackEventDelegate = handler;
				m_aEventSinkHelpers.Add(tmpSinkHelper);
			}
		}
		public void remove_CallbackEvent(global::CallaViaKr.__VbGuiCallbackObject_CallbackEventEventHandler handler)
		{
			lock (this)
			{
				int aCnt = m_aEventSinkHelpers.Count;
				for (int cnt = 0; cnt < aCnt; cnt++)
				{
					global::CallaViaKr.__VbGuiCallbackObject_SinkHelper tmpSinkHelper = ((global::CallaViaKr.__VbGuiCallbackObject_SinkHelper)m_aEventSinkHelpers[cnt]);
					// Handlers match by delegate equality, and the break means only the first
					// matching sink is removed.
					if ((tmpSinkHelper.m_CallbackEventDelegate != null) && (tmpSinkHelper.m_CallbackEventDelegate.Equals(handler)))
					{
						m_aEventSinkHelpers.RemoveAt(cnt);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
						// aCnt was taken before RemoveAt, so 1 means the list is now empty.
						if (aCnt == 1)
						{
							global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break;
					}
				}
			}
		}

		public __VbGuiCallbackObject_EventProvider(object container)
		{
			// The cast throws InvalidCastException if the object does not implement the container
			// interface.
			m_ConnectionPointContainer = ((global::System.Runtime.InteropServices.UCOMIConnectionPointContainer)(container));
		}


		public void Dispose()
		{
			lock (this)
			{
				if (m_ConnectionPoint != null)
				{
					int aCnt = m_aEventSinkHelpers.Count;
					for (int cnt = 0; cnt < aCnt; cnt++)
					{
						global::CallaViaKr.__VbGuiCallbackObject_SinkHelper tmpSinkHelper = ((global::CallaViaKr.__VbGuiCallbackObject_SinkHelper)m_aEventSinkHelpers[cnt]);
						m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
					}
					global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
					m_ConnectionPoint = null;
					m_aEventSinkHelpers = null;
				}
			}
			// Runs even when nothing was advised.
			global::System.GC.SuppressFinalize(this);
		}
	}
}
