/*
 * Tracks named change counters, each with a device-side and an instance-side value, where -1 means
 * not set. IsEqual compares those two values. Equality between counters uses the name alone, so
 * ArrayList searches match counters by name. ChangeCounterArrayList finds a counter by name with a
 * linear scan.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class ChangeCounter
    {
        public string Name;
        public long CounterDevice;
        public long CounterInstance;
        public long ExpectedAfterDownload;
        public bool HasTransaction;
        public bool PredictionForDownloadApplicable;

        public ChangeCounter (string name)
        {
            Name = name;
            CounterDevice = -1;
            CounterInstance = -1;
            ExpectedAfterDownload = -1;
            HasTransaction = true;
            PredictionForDownloadApplicable = true;
        }
        /// <summary>
        /// An empty instanceCounterValue gives -1; otherwise Int64.Parse is used, for example "42"
        /// gives 42 and text that is not a number throws FormatException.
        /// </summary>
        public ChangeCounter (string name, string instanceCounterValue)
        {
            Name = name;
            CounterDevice = -1;
            ExpectedAfterDownload = -1;
            HasTransaction = true;
            PredictionForDownloadApplicable = true;
            if (instanceCounterValue == "")
            {
                CounterInstance = -1;
            }
            else
            {
                CounterInstance = Int64.Parse(instanceCounterValue);
            }
        }
        /// <summary>
        /// Two unset counters (-1 and -1) also compare as equal.
        /// </summary>
        public bool IsEqual()
        {
            return CounterDevice == CounterInstance;
        }
        /// <summary>
        /// Only Name is compared, so ArrayList.Contains and IndexOf treat counters with the same
        /// name as the same counter, whatever their values are.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is ChangeCounter) return ((obj as ChangeCounter).Name == this.Name);
            return false;
        }
        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }
    }
  
    public class ChangeCounterArrayList : ArrayList
    {
        /// <summary>
        /// Returns the first counter with a matching name, or null if there is none.
        /// </summary>
        public ChangeCounter GetItem (string name)
        {
            for (int i=0; i<Count; i++)
            {
                if ((this [i] as ChangeCounter).Name == name) return this [i] as ChangeCounter;
            }
            return null;
        }
    }
}
