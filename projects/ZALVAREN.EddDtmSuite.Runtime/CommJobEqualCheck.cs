/*
 * Compares a device with the stored instance data by running the family's upload job on a deep
 * copy of that data and then comparing the copy with the original. The constructor makes the copy
 * and createUpload picks the upload job by the function namespace. doJob steps a small state
 * machine that drives the upload one DoJob call at a time, forwards its progress and, once the
 * upload is done, runs CompareInstanceData. GetSpecificData reports the result as "1" or "0",
 * GetVariables hands out the uploaded copy, and Release passes on to the upload job.
 */
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// FDT Compare: reads the device into a copy of the stored data with the upload job of the
	/// device family and compares the copy with the stored data. GetVariables returns the read
	/// data; DtmBo compares it once more for CompareEnd.
	/// </summary>
	public class CommJobEqualCheck : CommJob
	{
		private enum States
		{
			notStarted,
			waitUpload,
			doneOk,
			doneError
		}

		private States state;
		private InstanceVariables devData;
		private InstanceVariables deviceData;
		private Parameters parList;
		private Transactions transactionsList;
		private DtmContext context;
		private CommJob uploadJob;
		/// <summary>
		/// Set only when the upload succeeded; true when CompareInstanceData returned 1, and any
		/// other return counts as different.
		/// </summary>
		private bool equal;

		public CommJobEqualCheck(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
			: base(initData, commServer, dictionary)
		{
			jobType = JobTypes.equalCheck;
			state = States.notStarted;
			this.devData = devData;
			this.parList = parList;
			this.transactionsList = transactionsList;
			this.context = context;
			// The upload works on a deep copy, so the stored data stays untouched.
			deviceData = InstanceVariables.DeSerialize(devData.Serialize());
		}

		/// <summary>
		/// The upload job of the family, as DtmBo creates it for an FDT upload; null for a family
		/// without one.
		/// </summary>
		private CommJob createUpload(JobRequestData request)
		{
			// Namespaces that share an upload share a case; an unknown namespace falls through to
			// null, which doJob turns into an error naming the namespace.
			switch (context.FunctionNameSpace)
			{
				case "plics":
					return new CommJobUploadP2(request, commServer, deviceData, parList, transactionsList, context, dictionary, null);
				case "protrac":
					return new CommJobUploadProTrac(request, commServer, deviceData, parList, transactionsList, context, dictionary, null);
				case "P3":
				case "P3Bar":
				case "P3FMCW":
					return CommJobFactoryP3.Upload(request, commServer, deviceData, parList, transactionsList, context, dictionary);
				case "MetScanPr":
				case "PlicsRadioRTFunctions":
					return new CommJobUploadMet6xx(request, commServer, deviceData, parList, transactionsList, context, dictionary, null);
				case "plicsmobile":
					return new CommJobUploadPlicsmobile(request, commServer, deviceData, parList, transactionsList, context, dictionary, null);
				case "Modbus":
					return new CommJobUploadModbus(request, commServer, deviceData, parList, transactionsList, context, dictionary, null);
				case "Dis":
					return new CommJobUploadJobDis82(request, commServer, deviceData, parList, transactionsList, context, dictionary, null);
			}
			return null;
		}

		protected override void doJob()
		{
			// A cancel first asks a running upload to prepare its release and then falls into
			// doneError in the same call, so the job ends on this pass.
			if (releaseRequest)
			{
				if (uploadJob != null) uploadJob.PrepareToRelease();
				lastError = "Canceled";
				state = States.doneError;
			}

			switch (state)
			{
				case States.notStarted:
					// The nested request carries this job's progress settings so the upload
					// reports progress the same way.
					JobRequestData request = new JobRequestData();
					request.JobType = JobTypes.uploadFdt;
					request.HideProgress = HideProgress;
					request.SendFdtOnProgress = SendFdtOnProgress;
					uploadJob = createUpload(request);
					if (uploadJob == null)
					{
						lastError = "No upload for " + context.FunctionNameSpace;
						state = States.doneError;
					}
					else
						state = States.waitUpload;
					break;

				case States.waitUpload:
					// The upload is driven only from here, one step per call of this job; its
					// progress is rewrapped with this job's type so the caller sees an equal-check
					// job.
					uploadJob.DoJob();
					ProgressInfo p = uploadJob.Progress;
					progress = new ProgressInfo(jobType, p.Message, p.Percent, p.Show);
					if (uploadJob.JobState == JobStates.done)
					{
						if (uploadJob.Success)
						{
							// The copy is replaced by whatever the upload job returns, so
							// GetVariables yields the read data from here on; before this it
							// yields the untouched copy.
							deviceData = uploadJob.GetVariables();
							DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
							// devData is the stored side and deviceData the read side of the
							// comparison.
							equal = functions.CompareInstanceData(devData, deviceData, parList, true, context) == 1;
							state = States.doneOk;
						}
						else
						{
							lastError = uploadJob.GetLastError();
							state = States.doneError;
						}
					}
					break;

				case States.doneOk:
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

		public override InstanceVariables GetVariables()
		{
			return deviceData;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			// Only a successful job carries the flag; a failed upload or a cancel reports
			// lastError instead.
			if (Success)
			{
				CsrEqualCheck data = new CsrEqualCheck();
				data.EqualData = equal ? "1" : "0";
				res.SpecificData = data;
			}
			else
				res.ErrInfo = new CsrErrorInfo("", lastError);
		}

		public override void Release()
		{
			if (uploadJob != null)
				uploadJob.Release();
		}
	}
}
