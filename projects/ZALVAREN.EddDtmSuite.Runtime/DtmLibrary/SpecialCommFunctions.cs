using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;


namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
	/// Base class for device-specific communication functions; subclasses advance the job in DoJob
	/// and report state, progress and result through the protected fields.
	/// </summary>
	public abstract class SpecialCommFunctions
	{
		public enum CommFunctionOperations : int
		{
			upload = 0,
			download = 1
		}

		// Hold the context
		protected DtmContext context;

		protected CommPacket comm;
		protected NetCommWrapper commServer;
		protected double progress;
		protected CommJob.JobStates commFunctionState;
		protected bool success;
		protected string errorMessage;
		protected CommFunctionOperations operation;
		protected int commStatus;

		// Manager für Wiederholungen bei Comm-Fehlern
		protected RetryManager retryManager;

		// Process function
		public abstract void DoJob();

		// cancel function
		public abstract void Cancel();

		// Constructor
		public SpecialCommFunctions(NetCommWrapper commServer,
						   DtmContext context, CommFunctionOperations operation)
		{
			this.commServer = commServer;
			this.context = context;
			// Every function starts in the waiting state, which is the state JobManager selects
			// from.
			commFunctionState = CommJob.JobStates.waiting;
			errorMessage = string.Empty;
			this.operation = operation;
			progress = 0.0;

			// retryManager mit der Comm-Kapsel verknüpfen
			retryManager = new RetryManager(commServer);
		}

		// progress property
		public double Progress
		{
			get
			{
				return progress;
			}
		}

		// success property
		public bool Success
		{
			get
			{
				return success;
			}
		}

		// comm function state property
		public CommJob.JobStates CommFunctionState
		{
			get
			{
				return commFunctionState;
			}
		}

		// error message property
		public string ErrorMessage
		{
			get
			{
				return errorMessage;
			}
		}

		public int CommStatus
		{
			get
			{
				return commStatus;
			}
		}

		// Upload Variable which is addressed in TRANS object
		public static bool AddVvoParameterUploadFromTransaction(VvoTransaction travvo,
			CommPacket comm, int key, InstanceVariables devData)
		{
			// Builds the index of each level: references are resolved from the device data, enums
			// count as 0, and anything else must be a constant, or the cast throws.
			int[] indices = new int[travvo.IndexList.Length];
			for (int i = 0; i < indices.Length; i++)
			{
				VvoIndex aIdx = travvo.IndexList[i];
				if (aIdx is VvoIndexRef)
				{
					indices[i] = ((VvoIndexRef)aIdx).GetData(null, devData);
				}
				else if (aIdx is VvoIndexEnum)
				{
					// As enums will map <= 255 only subindex will be relevant
					indices[i] = 0;
				}
				else // is Const
				{
					indices[i] = ((VvoIndexConst)aIdx).IndexValue;
				}
			}
			// Escape 1 is passed on as the escape flag. Always returns true.
			comm.AddParameter(key, travvo.Number, travvo.Escape == 1, indices);
			return true;
		}
	}
}
