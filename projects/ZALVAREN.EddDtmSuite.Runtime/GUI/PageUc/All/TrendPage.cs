using System;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.GUI.Util;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All
{
	/// <summary>
	/// Pages "DTMTrend", "GeraeteTrend" and "DeviceTrend": a TrendView showing the trend of the
	/// DTM trend manager or of the device trend manager. New data of the manager is shown at once;
	/// the view's "load from device" starts the device trend upload through the host.
	/// </summary>
	public class TrendPage : SpecialPage
	{
		private TrendView trendView;
		private TrendManagerBase trendManager;

		public TrendPage()
		{
			trendView = new TrendView();
			trendView.Dock = DockStyle.Fill;
			trendView.GetTrendFromDevice += new TrendView.GetTrendFromDeviceEvent(trendView_GetTrendFromDevice);
			Controls.Add(trendView);
			Name = "TrendPage";
		}

		/// <summary> Shows the trend of the manager and follows its new data </summary>
		public void InitializeTrendData(TrendManagerBase manager)
		{
			detach();
			trendManager = manager;
			if (manager is DtmTrendManager)
				(manager as DtmTrendManager).NewTrendData += new TrendManagerBase.NewTrendDataEvent(manager_NewTrendData);
			else if (manager is DeviceTrendManager)
				(manager as DeviceTrendManager).NewTrendData += new TrendManagerBase.NewTrendDataEvent(manager_NewTrendData);
			trendView.InitializeTrendData(manager, devData, paramList, context, dictionary);
		}

		/// <summary> Percent of the running device trend upload </summary>
		public int Progress
		{
			set { trendView.Progress = value; }
		}

		public override void Release()
		{
			detach();
			base.Release();
		}

		private void detach()
		{
			if (trendManager is DtmTrendManager)
				(trendManager as DtmTrendManager).NewTrendData -= new TrendManagerBase.NewTrendDataEvent(manager_NewTrendData);
			else if (trendManager is DeviceTrendManager)
				(trendManager as DeviceTrendManager).NewTrendData -= new TrendManagerBase.NewTrendDataEvent(manager_NewTrendData);
			trendManager = null;
		}

		private void manager_NewTrendData(object sender, TrendData trendData)
		{
			// Recording runs on the communication callback; the view is changed on its own thread.
			if (InvokeRequired)
				BeginInvoke(new TrendManagerBase.NewTrendDataEvent(manager_NewTrendData), sender, trendData);
			else
				trendView.NewTrendData(trendData);
		}

		private void trendView_GetTrendFromDevice()
		{
			if (host != null)
				host.DoActions("DeviceTrend", null);
		}
	}
}
