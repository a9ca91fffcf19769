using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Creates the upload job of the P3 family that fits the function namespace of the context:
	/// P3 (pulse/guided), P3Bar (pressure) or P3FMCW (80 GHz).
	/// </summary>
	public static class CommJobFactoryP3
	{
		/// <summary>
		/// Full upload (FDT upload, GUI upload, reload after download/reset/locking).
		/// </summary>
		public static CommJob Upload(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
		{
			switch (context.FunctionNameSpace)
			{
				case "P3Bar":
					return new CommJobUploadBarP3(initData, commServer, devData, parList, transactionsList, context, dictionary);
				case "P3FMCW":
					return new CommJobUploadFmcwP3(initData, commServer, devData, parList, transactionsList, context, dictionary);
				default:
					return new CommJobUploadP3(initData, commServer, devData, parList, transactionsList, context, dictionary);
			}
		}

		/// <summary>
		/// Upload without synchronisation of the stored data (GUI upload of the online data).
		/// </summary>
		public static CommJob UploadSwl(JobRequestData initData, NetCommWrapper commServer, InstanceVariables devData, Parameters parList, Transactions transactionsList, DtmContext context, TextProvider dictionary)
		{
			switch (context.FunctionNameSpace)
			{
				case "P3Bar":
					return new CommJobUploadBarP3swl(initData, commServer, devData, parList, transactionsList, context, dictionary);
				case "P3FMCW":
					return new CommJobUploadFmcwP3swl(initData, commServer, devData, parList, transactionsList, context, dictionary);
				default:
					return new CommJobUploadP3swl(initData, commServer, devData, parList, transactionsList, context, dictionary);
			}
		}
	}
}
