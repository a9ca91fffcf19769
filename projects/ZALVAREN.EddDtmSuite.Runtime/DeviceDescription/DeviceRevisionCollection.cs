using System;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// Summary description for DeviceRevisionCollection.
    /// </summary>
    public class DeviceRevisionCollection : CollectionBase
    {
        #region items
		public DeviceRevision this[int index]
		{
			get { return ( (DeviceRevision) List[index] ); }
			set { List[index] = value; }
        }

        public void Add(DeviceRevision value)
        {
            List.Add(value);
        }

        public int IndexOf(DeviceRevision value) 
        {
            return( List.IndexOf(value) );
        }

        public void Insert(int index, DeviceRevision value) 
        {
            List.Insert(index, value);
        }

        public void Remove(DeviceRevision value) 
        {
            List.Remove(value);
        }

        public bool Contains(DeviceRevision value)  
        {
            return( List.Contains(value) );
        }

        /// <summary>
        /// Returns the needed device revision defined for eddbuild by "UseForEddBuild" property.
        /// Returns null if no revision matches.
        /// </summary>
        /// <param name="deviceRevision">The requested device revision.</param>
        /// <returns>The matching revision item.</returns>
        public DeviceRevision GetItemForEddBuildByDeviceRevision(int deviceRevision)
        {
            // Scans in list order and returns the first revision with the requested number that is
            // flagged UseForEddBuild; unflagged entries with the same number are skipped.
            for (int i=0; i<List.Count;i++)
            {
                if (((DeviceRevision)List[i]).Revision == deviceRevision)
                {
                    if (((DeviceRevision)List[i]).UseForEddBuild)
                        return (DeviceRevision)List[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a new collection containing all matching devicerevisions.
        /// </summary>
        /// <param name="deviceRevision">The requested device revision.</param>
        /// <returns></returns>
        public DeviceRevisionCollection GetItemsByDeviceRevision(int deviceRevision)
        {
            // Always returns a collection, empty when nothing matches, so callers can check Count
            // instead of null; the items are the same objects, not copies.
            DeviceRevisionCollection items = new DeviceRevisionCollection();
            for (int i=0; i<List.Count;i++)
            {
                if (((DeviceRevision)List[i]).Revision == deviceRevision)
                {
                    items.Add((DeviceRevision)List[i]);
                }
            }
            return items;
        }

		/// <summary>
		/// Returns the highest device revision available in the collection of device revisions.
		/// If the collection is filled with revisions of different device types the highest device revision of all will be returned.
		/// </summary>
		/// <returns></returns>
		public int GetHighestDeviceRevision()
		{
			// Starts at zero, so an empty collection or one holding only non-positive revisions
			// returns 0.
			int maxRev = 0;

			for(int i=0;i<List.Count;i++)
			{
				if(((DeviceRevision)List[i]).Revision > maxRev)
				{
					maxRev = ((DeviceRevision)List[i]).Revision;
				}
			}

			return maxRev;

		}

        /// <summary>
        /// Gets the highest comm protocol revision supported by this firmware version in the collection of DeviceRevision.
        /// </summary>
        /// <param name="firmwareVersion">The firmware version to look for.</param>
        /// <returns>The comm. protocol revision.</returns>
        public int GetVvoRevisionByFirmwareVersion(int firmwareVersion)
        {
            // Floor of 1: with no entries, or none whose FromFirmwareVersion is at or below the
            // firmware, the result is 1. Example: entries (from 10, rev 2) and (from 20, rev 3)
            // with firmware 15 give 2.
            int revision = 1; // minimum revision.
            for (int i = 0; i < List.Count; i++)
            {
                // Entries are not assumed sorted; every entry is checked and the largest
                // qualifying revision wins.
                if (firmwareVersion >= ((DeviceRevision)List[i]).FromFirmwareVersion)
                {
                    int currentProtRev = ((DeviceRevision)List[i]).VvoCommunicationRevision;
                    if (currentProtRev > revision)
                        revision = currentProtRev;
                }
            }
            return revision;
        }
        #endregion items

    }
}
