/*
 * Connects .NET delegates to the events of a COM object through its connection point. Each added
 * handler gets its own sink helper, which is advised on the connection point, and the returned
 * cookie is kept so removal can unadvise it. The connection point is looked up on the first add
 * and released when the last sink is removed or on Dispose. A later add looks it up again. Add,
 * remove and release all lock on the instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace CallaVia
{
	internal sealed partial class __VbGuiCallbackObject_EventProvider: __VbGuiCallbackObject_Event,IDisposable
	{
		UCOMIConnectionPointContainer m_ConnectionPointContainer;
		ArrayList m_aEventSinkHelpers;
		UCOMIConnectionPoint m_ConnectionPoint;

		void Init()
		{
			UCOMIConnectionPoint pConnectionPoint = null;
			// Interface identifier of the outgoing event interface whose connection point is
			// requested from the container.
			Guid cat = new Guid(unchecked((int)0xd473aa0e),
			                    unchecked((short)0xd6f5),
			                    unchecked((short)0x4af9),
			                    new byte[] { 0xb7,0xf6,0xe9,0x30,0x2e,0xd9,0x0f,0x7d });
			this.m_ConnectionPointContainer.FindConnectionPoint(ref cat, out pConnectionPoint);
			this.m_ConnectionPoint = pConnectionPoint;
			this.m_aEventSinkHelpers = new ArrayList();
		}
		public void add_CallbackEvent(__VbGuiCallbackObject_CallbackEventEventHandler handler)
		{
			lock(this)
			{
				if (this.m_ConnectionPoint == null)
				{
					this.Init();
				}
				__VbGuiCallbackObject_SinkHelper sinkHelper = new __VbGuiCallbackObject_SinkHelper();
				int cookie = 0;
				// The cookie is the only handle Unadvise accepts, so it is stored on the helper.
				this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
				sinkHelper.m_dwCookie = cookie;
				sinkHelper.m_CallbackEventDelegate = handler;
				this.m_aEventSinkHelpers.Add(sinkHelper);
			}
		}
		public void remove_CallbackEvent(__VbGuiCallbackObject_CallbackEventEventHandler handler)
		{
			lock(this)
			{
				int index, count;
				count = m_aEventSinkHelpers.Count;

				for (index = 0; index < count; index++)
				{
					__VbGuiCallbackObject_SinkHelper sinkHelper =
						(__VbGuiCallbackObject_SinkHelper)this.m_aEventSinkHelpers[index];
					// Delegate equality matches both the target and the method. Only the first
					// matching helper is removed, because of the break.
					if (sinkHelper.m_CallbackEventDelegate != null &&
						((Delegate)(sinkHelper.m_CallbackEventDelegate)).Equals(((Delegate)handler)))
					{
						this.m_aEventSinkHelpers.RemoveAt(index);
						this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
						// count was read before RemoveAt, so 1 means the list is now empty.
						if (count == 1)
						{
							Marshal.ReleaseComObject(this.m_ConnectionPoint);
							this.m_ConnectionPoint = null;
							this.m_aEventSinkHelpers = null;
						}
						break;
					}
				}
			}
		}
		public __VbGuiCallbackObject_EventProvider(Object container)
		{
			this.m_ConnectionPointContainer = (UCOMIConnectionPointContainer)container;
		}
		private void ReleaseEventSinks()
		{
			lock(this)
			{
				// Null means no handler was ever added or the sinks are already released, so a
				// second Dispose does nothing.
				if (this.m_ConnectionPoint == null)
				{
					return;
				}
				int index, count;
				count = this.m_aEventSinkHelpers.Count;
				for (index = 0; index < count; index++)
				{
					__VbGuiCallbackObject_SinkHelper sinkHelper =
						(__VbGuiCallbackObject_SinkHelper)this.m_aEventSinkHelpers[index];
					this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
				}
				Marshal.ReleaseComObject(this.m_ConnectionPoint);
				this.m_ConnectionPoint = null;
				this.m_aEventSinkHelpers = null;
			}
		}
		public void Dispose()
		{
			this.ReleaseEventSinks();
			GC.SuppressFinalize(this);
		}
	}
}
