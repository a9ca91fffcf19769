using ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
	/// <summary>
	/// Page "EchoCurveStorage": the echo curves stored in the P3 device's echo curve storage,
	/// loaded and played through the storage EchoManager.
	/// </summary>
	public class EchoCurveStoragePageP3 : echoPage
	{
		public EchoCurveStoragePageP3()
		{
			viewMode = CurveViewEvents.CurveViewMode.DTM_Storage;
			Name = "EchoCurveStoragePageP3";
		}

		protected override bool curve_PrintDocument(System.Drawing.Bitmap img, string date, string filename, string shotNr, string[,] Echodata, string[,] StoerEchodata, string Note, PrintDetails details)
		{
			Documentation documentation = new Documentation();
			documentation.SetEnv(devData, paramList, context, dictionary);
			documentation.EchocurveStorage(img, date, filename, shotNr, Echodata, StoerEchodata, Note, details);
			return documentation.StartViewer();
		}
	}
}
