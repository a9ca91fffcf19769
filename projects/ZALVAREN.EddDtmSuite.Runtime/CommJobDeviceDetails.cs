namespace ZALVAREN.EddDtmSuite.Runtime
{
	using System;
	using System.Xml;
	using ZALVAREN.EddDtmSuite.Runtime.Text;

	/// <summary>
	/// Reads the sensor detail texts of a VVO2 device: parameter 116 (escape) holds per row and
	/// column up to four 16-character pieces, index (row, column, piece). Column 0 is the name,
	/// column 1 the value. The result has the same form as CommJobDeviceDetailsP3:
	/// &lt;DeviceDetails ColA0=".." ColB0=".." .../&gt;.
	/// </summary>
	public class CommJobDeviceDetails : CommJob
	{
		private const int DetailsParameter = 116;
		private const int PiecesPerText = 4;

		private enum States
		{
			notStarted,
			loadRow,
			waitingRow,
			doneOK,
			doneError,
		}

		private States state;
		private int commStatus;
		private int maxRows;
		private int row;
		private XmlDocument xmlDoc;
		private DtmContext context;
		private CommPacket comm;

		public CommJobDeviceDetails(JobRequestData initData, NetCommWrapper commServer, TextProvider dictionary, string maxTextNr, DtmContext context)
			: base(initData, commServer, dictionary)
		{
			this.context = context;
			this.jobType = JobTypes.deviceDetails;
			state = States.notStarted;
			maxRows = Int32.Parse(maxTextNr);
			xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<DeviceDetails/>");
		}

		protected override void doJob()
		{
			if (releaseRequest)
			{
				lastError = "Canceled";
				Success = false;
				jobDone = true;
				return;
			}

			switch (state)
			{
				case States.notStarted:
					progressData.StartPerc = 0;
					progressData.EndPerc = 100;
					progressData.AddStep((int)States.waitingRow, 100, dictionary.Text("4754"));
					row = 0;
					state = States.loadRow;
					break;

				case States.loadRow:
					// One packet per row: both columns with all their pieces.
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					for (int col = 0; col < 2; col++)
						for (int piece = 0; piece < PiecesPerText; piece++)
							comm.AddParameter(col * PiecesPerText + piece + 1, DetailsParameter, true, IndexBytes(row + "," + col + "," + piece));
					state = States.waitingRow;
					break;

				case States.waitingRow:
					progress = progressData.GetProgressInfo((int)state, (double)row / maxRows, jobType);
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == (int)NetCommWrapper.VVOCommState.OK || commStatus == (int)NetCommWrapper.VVOCommState.VVOErrorCode)
						{
							XmlElement result = xmlDoc.DocumentElement;
							result.SetAttribute("ColA" + row, readText(0));
							result.SetAttribute("ColB" + row, readText(1));
							commStatus = (int)NetCommWrapper.VVOCommState.OK;
							row++;
							state = row < maxRows ? States.loadRow : States.doneOK;
						}
						else
						{
							lastError = "E" + commStatus + "\n" + comm.GetErrorText();
							state = States.doneError;
						}
					}
					break;

				case States.doneOK:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = true;
					jobDone = true;
					break;

				case States.doneError:
					progress = new ProgressInfo(jobType, "", 100, false);
					Success = false;
					jobDone = true;
					break;
			}
		}

		/// <summary>
		/// Joins the pieces of one column up to the first empty or missing piece.
		/// </summary>
		private string readText(int col)
		{
			string text = "";
			for (int piece = 0; piece < PiecesPerText; piece++)
			{
				int idx = col * PiecesPerText + piece + 1;
				if (comm.GetParameterStatus(idx) != 0) break;
				string part = comm.GetDataString(idx).TrimEnd('\0');
				if (part == "") break;
				text += part;
			}
			return text;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			if (commStatus == (int)NetCommWrapper.VVOCommState.OK)
				res.SpecificData = xmlDoc.InnerXml;
			else
				res.ErrInfo = new CsrErrorInfo(commStatus.ToString(), lastError);
		}

		public override void Release()
		{
			if (comm != null)
				comm.Release();
		}
	}
}
