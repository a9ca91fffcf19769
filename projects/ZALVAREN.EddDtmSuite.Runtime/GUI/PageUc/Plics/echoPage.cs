/*
 * Shows the echo curve view chosen by platform in AddInitialisation, in a filling panel above the
 * echo data table, with a splitter between them. InitializeEchoData needs the view that
 * AddInitialisation creates. It binds that view to an EchoManager, replays the manager's sensor
 * info, settings, state and current shot into it, and subscribes to the manager's events.
 * releaseManager removes those subscriptions when the manager is replaced or the page is released.
 * Echo selection is mirrored between view and table, and the view's settings are kept in the
 * manager.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page "Echokurve": the echo curve view of the device's family (CurveView for plics,
	/// CurveViewP3 for P3) above the echo data table, driven by an EchoManager.
	/// </summary>
	public class echoPage : SpecialPage
	{
		protected CurveView curveP2;
		protected CurveViewP3 curveP3;
		protected EchoManager manager;
		/// <summary>
		/// AddInitialisation passes this to the view's Mode, so a subclass has to set it before
		/// initialisation.
		/// </summary>
		protected CurveViewEvents.CurveViewMode viewMode = CurveViewEvents.CurveViewMode.DTM;

		private Splitter splitter1;
		private Panel panelCurve;
		private EchoDataPage echoDataPage1;
		/// <summary>
		/// The splitter position is remembered by MouseUp and by SplitPositionBottom, and applied
		/// again on each visible resize.
		/// </summary>
		private int iSplitPosition;

		public echoPage()
		{
			splitter1 = new Splitter();
			panelCurve = new Panel();
			echoDataPage1 = new EchoDataPage();
			SuspendLayout();
			splitter1.Dock = DockStyle.Bottom;
			splitter1.Size = new System.Drawing.Size(598, 4);
			splitter1.MouseUp += new MouseEventHandler(splitter1_MouseUp);
			panelCurve.Dock = DockStyle.Fill;
			echoDataPage1.Dock = DockStyle.Bottom;
			echoDataPage1.Size = new System.Drawing.Size(598, 150);
			echoDataPage1.SelectedEchoDataIdNo += new EchoDataPage.SelectedEchoDataIdNoEvent(echoDataPage1_SelectedEchoDataIdNo);
			AutoScroll = true;
			AutoScrollMinSize = new System.Drawing.Size(250, 220);
			// Add order decides docking: the last-added bottom table is docked first, the splitter
			// above it, and the fill panel takes the remaining space.
			Controls.Add(panelCurve);
			Controls.Add(splitter1);
			Controls.Add(echoDataPage1);
			Name = "echoPage";
			Size = new System.Drawing.Size(598, 336);
			Resize += new EventHandler(echoPage_Resize);
			ResumeLayout(false);
		}

		/// <summary>The view of the device's family, set up with the page's context.</summary>
		protected override bool AddInitialisation()
		{
			Control view;
			// Any platform other than "P3" gets the plics CurveView; only the P3 view gets AddInit
			// before its mode is set.
			if (context.Plattform == "P3")
			{
				curveP3 = new CurveViewP3();
				curveP3.Context = context;
				curveP3.Dictionary = dictionary;
				curveP3.AddInit();
				curveP3.Mode(viewMode);
				curveP3.SelectedEchoDataIdNo += new CurveViewEvents.SelectedEchoDataIdNoEvent(curve_SelectedEchoDataIdNo);
				curveP3.ShowEchoTable += new CurveViewEvents.ShowEchoTableEvent(curve_ShowEchoTable);
				curveP3.PrintDocument += new CurveViewEvents.PrintDocumentEvent(curve_PrintDocument);
				view = curveP3;
			}
			else
			{
				curveP2 = new CurveView();
				curveP2.Context = context;
				curveP2.Dictionary = dictionary;
				curveP2.Mode(viewMode);
				curveP2.SelectedEchoDataIdNo += new CurveViewEvents.SelectedEchoDataIdNoEvent(curve_SelectedEchoDataIdNo);
				curveP2.ShowEchoTable += new CurveViewEvents.ShowEchoTableEvent(curve_ShowEchoTable);
				curveP2.PrintDocument += new CurveViewEvents.PrintDocumentEvent(curve_PrintDocument);
				view = curveP2;
			}
			view.Dock = DockStyle.Fill;
			panelCurve.Controls.Add(view);
			echoDataPage1.InitPage(context, paramList, pg, host, devData, viewSettings, blockNo, dictionary);
			return true;
		}

		protected Control View
		{
			// Null until AddInitialisation has created a view.
			get { return curveP3 != null ? (Control)curveP3 : curveP2; }
		}

		/// <summary>
		/// Connects the view to the manager: every view event whose name the manager has as a
		/// method (shots, recording, files, curve selection, state) goes straight to the manager;
		/// the manager's shots and states go to the view and the table.
		/// </summary>
		public void InitializeEchoData(EchoManager manager)
		{
			// The previous manager's events are removed first; a null manager only detaches the
			// old one.
			releaseManager();
			this.manager = manager;
			if (manager == null || View == null)
				return;
			// A view event is bound only when EchoManager has a public instance method of the same
			// name that fits the event's delegate type. Passing false makes a mismatch give null
			// instead of throwing, and that event is skipped.
			foreach (EventInfo ev in View.GetType().GetEvents())
			{
				MethodInfo m = typeof(EchoManager).GetMethod(ev.Name, BindingFlags.Public | BindingFlags.Instance);
				Delegate d = m == null ? null : Delegate.CreateDelegate(ev.EventHandlerType, manager, m, false);
				if (d != null)
					ev.AddEventHandler(View, d);
			}
			// These two events go through the page, which reads and writes the settings on
			// whatever manager the field holds at the time.
			if (curveP3 != null)
			{
				curveP3.SetSettingsToManager += new CurveViewEvents.SetSettingsToManagerEvent(curve_SetSettingsToManager);
				curveP3.GetViewerSettings += new CurveViewEvents.GetViewerSettingsEvent(curve_GetViewerSettings);
			}
			else
			{
				curveP2.SetSettingsToManager += new CurveViewEvents.SetSettingsToManagerEvent(curve_SetSettingsToManager);
				curveP2.GetViewerSettings += new CurveViewEvents.GetViewerSettingsEvent(curve_GetViewerSettings);
			}
			manager.NewEchoData += new EchoManager.NewEchoDataEvent(manager_NewEchoData);
			manager.NewState += new EchoManager.NewStateEvent(manager_NewState);
			manager.NewSensorInfo += new EchoManager.NewSensorInfoEvent(manager_NewSensorInfo);

			// The manager's current data is replayed in this order: sensor info, then the stored
			// viewer settings or the default start options, then the state, then the current shot
			// if there is one.
			manager_NewSensorInfo(manager.GetSensorInfo());
			if (manager.SettingsOfViewer != null)
			{
				if (curveP3 != null) curveP3.RestoreSettings(manager.SettingsOfViewer);
				else curveP2.RestoreSettings(manager.SettingsOfViewer);
			}
			else if (curveP3 != null) curveP3.SetStartOptions();
			else curveP2.SetStartOptions();
			manager_NewState(manager.State, manager.ServiceRecordState, manager.GetShotIsFromFile());
			if (manager.GetShot() != null)
				manager_NewEchoData(manager.GetShot());
		}

		private void releaseManager()
		{
			if (manager == null) return;
			manager.NewEchoData -= new EchoManager.NewEchoDataEvent(manager_NewEchoData);
			manager.NewState -= new EchoManager.NewStateEvent(manager_NewState);
			manager.NewSensorInfo -= new EchoManager.NewSensorInfoEvent(manager_NewSensorInfo);
			manager = null;
		}

		private void manager_NewEchoData(EchoShot shot)
		{
			// With no view created yet, only the table gets the shot.
			if (curveP3 != null) curveP3.SetEchoShot(shot);
			else if (curveP2 != null) curveP2.SetEchoShot(shot);
			echoDataPage1.NewEchoData(shot);
		}

		private void manager_NewState(EchoManager.States state, EchoManager.ServiceRecordStates serviceState, bool shotFromFile)
		{
			if (curveP3 != null) curveP3.NewState(state, serviceState, shotFromFile);
			else if (curveP2 != null) curveP2.NewState(state, serviceState, shotFromFile);
		}

		private void manager_NewSensorInfo(EchoSensorInfo esi)
		{
			if (curveP3 != null) curveP3.SetSensorInfo(esi);
			else if (curveP2 != null) curveP2.SetSensorInfo(esi);
		}

		/// <summary>The view shows the false signal curve.</summary>
		public void ShowFalseSignal()
		{
			if (curveP3 != null) curveP3.ShowFalseSignal();
			else if (curveP2 != null) curveP2.ShowFalseSignal();
		}

		public int Progress
		{
			set
			{
				if (curveP3 != null) curveP3.Progress = value;
				else if (curveP2 != null) curveP2.Progress = value;
			}
		}

		/// <summary>Also kept in iSplitPosition so the next resize restores it.</summary>
		public int SplitPositionBottom
		{
			get { return iSplitPosition; }
			set
			{
				iSplitPosition = value;
				splitter1.SplitPosition = value;
			}
		}

		/// <summary>The view's settings go to the manager, so the next view opens the same way.</summary>
		public override void Release()
		{
			// Settings are saved before releaseManager clears the manager that receives them.
			if (curveP3 != null) { curveP3.SaveSettings(""); curveP3.Release(); }
			else if (curveP2 != null) { curveP2.SaveSettings(""); curveP2.Release(); }
			releaseManager();
			base.Release();
		}

		private void echoPage_Resize(object sender, EventArgs e)
		{
			// Resizes while hidden leave the splitter alone; the stored position is applied on the
			// next visible resize.
			if (Visible)
				splitter1.SplitPosition = iSplitPosition;
		}

		private void splitter1_MouseUp(object sender, MouseEventArgs e)
		{
			iSplitPosition = splitter1.SplitPosition;
		}

		private void curve_SelectedEchoDataIdNo(int iIdNo)
		{
			// A selection in the view goes to the table; the table's own selection goes back to
			// the view in echoDataPage1_SelectedEchoDataIdNo.
			echoDataPage1.SetSelectedEchoDataIdNo(iIdNo);
		}

		private void echoDataPage1_SelectedEchoDataIdNo(int iIdNo)
		{
			if (curveP3 != null) curveP3.SetSelectedEchoDataIdNo(iIdNo);
			else if (curveP2 != null) curveP2.SetSelectedEchoDataIdNo(iIdNo);
		}

		private void curve_ShowEchoTable(bool show)
		{
			// Hiding the table also hides the splitter, so the curve panel fills the page.
			echoDataPage1.Visible = show;
			splitter1.Visible = show;
		}

		private void curve_SetSettingsToManager(ViewerSettings vs)
		{
			if (manager != null)
				manager.SettingsOfViewer = vs;
		}

		private ViewerSettings curve_GetViewerSettings()
		{
			// Without a manager the view gets null.
			return manager != null ? manager.SettingsOfViewer : null;
		}

		/// <summary>
		/// Puts the image and both echo tables into a new Documentation set up with the page's
		/// device data, and returns the result of StartViewer to the view.
		/// </summary>
		protected virtual bool curve_PrintDocument(System.Drawing.Bitmap img, string date, string filename, string shotNr, string[,] Echodata, string[,] StoerEchodata, string Note, PrintDetails details)
		{
			Documentation documentation = new Documentation();
			documentation.SetEnv(devData, paramList, context, dictionary);
			documentation.Echocurve(img, date, filename, shotNr, Echodata, StoerEchodata, Note, details);
			return documentation.StartViewer();
		}
	}
}
