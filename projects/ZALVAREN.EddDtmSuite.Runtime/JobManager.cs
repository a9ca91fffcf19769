/*
 * Runs a list of communication jobs one at a time. A caller adds jobs, calls SelectNextJob to pick
 * the due waiting job with the earliest start, and calls DoJobs until the state is jobDone. It
 * then calls Remove or Suspend to clear the selection. The state field and currentJobIndex are
 * shared by all methods and change together. The Cancel methods find the running job's index again
 * because removal shifts later items.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class JobManager
	{
		public enum JobManagerStates : int
		{
			noJobs = 0,
			noJobSelected,
			jobSelected,
			jobDone
		}

		/// <summary>
		/// -1 means no job is selected; otherwise this indexes items and must be corrected whenever
		/// an earlier item is removed.
		/// </summary>
		private int currentJobIndex = -1;
		private CommJobCollection items;
		private JobManagerStates state = JobManagerStates.noJobs;
		private bool pauseRequestAllowed = true;

		public JobManager()
		{
			items = new CommJobCollection();
		}

		public JobManagerStates State
		{
			get
			{
				return state;
			}
		}

		public CommJobCollection Items
		{
			get
			{
				return items;
			}
		}

		public bool PauseRequestAllowed
		{
			get
			{
				return pauseRequestAllowed;
			}
			set
			{
				pauseRequestAllowed = value;
			}
		}

		public CommJob CurrentJob
		{
			get
			{
				if (currentJobIndex >= 0)
					return items[currentJobIndex];
				return null;
			}
		}

		public int CurrentJobIndex
		{
			get
			{
				return currentJobIndex;
			}
		}

		/// <summary>
		/// A start time of 0 means not scheduled, so the job is made due at once for nextJobByTime;
		/// the return value is always true.
		/// </summary>
		public bool Add(CommJob newJob)
		{
			// erste Anlaufzeit setzen, wenn sie noch nicht gesetzt ist.
			if (newJob.NextStartTime == 0)
				newJob.NextStartTime = System.DateTime.Now.Ticks;
			items.Add(newJob);

			// Only the first job leaves the noJobs state; any other state is kept.
			if (state == JobManagerStates.noJobs)
				state = JobManagerStates.noJobSelected;

			return true;
		}

		public void PrepareToReleaseAll()
		{
			for (int i = 0; i < items.Count; i++)
				PrepareToRelease(i);
		}

		/// <summary>
		/// Sets the start time to now so the job is due for selection at once; an index out of
		/// range is ignored.
		/// </summary>
		public void PrepareToRelease(int index)
		{
			if ((index >= 0) && (index < items.Count))
			{
				CommJob aJob = items[index];
				if (aJob != null)
				{
					aJob.PrepareToRelease();
					aJob.Priority = 0;
					aJob.NextStartTime = System.DateTime.Now.Ticks;
				}
			}
		}

		/// <summary>
		/// Releases and drops the selected job, then clears the selection; with no valid selection
		/// it only resets the state.
		/// </summary>
		public void Remove()
		{
			if ((currentJobIndex >= 0) && (currentJobIndex < items.Count))
			{
				CommJob aJob = items[currentJobIndex];
				if (aJob != null)
				{
					aJob.Release();
					items.Remove(aJob);
					this.state = JobManagerStates.noJobSelected;
					this.currentJobIndex = -1;

					if (items.Count == 0)
						this.state = JobManagerStates.noJobs;
				}
			}
			else
			{
				this.state = JobManagerStates.noJobSelected;
				this.currentJobIndex = -1;

				if (items.Count == 0)
					this.state = JobManagerStates.noJobs;
			}
		}

		/// <summary>
		/// Returns false only when the selected job refuses to suspend, and that job then stays
		/// selected; with no valid selection it clears the state and returns true.
		/// </summary>
		public bool Suspend(long startTime)
		{
			if ((currentJobIndex >= 0) && (currentJobIndex < items.Count))
			{
				CommJob aJob = items[currentJobIndex];
				if (aJob != null)
				{
					if (aJob.Suspend(startTime))
					{
						// Achtung, nur bei perm. Fehler unterbrechen.
						state = JobManagerStates.noJobSelected;
						currentJobIndex = -1;
						return true;
					}
					return false;
				}
			}
			else
			{
				state = JobManagerStates.noJobSelected;
				currentJobIndex = -1;

				if (items.Count == 0)
					state = JobManagerStates.noJobs;
			}
			return true;
		}

		/// <summary>
		/// Sets the pause flag only on a cyclic selected job, and only while pauseRequestAllowed is
		/// true.
		/// </summary>
		public void PauseRequest()
		{
			if (pauseRequestAllowed)
				if ((currentJobIndex >= 0) && (currentJobIndex < items.Count))
				{
					CommJob aJob = items[currentJobIndex];
					if (aJob != null)
						if (aJob.JobMode == CommJob.JobModes.cyclic)
							aJob.PauseRequest = true;
				}
		}

		/// <summary>
		/// Flags every job with this invoke id for abort without removing it; returns true if any
		/// matched.
		/// </summary>
		public bool FdtAbort(string  invokeId)
		{
			bool abort = false;
			for (int i = 0; i < items.Count; i++)
			{
				CommJob job = items[i];
				if (job.FdtInvokeId == invokeId)
				{
					job.Canceled = true;
					job.FdtAbortRequest = true;
					// Prepare to release start MIN Communication
					// after the actual job is done.
					job.PrepareToRelease();
					abort = true;
				}
			}
			return abort;
		}

		public void CancelAll()
		{
			foreach (CommJob aJob in items)
			{
				aJob.Canceled = true;
				aJob.Release();
			}
			items.Clear();
			currentJobIndex = -1;
		}

		public void Cancel(string invokeId)
		{
			// Matches are collected first and removed afterwards, so removal inside the loop
			// cannot skip the next item.
			ArrayList remList = new ArrayList();
			int i;
			for (i = 0; i < items.Count; i++)
				if (items[i].FdtInvokeId == invokeId)
				{
					if (i == currentJobIndex)
						currentJobIndex = -1;
					remList.Add(items[i]);
				}
			// der gerade laufende Job muss wiedergefunden werden
			CommJob workingJob = null;
			if (currentJobIndex >= 0)
				workingJob = items[currentJobIndex];

			for (int j = 0; j < remList.Count; j++)
			{
				CommJob aJob = remList[j] as CommJob;
				aJob.Canceled = true;
				aJob.Release();
				items.Remove(aJob);
			}
			// Example: with jobs A, B and C, C running at index 2 and A cancelled, C moves to
			// index 1 and currentJobIndex follows it.
			if (workingJob != null)
			{
				for (int j = 0; j < items.Count; j++)
					if (items[j] == workingJob)
						currentJobIndex = j;
			}
		}

		/// <summary>
		/// Cancelling the selected job clears the selection; otherwise the running job is found
		/// again after the removal shifts later items down.
		/// </summary>
		public void Cancel(int index)
		{
			CommJob workingJob = null;
			if ((currentJobIndex >= 0) && (index != currentJobIndex))
				workingJob = items[currentJobIndex];

			if (items.Count > index)
			{
				if (index == currentJobIndex)
					currentJobIndex = -1;

				CommJob remJob = items[index];

				remJob.Canceled = true;
				remJob.Release();
				items.Remove(remJob);
			}
			if (workingJob != null)
			{
				for (int j = 0; j < items.Count; j++)
					if (items[j] == workingJob)
						currentJobIndex = j;
			}
		}

		public void PrepareToReleaseUnusedJobs()
		{
			for (int i = 0; i < items.Count; i++)
			{
				CommJob job = items[i];
				if (job.NoLongerNeeded)
				{
					// See end of AsyncDoAssiTrans:
					job.Canceled = true;
					job.PrepareToRelease();
					job.NextStartTime = 0;	// Start of series also uses 0!
				}
			}
		}

		/// <summary>
		/// Runs one step of the selected job per call and sets jobDone once the job reports done.
		/// </summary>
		public void DoJobs()
		{
			if (currentJobIndex >= 0)
			{
				CommJob aJob = items[currentJobIndex];
				aJob.DoJob();
				if (aJob.JobState == CommJob.JobStates.done)
					state = JobManagerStates.jobDone;
			}
			else
			{
				state = JobManagerStates.noJobSelected;
				if (items.Count == 0)
					state = JobManagerStates.noJobs;
			}
		}

		/// <summary>
		/// A new job is looked up only in the noJobSelected state; in jobSelected or jobDone the
		/// same index is kept, so a finished job stays selected until Remove or Suspend.
		/// </summary>
		public int SelectNextJob()
		{
			if (state == JobManagerStates.noJobSelected)
				currentJobIndex = nextJobByTime();
			if (currentJobIndex < 0)
			{
				state = JobManagerStates.noJobSelected;
				if (items.Count == 0)
					state = JobManagerStates.noJobs;
			}
			else
				state = JobManagerStates.jobSelected;
			return currentJobIndex;
		}

		/// <summary>
		/// Builds the XML result for one job, with Finished always "1" and Success as 1 or 0; the
		/// job adds its own fields through GetSpecificData.
		/// </summary>
		public string GetServiceCallbackXml(int jobIndex)
		{
			if (items[jobIndex] == null)
			{
				System.Diagnostics.Debug.WriteLine("DtmBo.JobManager.GetServiceCallbackXml unknown jobIndex:" + jobIndex);
				return "";
			}
			CommJob job = items[jobIndex];
			CommServiceResult serviceResult = new CommServiceResult();
			serviceResult.JobState = job.JobState.ToString();
			// FdtInvokeId is filled from job.FdtInvokeId.
			serviceResult.FdtInvokeId = job.FdtInvokeId;
			serviceResult.Finished = "1";
			serviceResult.JobType = job.ToString();
			serviceResult.OwnerId = job.OwnerId;
			if (job.Success)
				serviceResult.Success = 1;
			else
				serviceResult.Success = 0;
			job.GetSpecificData(ref serviceResult);
			return serviceResult.Serialize();
		}

		/// <summary>
		/// With no selection this returns a default ProgressInfo: 0 percent, Show false.
		/// </summary>
		public ProgressInfo Progress
		{
			get
			{
				if (currentJobIndex >= 0)
					return items[currentJobIndex].Progress;
				return new ProgressInfo();
			}
		}

		public void RegisterGui(string guiInvokeId)
		{
			for (int i = 0; i < items.Count; i++)
			{
				CommJob aJob = items[i];
				aJob.RegisterGui(guiInvokeId);
			}
		}

		public void UnRegisterGui(string guiInvokeId)
		{
			for (int i = 0; i < items.Count; i++)
			{
				CommJob aJob = items[i];
				aJob.UnRegisterGui(guiInvokeId);
			}
		}


		/// interne Funktionen

		private int nextJobByTime()
		{
			// ca starts at now and drops to each chosen start time, so the loop ends on the
			// earliest due waiting job; on equal times the later one wins. Example: start times
			// now-5, now-9, now-9 give index 2.
			long ca = System.DateTime.Now.Ticks;
			int retVal = -1;

			for (int i = 0; i < items.Count; i++)
			{
				CommJob aJob = items[i];
				if ((aJob.NextStartTime <= ca) && (aJob.JobState == CommJob.JobStates.waiting))
				{
					ca = aJob.NextStartTime;
					retVal = i;
				}
			}
			return retVal;
		}
	}
}
