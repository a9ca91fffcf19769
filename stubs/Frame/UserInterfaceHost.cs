// Stand-in for the FDT frame's user-interface host: asks the DTM which control serves a function
// (IDtmActiveXInformation.GetActiveXProgId/GetActiveXGuid), creates it (no COM: the control class whose
// ProgId attribute or full name fits the ProgId, else whose Guid attribute fits the class id), calls
// IDtmActiveXControl.Init(invokeId, functionCall, dtm) and shows it in a window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jigfdt.Fdt100;

namespace FrameStandIn
{
	public static class UserInterfaceHost
	{
		/// <summary>The control class registered under the ProgId or class id; null when none.</summary>
		public static Type FindControlClass(string progId, string classId)
		{
			List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
			{
				try { assemblies.Add(Assembly.LoadFrom(file)); }
				catch (BadImageFormatException) { }
			}
			Type byGuid = null;
			foreach (Assembly assembly in assemblies)
			{
				Type[] types;
				try { types = assembly.GetExportedTypes(); }
				catch (Exception) { continue; }
				foreach (Type type in types)
				{
					if (!type.IsClass || type.IsAbstract || !typeof(IDtmActiveXControl).IsAssignableFrom(type) || !typeof(Control).IsAssignableFrom(type)) continue;
					ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute), false);
					if ((attribute != null && string.Equals(attribute.Value, progId, StringComparison.OrdinalIgnoreCase)) || type.FullName == progId)
						return type;
					GuidAttribute guid = (GuidAttribute)Attribute.GetCustomAttribute(type, typeof(GuidAttribute), false);
					if (byGuid == null && guid != null && classId != "" && string.Equals("{" + guid.Value + "}", classId, StringComparison.OrdinalIgnoreCase))
						byGuid = type;
				}
			}
			return byGuid;
		}

		/// <summary>Creates and initialises the user interface of a function of the DTM; refuses functions without one.</summary>
		public static Control Open(IDtm dtm, int functionId, string invokeId)
		{
			string functionCall = Frame.FunctionCallXml(functionId);
			IDtmActiveXInformation information = (IDtmActiveXInformation)dtm;
			string progId = information.GetActiveXProgId(functionCall);
			string classId = information.GetActiveXGuid(functionCall);
			Type type = FindControlClass(progId, classId);
			if (type == null)
				throw new ArgumentException("The DTM names no user interface for function " + functionId + " (ProgId '" + progId + "')");
			Control control = (Control)Activator.CreateInstance(type);
			if (!((IDtmActiveXControl)control).Init(invokeId, functionCall, dtm))
			{
				control.Dispose();
				throw new InvalidOperationException("The user interface of function " + functionId + " refused Init");
			}
			return control;
		}

		/// <summary>A window holding the control, sized to it. With the frame and the invoke id, closing waits
		/// while the control delays its release (e.g. a download before closing) until the DTM reports it closed,
		/// and a refused release keeps the window open.</summary>
		public static Form Window(Control control, string title, Frame frame = null, string invokeId = null)
		{
			Form form = new Form();
			form.Text = title;
			form.ClientSize = new System.Drawing.Size(Math.Max(control.Width, 300), Math.Max(control.Height, 200));
			control.Dock = DockStyle.Fill;
			form.Controls.Add(control);
			// closing or disposing the window releases the control once (it unregisters from the DTM)
			bool released = false;
			EventHandler release = delegate { if (!released) { released = true; ((IDtmActiveXControl)control).PrepareToRelease(); } };
			form.FormClosing += delegate(object sender, FormClosingEventArgs e)
			{
				if (frame == null) { release(null, EventArgs.Empty); return; }
				string closed = "OnApplicationClosed " + invokeId;
				if (released) { e.Cancel = !frame.Events.Contains(closed); return; }
				if (!((IDtmActiveXControl)control).PrepareToRelease()) { e.Cancel = true; return; }
				released = true;
				if (frame.Events.Contains(closed)) return;
				e.Cancel = true;
				form.Hide();
				Timer wait = new Timer();
				wait.Interval = 100;
				wait.Tick += delegate { if (frame.Events.Contains(closed)) { wait.Dispose(); form.Close(); } };
				wait.Start();
			};
			form.Disposed += release;
			return form;
		}
	}
}
