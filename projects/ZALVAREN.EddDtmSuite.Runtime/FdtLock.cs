using System;
using System.Windows.Forms;
using Jigfdt.Fdt100;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Manages data locking of the FDT-Framework.
	/// </summary>
	public class FdtLock
	{
		private IFdtContainer  containerInterface;
		private string         systemTag;
		private bool           dataLocked;
		private int            lockedBy;
		private bool           unlockRequest;
		private string         lockedByUserName;
		private bool           sendChangesRequest;

		/// <summary>
		/// Event used for OnLockChanged.
		/// </summary>	
		public delegate void OnChangedEvent();
		public event OnChangedEvent OnChanged;


		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="containerInterface"></param>
		/// <param name="systemTag"></param>
		public FdtLock(IFdtContainer  containerInterface, string systemTag)
		{
			this.systemTag     = systemTag;
			this.containerInterface = containerInterface;
			dataLocked         = false;
			lockedBy           = 0;
			lockedByUserName   = "";
			sendChangesRequest = false;
		}

		/// <summary>
		/// gets whether the data is locked.
		/// </summary>
		public bool DataLocked
		{
			get { return dataLocked; }
		}


		/// <summary>
		/// Gets or sets the lock.
		/// Use in combination with LockSrc::lockedByXXX
		/// </summary>
		public int LockedBy
		{
			get { return lockedBy; }
			set { lockedBy = value; }
		}


		/// <summary>
		/// gets or sets whether another DTM requests the lock.
		/// </summary>
		public bool UnlockRequest
		{
			get { return unlockRequest; }
			set { unlockRequest = value; }
		}


		/// <summary>
		/// gets the name of the user holding the lock. 
		/// </summary>
		public string LockedByUserName
		{
			get { return lockedByUserName; }
		}


		/// <summary>
		/// gets or sets wether changes schould be send to the devices.
		/// </summary>
		public bool SendChangesRequest
		{
			get { return sendChangesRequest; }
			set { sendChangesRequest = value; }
		}


		/// <summary>
		/// OnLockDataSet is a callback-function in response to the use of the FDT LockDataSet function.
		/// </summary>
		public void OnLockDataSet(string systemTagLockingDtm, string userName)
		{
			lockedByUserName = userName;
			unlockRequest    = false;		// Reset unlockRequest
			// Subscribers are notified after both fields are updated. The locking DTM's tag is not
			// stored.
			if (OnChanged!=null) OnChanged();
		}


		/// <summary>
		/// Request the lock of the FDT fdtContainer.
		/// </summary>
		/// <returns></returns>
		public bool GetLock()
		{
      // Uses lockedByNone (0), so the lock is requested without adding a source bit.
      return GetLock(LockSrc.lockedByNone);
		}


    /// <summary>
    /// Enum used as parameter to GetLock
    /// </summary>
    public enum LockSrc
    {
      /// <summary>
      /// These are bit flags that are OR-ed into LockedBy, so several sources can hold the lock
      /// together, for example Upload and GUI give 0x0005.
      /// </summary>
      lockedByNone     = 0,
      lockedByUpload   = 0x0001,
      lockedByDownload = 0x0002,
      ApplicationInterface = 0x0004,
      Fdt              = 0x0008,
    };


    /// <summary>
    /// Request the lock of the FDT fdtContainer.
    /// </summary>
    /// <returns></returns>
    public bool GetLock(LockSrc sel)
    {
      if (dataLocked == false)
      {
        dataLocked = containerInterface.LockDataSet(systemTag);
        // The source bit is recorded even when the host refuses the lock, so LockedBy can be
        // non-zero while DataLocked is false.
        LockedBy |= (int)sel;
        if (dataLocked == true)
        {
          unlockRequest = false; // Reset triggered request
          if (OnChanged!=null) OnChanged();
        }
      }
      else LockedBy |= (int)sel;

      return dataLocked;
    }


		/// <summary>
		/// Releases the lock of the FDT fdtContainer.
		/// </summary>
		/// <returns></returns>
		public bool UnlockData()
		{
			bool ok = true;

			if (dataLocked == true)
			{
				// Releasing clears every source bit at once; when the host refuses, both the lock
				// state and the bits stay unchanged.
				ok = containerInterface.UnlockDataSet(systemTag);
				if (ok == true)
				{
					dataLocked = false;
					lockedBy = 0;

					if (OnChanged!=null) OnChanged();
				}
			}
			// Returns true when nothing was locked.
			return ok;
		}


		/// <summary>
		/// This is used, when another DTM force to free the data lock.
		/// Normally we can not free the lock. We only give a signal to
		/// the DTMtable to show that some one needs the data lock.
		/// </summary>
		public bool OnUnLockData()
		{
			// The lock is never released here. The request flag is raised, and that flag is
			// returned.
			unlockRequest    = true;
			lockedByUserName = "";
			if (OnChanged != null) OnChanged();

			return unlockRequest;
		}
	}
}
