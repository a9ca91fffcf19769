using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Echo curve controller of the GUI: asks the view's owner for echo curve uploads (comm job
	/// deviceCurves: CommJobEchoP2 / CommJobEchoP3), keeps the received shots, records them to an
	/// echo file and plays recorded or opened files back, loads curves of the device's echo curve
	/// storage (echoCurveStorage), and keeps the viewer settings while no view is open.
	/// </summary>
	public class EchoManager
	{
		public enum States { offline, onlineWaitingForRequest, onlineWaitingForAnswer }
		public enum Modes { uninitialized, record, play }
		public enum ServiceRecordStates { none, pause, record }

		public delegate void NewEchoDataEvent(EchoShot shot);
		public delegate void NewStateEvent(States state, ServiceRecordStates serviceState, bool shotLoadedFromFile);
		public delegate void EchoUploadRequestEvent(RequestEchoCurves request);
		public delegate void EchoUploadRequestP3Event(RequestEchoCurvesP3 request);
		public delegate void EchoUploadCancelEvent();
		public delegate void ShowFalseSignalEvent();
		public delegate void NewSensorInfoEvent(EchoSensorInfo sensorInfo);
		public delegate void ExportRecordEvent(string filename);
		public delegate void MaximumFileSizeReachedEvent();
		/// <param name="requestXml">echoCurveStorage job data (attribute selection)</param>
		public delegate void RequestSavedCurvesFromDeviceEvent(string requestXml);
		public delegate void EchoStorageUploadRequestEvent(string requestXml);
		public delegate void EchoStorageUploadCancelEvent();

		public event NewEchoDataEvent NewEchoData;
		public event NewStateEvent NewState;
		public event EchoUploadRequestEvent EchoUploadRequest;
		public event EchoUploadRequestP3Event EchoUploadRequestP3;
		public event EchoUploadCancelEvent EchoUploadCancel;
		public event ShowFalseSignalEvent ShowFalseSignal;
		public event NewSensorInfoEvent NewSensorInfo;
		public event ExportRecordEvent ExportRecord;
		public event MaximumFileSizeReachedEvent MaximumFileSizeReached;
		public event RequestSavedCurvesFromDeviceEvent RequestSavedCurvesFromDevice;
		public event EchoStorageUploadRequestEvent EchoStorageUploadRequest;
		public event EchoStorageUploadCancelEvent EchoStorageUploadCancel;

		/// <summary>A recording stops when its file grows past this size.</summary>
		public const long MaxRecordFileSize = 100L * 1024 * 1024;

		private InstanceVariables devData;
		private DtmContext context;
		private TextProvider dictionary;
		private string recordName;

		private States state = States.offline;
		private Modes mode = Modes.uninitialized;
		private ServiceRecordStates serviceRecordState = ServiceRecordStates.none;

		private EchoShot currentShot;
		// shots of the device's echo curve storage
		private ArrayList storedShots = new ArrayList();
		private int storedIndex = -1;
		private bool curvesFromDevice;
		// recorded or opened echo file
		private EchoFileV2 file;
		private bool shotFromFile;
		private bool fileIsTemporary;
		private string comment = "";
		private int speed = 1;

		private RequestEchoCurves request = new RequestEchoCurves();
		private RequestEchoCurvesP3 requestP3 = new RequestEchoCurvesP3();
		private ViewerSettings settingsOfViewer;

		public EchoManager(InstanceVariables devData, DtmContext context, TextProvider dictionary, string recordName)
		{
			this.devData = devData;
			this.context = context;
			this.dictionary = dictionary;
			this.recordName = recordName;
			request.EchoCurveUpload = true;
			request.EchosUpload = true;
			request.FalseSignalUpload = true;
			requestP3.EchoCurveUpload = true;
			requestP3.DetectionCurveUpload = true;
			requestP3.EchosUpload = true;
			requestP3.FalseSignalUpload = true;
		}

		#region state

		public States State
		{
			get { return state; }
			set { state = value; fireNewState(); }
		}

		public Modes Mode
		{
			get { return mode; }
		}

		public ServiceRecordStates ServiceRecordState
		{
			get { return serviceRecordState; }
			set { serviceRecordState = value; fireNewState(); }
		}

		public ViewerSettings SettingsOfViewer
		{
			get { return settingsOfViewer; }
			set { settingsOfViewer = value; }
		}

		private bool isP3
		{
			get { return context != null && context.Plattform == "P3"; }
		}

		private void fireNewState()
		{
			if (NewState != null) NewState(state, serviceRecordState, shotFromFile);
		}

		/// <summary>
		/// New context (after connect, upload or disconnect): online when the device can be
		/// reached; the device's sensor information is passed on.
		/// </summary>
		public void InitNew(DtmContext context)
		{
			this.context = context;
			state = context.CommunicationPossible ? States.onlineWaitingForRequest : States.offline;
			if (NewSensorInfo != null) NewSensorInfo(GetSensorInfo());
			fireNewState();
		}

		/// <summary>Parameters changed: the device information of the shown curves is renewed.</summary>
		public void OnParameterChanged()
		{
			if (!shotFromFile && NewSensorInfo != null) NewSensorInfo(GetSensorInfo());
		}

		/// <summary>Ends an open request and a running recording, and closes the file.</summary>
		public void Close()
		{
			if (state == States.onlineWaitingForAnswer && EchoUploadCancel != null)
				EchoUploadCancel();
			if (mode == Modes.record)
				StopRecord();
			if (file != null)
				file.Close();
			state = States.offline;
		}

		#endregion

		#region device requests

		/// <summary>
		/// Asks for the next echo curve upload; false when offline, a request is pending or nobody
		/// starts uploads.
		/// </summary>
		public bool RequestEchoCurve()
		{
			if (context == null || !context.CommunicationPossible || state == States.onlineWaitingForAnswer || shotFromFile)
				return false;
			if (isP3 && EchoUploadRequestP3 != null)
				EchoUploadRequestP3(requestP3);
			else if (!isP3 && EchoUploadRequest != null)
				EchoUploadRequest(request);
			else
				return false;
			State = States.onlineWaitingForAnswer;
			return true;
		}

		/// <summary>
		/// Results of the comm jobs: an echo curve (deviceCurves) or stored curves
		/// (echoCurveStorage) are taken and shown; after an upload or download a new echo curve is
		/// requested. Returns true when a request was started or a curve was taken.
		/// </summary>
		public bool ServiceCallback(string messageType, CommServiceResult asyncResult)
		{
			if (asyncResult == null)
				return false;
			if (asyncResult.JobType == CommJob.JobTypes.deviceCurves.ToString())
			{
				state = context.CommunicationPossible ? States.onlineWaitingForRequest : States.offline;
				if (asyncResult.Success != (byte)CommServiceResult.Results.Success || !(asyncResult.SpecificData is string))
				{
					fireNewState();
					return false;
				}
				newShot(EchoShot.DeSerializeXml((string)asyncResult.SpecificData));
				fireNewState();
				// A recording goes on with the next shot.
				if (mode == Modes.record)
					RequestEchoCurve();
				return true;
			}
			if (asyncResult.JobType == CommJob.JobTypes.echoCurveStorage.ToString())
			{
				if (asyncResult.Success != (byte)CommServiceResult.Results.Success || !(asyncResult.SpecificData is string))
					return false;
				XmlDocument dom = new XmlDocument();
				dom.LoadXml((string)asyncResult.SpecificData);
				// A comparison curve fills the BO's data only: the view's data takes it from the result, as its page
				// and the echo page read it (date#curve###, date#echos##); it is no stored curve.
				if (dom.DocumentElement.GetAttribute("selection") == "LoadComparisonCurve")
				{
					EchoShot shot = dom.DocumentElement.HasAttribute("es0") ? EchoShot.DeSerializeXml(dom.DocumentElement.GetAttribute("es0")) : new EchoShot();
					setComparison("ComparisonEchoCurve", shot.DateValue + "#" + itemData(shot, EchoShot.EchoShotItems.EchoCurveP3) + "###");
					setComparison("ComparisonEchoData", shot.DateValue + "#" + itemData(shot, EchoShot.EchoShotItems.Echos) + "##");
					setComparison("ComparisonEchoCurveAddData", itemData(shot, EchoShot.EchoShotItems.AdditionalInformationEchoCurve) + itemData(shot, EchoShot.EchoShotItems.AdditionalInformationEchoCurveFlexP3));
					return true;
				}
				storedShots.Clear();
				for (int i = 0; dom.DocumentElement.HasAttribute("es" + i); i++)
					storedShots.Add(EchoShot.DeSerializeXml(dom.DocumentElement.GetAttribute("es" + i)));
				if (storedShots.Count == 0)
					return false;
				curvesFromDevice = true;
				shotFromFile = false;
				mode = Modes.play;
				showStored(0);
				fireNewState();
				return true;
			}
			// The storage manager (no echo uploads) loads the device's stored curves instead.
			if (EchoUploadRequest == null && EchoUploadRequestP3 == null && RequestSavedCurvesFromDevice != null)
				return requestSavedCurves();
			return RequestEchoCurve();
		}

		private static string itemData(EchoShot shot, EchoShot.EchoShotItems item)
		{
			return shot.Items[(int)item] == null ? "" : shot.Items[(int)item].SerializedData;
		}

		private void setComparison(string name, string value)
		{
			if (devData != null && devData.GetVariable(name) != null)
				devData.GetVariable(name).ValueStr = value;
		}

		/// <summary>Loads the comparison curve stored in the device (echoCurveStorage job).</summary>
		public bool ComparisonCurveRequest()
		{
			if (context == null || !context.CommunicationPossible || EchoStorageUploadRequest == null)
				return false;
			EchoStorageUploadRequest(storageRequest("LoadComparisonCurve"));
			return true;
		}

		public void ComparisonCurveStop()
		{
			if (EchoStorageUploadCancel != null) EchoStorageUploadCancel();
		}

		/// <summary>Loads the curves stored in the device (echoCurveStorage job).</summary>
		public void GetSavedCurvesFromDevice()
		{
			requestSavedCurves();
		}

		private bool requestSavedCurves()
		{
			if (context == null || !context.CommunicationPossible || RequestSavedCurvesFromDevice == null)
				return false;
			RequestSavedCurvesFromDevice(storageRequest("LoadStoredCurve"));
			return true;
		}

		public bool GetIsEchocurveLoadedFromDevice()
		{
			return curvesFromDevice;
		}

		private static string storageRequest(string selection)
		{
			XmlDocument dom = new XmlDocument();
			dom.AppendChild(dom.CreateElement("EchoCurveStorage")).Attributes.Append(dom.CreateAttribute("selection")).Value = selection;
			return dom.OuterXml;
		}

		/// <summary>
		/// The next view restored from the kept settings opens with the false signal suppression
		/// curve; without kept settings it opens with the start options.
		/// </summary>
		public void ShowFalseSignalCurve()
		{
			if (settingsOfViewer != null)
				settingsOfViewer.OpenWithStoersignalausblendung = true;
			if (ShowFalseSignal != null) ShowFalseSignal();
		}

		#endregion

		#region curve selection (what the next upload brings)

		public void EchoCurveSelected(bool selected) { request.EchoCurveUpload = selected; requestP3.EchoCurveUpload = selected; }
		public void DetectionCurveSelected(bool selected) { requestP3.DetectionCurveUpload = selected; }
		public void ErrorCurveSelected(bool selected) { request.FalseSignalUpload = selected; requestP3.FalseSignalUpload = selected; }
		public void RawCurveSelected(bool selected) { request.RwCurveUpload = selected; requestP3.RawCurveUpload = selected; }
		public void EchoCurveLogSelected(bool selected) { request.RwLinCurveUpload = selected; }
		public void RawCurveVoltCurveSelected(bool selected) { requestP3.RawCurveUpload = selected; }
		public void BaselineCurveSelected(bool selected) { requestP3.BaselineUpload = selected; }
		public void DifferenceBaselineCurveSelected(bool selected) { requestP3.DifferenceBaselineUpload = selected; }
		public void DetectionVoltCurveSelected(bool selected) { requestP3.DetectionCurveInfoUpload = selected; }
		public void EchodataActive(bool active) { request.EchosUpload = active; request.OptionLoadEchoData = active; requestP3.EchosUpload = active; }
		public void ExtendedRangeActive(bool active) { request.OptionExtendedRange = active; }
		/// <param name="resolution">PI_PlicsCurveResolution (P2) or PI_P3CurveResolution (P3)</param>
		public void ResolutionChanged(int resolution)
		{
			// RequestEchoCurvesP3.XResolution: number of points combined into one
			if (isP3) requestP3.XResolution = resolution == (int)PI_P3CurveResolution.P3HighRes ? 1 : 2;
			else request.ScanRate = resolution;
		}

		#endregion

		#region shots, recording and playback

		public EchoShot GetShot()
		{
			return currentShot;
		}

		/// <summary>
		/// A shot from the device: kept, written to the record file while recording, and shown
		/// unless a file or the stored curves are being played.
		/// </summary>
		private void newShot(EchoShot shot)
		{
			// The comparison curve stored in the P3 device (date#curve#..) goes with the live curve.
			InstanceVariable comparison = isP3 && devData != null ? devData.GetVariable("ComparisonEchoCurve") : null;
			string[] fields = comparison == null ? new string[0] : comparison.ValueStr.Split('#');
			if (fields.Length >= 4 && fields[1] != "" && shot.Items[(int)EchoShot.EchoShotItems.EchoCurveComparisonP3] == null)
				shot.Items[(int)EchoShot.EchoShotItems.EchoCurveComparisonP3] = new EchoShotItem(EchoShot.EchoShotItems.EchoCurveComparisonP3, fields[1]);
			if (mode == Modes.record && file != null)
			{
				file.AddShot(shot);
				if (file.FileLength > MaxRecordFileSize)
				{
					StopRecord();
					if (MaximumFileSizeReached != null) MaximumFileSizeReached();
				}
			}
			if (mode == Modes.play)
				return;
			currentShot = shot;
			if (NewEchoData != null) NewEchoData(shot);
		}

		private void show(EchoShot shot)
		{
			if (shot == null) return;
			currentShot = shot;
			if (NewEchoData != null) NewEchoData(shot);
		}

		/// <summary>Starts writing the device's shots to a record file in the temp folder, or to the
		/// given file (path without extension, e.g. the service record's).</summary>
		public void StartRecord(string recordFile = null)
		{
			if (file != null) file.Close();
			file = recordFile != null ? newFile(Path.GetDirectoryName(recordFile), Path.GetFileName(recordFile))
				: newFile(Path.GetTempPath(), (recordName == "" ? "Echo" : recordName) + "_" + serial());
			if (!file.Create())
			{
				file = null;
				return;
			}
			if (currentShot != null) file.AddShot(currentShot);
			fileIsTemporary = true;
			shotFromFile = false;
			mode = Modes.record;
			if (context != null && context.ServiceRecordState == DtmContext.ServiceRecordStates.RecordActive)
				serviceRecordState = ServiceRecordStates.record;
			fireNewState();
			RequestEchoCurve();
		}

		/// <summary>Ends the recording; the record can then be played back, saved and exported.</summary>
		public void StopRecord()
		{
			if (mode != Modes.record) return;
			mode = Modes.play;
			if (serviceRecordState == ServiceRecordStates.record)
				serviceRecordState = ServiceRecordStates.none;
			if (file != null)
			{
				file.Close();
				file.Open();
				file.CurrentIndex = file.Length - 1;
				if (ExportRecord != null) ExportRecord(Path.Combine(file.Filepath, file.Filename + file.Fileext));
			}
			fireNewState();
		}

		public int GetNumberOfShots()
		{
			if (curvesFromDevice) return storedShots.Count;
			return file != null ? file.Length : (currentShot != null ? 1 : 0);
		}

		public int GetCurrentIndex()
		{
			if (curvesFromDevice) return storedIndex;
			return file != null ? file.CurrentIndex : 0;
		}

		/// <summary>Shows the shot with the given index of the played file or stored curves.</summary>
		public void SetCurrentIndex(int index)
		{
			if (index < 0 || index >= GetNumberOfShots()) return;
			if (curvesFromDevice)
				showStored(index);
			else if (file != null && mode != Modes.record)
			{
				file.CurrentIndex = index;
				show(file.CurrentData);
			}
		}

		private void showStored(int index)
		{
			storedIndex = index;
			show((EchoShot)storedShots[index]);
		}

		private bool go(int index)
		{
			if (mode == Modes.record || index < 0 || index >= GetNumberOfShots() || index == GetCurrentIndex())
				return false;
			SetCurrentIndex(index);
			return true;
		}

		public bool FirstShot() { return go(0); }
		public bool PreviousShot() { return go(GetCurrentIndex() - 1); }
		public bool NextShot() { return go(GetCurrentIndex() + 1); }
		public bool LastShot() { return go(GetNumberOfShots() - 1); }

		public EchoShot GetCurrentShot() { return currentShot; }
		public Modes GetMode() { return mode; }
		public States GetState() { return state; }
		public ServiceRecordStates GetServiceRecordState() { return serviceRecordState; }
		public bool GetShotIsFromFile() { return shotFromFile; }
		public bool FileIsTemporary() { return fileIsTemporary; }
		public string GetFileName() { return file != null ? Path.Combine(file.Filepath, file.Filename + file.Fileext) : ""; }
		public void NewSpeed(int speed) { this.speed = speed; }
		public int Speed { get { return speed; } }
		public string GetComment() { return file != null ? file.FileInfo.Comment : comment; }
		public void SetComment(string comment)
		{
			this.comment = comment;
			if (file != null) file.FileInfo.Comment = comment;
		}

		/// <summary>Opens an echo file of the device's family and plays it.</summary>
		public bool Open(string filename)
		{
			EchoFileV2 f = newFile(Path.GetDirectoryName(Path.GetFullPath(filename)), Path.GetFileNameWithoutExtension(filename));
			f.Fileext = Path.GetExtension(filename);
			if (!f.Open() || f.Length == 0)
				return false;
			if (mode == Modes.record) StopRecord();
			if (file != null) file.Close();
			file = f;
			mode = Modes.play;
			shotFromFile = true;
			fileIsTemporary = false;
			curvesFromDevice = false;
			if (NewSensorInfo != null) NewSensorInfo(file.SensorInfo);
			file.CurrentIndex = 0;
			show(file.CurrentData);
			fireNewState();
			return true;
		}

		/// <summary>
		/// Saves the shown curves (the record, or else the current shot) to an echo file; only
		/// with a licence.
		/// </summary>
		public bool SaveAs(string filename)
		{
			if (context == null || context.DtmLicence != 1)
				return false;
			if (file == null || curvesFromDevice)
			{
				EchoFileV2 f = newFile(Path.GetDirectoryName(Path.GetFullPath(filename)), Path.GetFileNameWithoutExtension(filename));
				f.Fileext = Path.GetExtension(filename);
				f.FileInfo.Comment = comment;
				f.StoredCurvesFromDevice = curvesFromDevice;
				if (!f.Create()) return false;
				if (curvesFromDevice)
					foreach (EchoShot s in storedShots) f.AddShot(s);
				else if (currentShot != null)
					f.AddShot(currentShot);
				f.Close();
				return true;
			}
			bool ok = file.SaveAs(filename);
			fileIsTemporary = !ok && fileIsTemporary;
			return ok;
		}

		/// <summary>File dialog of the view's "open": plays the chosen file. Returns its name or "".</summary>
		public string OpenFile()
		{
			if (context != null && !context.PrivateDialogEnabled)
			{
				context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("26"));
				return "";
			}
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = String.Format("Echo (*{0})|*{0}", extension());
			if (dlg.ShowDialog() != DialogResult.OK || !Open(dlg.FileName))
				return "";
			return dlg.FileName;
		}

		/// <summary>File dialog of the view's "save as". Returns the saved file name or "".</summary>
		public string SaveFile()
		{
			if (context == null || context.DtmLicence != 1)
				return "";
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = String.Format("Echo (*{0})|*{0}", extension());
			if (dlg.ShowDialog() != DialogResult.OK || !SaveAs(dlg.FileName))
				return "";
			return dlg.FileName;
		}

		/// <summary>Back to the live curve: the played file is closed.</summary>
		public string NewFile()
		{
			if (mode == Modes.record) StopRecord();
			if (file != null) file.Close();
			file = null;
			mode = Modes.uninitialized;
			shotFromFile = false;
			curvesFromDevice = false;
			fileIsTemporary = false;
			if (NewSensorInfo != null) NewSensorInfo(GetSensorInfo());
			fireNewState();
			return "";
		}

		private string extension()
		{
			return isP3 ? EchoFileBase.EchoCurveP3Ext : EchoFileBase.EchoCurveP2Ext;
		}

		private EchoFileV2 newFile(string path, string name)
		{
			EchoFileV2 f = new EchoFileV2();
			f.Filepath = path;
			f.Filename = name;
			f.Fileext = extension();
			f.Dictionary = dictionary;
			f.Version = isP3 ? EchoFileBase.CurrentFileVersionP3 : EchoFileBase.CurrentFileVersionP2;
			EchoSensorInfo esi = GetSensorInfo();
			f.SensorInfo.Version = esi.Version;
			f.SensorInfo.Tag = esi.Tag;
			f.SensorInfo.SerialNumber = esi.SerialNumber;
			f.SensorInfo.DeviceName = esi.DeviceName;
			f.SensorInfo.DeviceTypeNo = esi.DeviceTypeNo;
			f.SensorInfo.DtmVersion = esi.DtmVersion;
			f.SensorInfo.DeviceVersion = esi.DeviceVersion;
			return f;
		}

		private string serial()
		{
			InstanceVariable v = devData == null ? null : devData.GetVariable("Serialnumber");
			return v == null ? "" : v.ValueStr;
		}

		private string value(string name)
		{
			InstanceVariable v = devData == null ? null : devData.GetVariable(name);
			return v == null ? "" : v.ValueStr;
		}

		/// <summary>Sensor information of the connected device for the view and the echo files.</summary>
		public EchoSensorInfo GetSensorInfo()
		{
			if (shotFromFile && file != null)
				return file.SensorInfo;
			EchoSensorInfo esi = new EchoSensorInfo();
			esi.DeviceName = value("DeviceName");
			esi.DeviceTypeNo = value("SubDeviceType");
			esi.SerialNumber = value("Serialnumber");
			esi.Tag = value("DeviceTag");
			esi.Version = isP3 ? EchoFileBase.CurrentFileVersionP3 : EchoFileBase.CurrentFileVersionP2;
			if (context != null)
				esi.DtmVersion = TrendManagerBase.GetFormatedDtmVersion(context.DtmVersion);
			string firmware = value("FirmwareVersion");
			if (firmware != "")
				esi.DeviceVersion = new DeviceVersionInfo(firmware, isP3).ToString();
			return esi;
		}

		#endregion
	}
}
