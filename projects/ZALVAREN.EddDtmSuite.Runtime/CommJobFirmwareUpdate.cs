using System;
using System.IO;

using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// One step of the firmware update (function FirmwareUpdate). Request and result are
	/// FirmwareUpdateParameters (XML); the step is chosen by its FirmwareUpdateState:
	/// - uninitialized / preCheck: identifies the device (CommJobDeviceIdent) and fills name,
	///   serial number, type, software versions, write protection and the update algorithm of
	///   the device family; next state readyForUserFileSelection;
	/// - fileCheck: the selected file has to exist; next state readyToStartUpdate;
	/// - postCheck: identifies the device again and compares its software version with the one
	///   expected from the file; next state done.
	/// The transfer itself (update, parameterReset) needs the firmware loader of the device's
	/// boot part, which the communication wrapper of this DTM does not offer, so these steps end
	/// unsuccessful with that reason.
	/// </summary>
	public class CommJobFirmwareUpdate : CommJob
	{
		private DtmContext context;
		private FirmwareUpdateParameters parameters;
		private CommJobDeviceIdent identJob;

		public CommJobFirmwareUpdate(JobRequestData initData, NetCommWrapper commServer, DtmContext context, TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			jobType = JobTypes.firmwareUpdate;
			this.context = context;
			parameters = initData.SpecificData != null && initData.SpecificData != ""
				? FirmwareUpdateParameters.DeSerialize(initData.SpecificData) : new FirmwareUpdateParameters();
		}

		/// <summary>Update procedure of the device family.</summary>
		private FirmwareUpdateAlgorithmType_e algorithm()
		{
			switch (context.FunctionNameSpace)
			{
				case "plics":
				case "protrac":
					return FirmwareUpdateAlgorithmType_e.dtPlattform1Sensor;
				case "P3":
				case "P3Bar":
				case "P3FMCW":
					return FirmwareUpdateAlgorithmType_e.dtPlattform2Sensor;
				case "MetScanPr":
					return FirmwareUpdateAlgorithmType_e.dtMET;
				case "PlicsRadioRTFunctions":
					return FirmwareUpdateAlgorithmType_e.dtPlicsradioRTD;
			}
			return FirmwareUpdateAlgorithmType_e.dtUnknown;
		}

		private void finish(bool ok, string resultText, FirmwareUpdateState_e next)
		{
			parameters.bSuccess = ok;
			parameters.ResultText = resultText;
			if (ok) parameters.FirmwareUpdateState = next;
			lastError = ok ? "" : resultText;
			FirmwareUpdateAdditionalProgressInfo info = new FirmwareUpdateAdditionalProgressInfo();
			info.updateState = parameters.FirmwareUpdateState.ToString();
			progress = new ProgressInfo(jobType, "", 100, false);
			progress.AdditionalInformation = info.Serialize();
			Success = ok;
			jobDone = true;
		}

		/// <summary>Runs the identification; true once it has finished.</summary>
		private bool identified()
		{
			if (identJob == null)
			{
				JobRequestData request = new JobRequestData();
				request.JobType = JobTypes.ident;
				identJob = new CommJobDeviceIdent(request, commServer, context, dictionary, context.DeviceTypeId);
			}
			identJob.DoJob();
			progress = new ProgressInfo(jobType, dictionary.Text("3361"), identJob.Progress.Percent, !HideProgress);
			return identJob.JobState == JobStates.done;
		}

		protected override void doJob()
		{
			if (releaseRequest)
			{
				if (identJob != null) identJob.PrepareToRelease();
				finish(false, "Canceled", parameters.FirmwareUpdateState);
				return;
			}

			switch (parameters.FirmwareUpdateState)
			{
				case FirmwareUpdateState_e.uninitialized:
				case FirmwareUpdateState_e.preCheck:
					if (!identified()) break;
					if (!identJob.Success)
					{
						finish(false, identJob.GetLastError(), parameters.FirmwareUpdateState);
						break;
					}
					OnlineDeviceTypeInfo info = identJob.GetOnlineInfoResult();
					parameters.FirmwareUpdateAlgorithmType = algorithm();
					set(parameters.DeviceName, info.DeviceName);
					set(parameters.SerialNumber, info.SerialNumber);
					set(parameters.DeviceType, info.SubDeviceType);
					setVersion(parameters.SoftwareVersionMainpart, info.FirmwareVersion);
					setVersion(parameters.SoftwareVersionCommBootpart, info.FirmwareVersionBoot);
					parameters.bIsWriteProtected.Value = info.LockState != DtmContext.DeviceLockStates.Unlocked && info.LockState != DtmContext.DeviceLockStates.Undefined;
					parameters.bIsWriteProtected.bValid = true;
					parameters.ExpectedDtmDeviceTypeId = (uint)DtmLibrary.DtmMethodsBase.IntParse(context.DeviceTypeId);
					parameters.BusTypeParent = commServer.GetBusTypeParent();
					if (parameters.bIsWriteProtected.Value)
						finish(false, dictionary.Text("27023"), parameters.FirmwareUpdateState);
					else
						finish(true, "", FirmwareUpdateState_e.readyForUserFileSelection);
					break;

				case FirmwareUpdateState_e.fileCheck:
					string file = parameters.FirmwareFilenameSelectedByUser;
					if (file == "" || !File.Exists(file))
						finish(false, dictionary.Text("4218") + ": " + file, parameters.FirmwareUpdateState);
					else
					{
						parameters.FirmwareFilenameActual = file;
						finish(true, "", FirmwareUpdateState_e.readyToStartUpdate);
					}
					break;

				case FirmwareUpdateState_e.postCheck:
					if (!identified()) break;
					if (!identJob.Success)
					{
						finish(false, identJob.GetLastError(), parameters.FirmwareUpdateState);
						break;
					}
					setVersion(parameters.SoftwareVersionMainpart, identJob.GetOnlineInfoResult().FirmwareVersion);
					bool updated = !parameters.SoftwareVersionFirmwareFile.bValid
						|| parameters.SoftwareVersionFirmwareFile.RevisionLong == parameters.SoftwareVersionMainpart.RevisionLong;
					parameters.bAnythingUpdated = updated;
					finish(updated, updated ? "" : dictionary.Text("104"), FirmwareUpdateState_e.done);
					break;

				case FirmwareUpdateState_e.update:
				case FirmwareUpdateState_e.parameterReset:
					finish(false, "No firmware loader for " + parameters.FirmwareUpdateAlgorithmType, parameters.FirmwareUpdateState);
					break;

				default:
					// The other states are steps of the user dialog only.
					finish(true, "", parameters.FirmwareUpdateState);
					break;
			}
		}

		private static void set(FirmwareUpdateASCIIParameter p, string value)
		{
			p.Value = value ?? "";
			p.bValid = value != null && value != "";
		}

		private static void set(FirmwareUpdateNumericParameter p, string value)
		{
			p.Value = DtmLibrary.DtmMethodsBase.IntParse(value);
			p.bValid = value != null && value != "";
		}

		private static void setVersion(FirmwareUpdateSWRevParameter p, int version)
		{
			p.RevisionLong = (uint)version;
			p.Value = version.ToString();
			p.bValid = true;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			res.SpecificData = parameters.Serialize();
			if (!Success)
				res.ErrInfo = new CsrErrorInfo("", lastError);
		}

		public override void Release()
		{
			if (identJob != null)
				identJob.Release();
		}
	}
}
