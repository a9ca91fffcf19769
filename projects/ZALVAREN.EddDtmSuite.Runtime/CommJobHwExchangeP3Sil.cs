using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Electronics exchange of a P3 SIL device: the exchange itself is CommJobHwExchangeP3 (read
	/// or restore of the parameter table, same request). After a restore the device's
	/// verification of the swapped electronics is read with CommJobHwVerifyP3Sil, and its
	/// CsrHwExchangeSil (verification string, serial number, firmware, verified parameters) is
	/// the result the user has to confirm. A read returns the exchange's CsrHwExchange.
	/// </summary>
	public class CommJobHwExchangeP3Sil : CommJob
	{
		private CommJobHwExchangeP3 exchangeJob;
		private CommJobHwVerifyP3Sil verifyJob;
		private CommJob current;
		private bool download;

		public CommJobHwExchangeP3Sil(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList,
			Transactions transactionsList, DtmContext context, TextProvider dictionary) : base(initData, commServer, dictionary)
		{
			jobType = JobTypes.hardwareExchangeP3Sil;
			download = initData.SpecificData != "read";
			exchangeJob = new CommJobHwExchangeP3(initData, commServer, devData, parList, transactionsList, context, dictionary);
			JobRequestData verifyRequest = new JobRequestData();
			verifyRequest.JobType = JobTypes.hardwareVerifyP3Sil;
			verifyJob = new CommJobHwVerifyP3Sil(verifyRequest, commServer, context, devData, parList, transactionsList, dictionary);
			current = exchangeJob;
		}

		protected override void doJob()
		{
			if (releaseRequest)
				current.PrepareToRelease();

			current.DoJob();
			progress = current.Progress;
			if (current.JobState != JobStates.done) return;

			if (current == exchangeJob && exchangeJob.Success && download && !releaseRequest)
			{
				current = verifyJob;
				return;
			}
			lastError = current.GetLastError();
			Success = current.Success;
			jobDone = true;
		}

		public override void GetSpecificData(ref CommServiceResult res)
		{
			current.GetSpecificData(ref res);
		}

		public override InstanceVariables GetVariables()
		{
			return exchangeJob.GetVariables();
		}

		public override bool VariablesChanged
		{
			get { return exchangeJob.VariablesChanged; }
		}

		public override void Release()
		{
			exchangeJob.Release();
			verifyJob.Release();
		}
	}
}
