/*
 * Moves a linearization table between a device and instance data through a state machine that
 * DoJob advances by one step per call. Upload clears the local tables, then reads X, Y, an
 * optional process temperature, a calibration date and, on compatible versions, an active flag for
 * each point, and marks them loaded. Download reads the device's point count and current points,
 * sorts the local rows by X and writes them, writes the point count, compares local rows with the
 * device values read earlier, and then writes calibration timestamps. Each wait state polls the
 * pending packet, and a non-zero status ends the job through setError.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	/// <summary>
    /// Comm function for upload/download of linearization table HART, ET200 D (Ver04/Rev01)
	/// </summary>
	public class SpecialCommFunctionLintableProTrac : SpecialCommFunctions
	{
        /// <summary>
        /// Linearization point upload/download states.
        /// </summary>
		private enum States : int
		{
			/// <summary>
			/// Read from device 
			/// </summary>
			uploadStep1 = 0,
			/// <summary>
			/// Read from device; wait to receive answer from device
			/// </summary>
			uploadStep1Wait,
            /// <summary>
            /// Not used
            /// </summary>
			uploadStep2,      
            /// <summary>
            /// Not used
            /// </summary>
			uploadStep2Wait,
            /// <summary>
            /// Not used
            /// </summary>
			uploadStep3,
            /// <summary>
            /// Not used
            /// </summary>
			uploadStep3Wait,
            /// <summary>
            /// Read device no. of linearization points
            /// </summary>
			uploadUsedPointsDn,
            /// <summary>
            /// Read device no. of linearization points; wait to receive answer from device
            /// </summary>
			uploadUsedPointsDnWait,
            /// <summary>
            /// Read linearization points from device
            /// </summary>
			uploadLinPointsDn,
            /// <summary>
            /// Read linearization points from device; wait to receive answer from device
            /// </summary>
			uploadLinPointsDnWait,
            /// <summary>
            /// Download linearization points to device
            /// </summary>
			download,        
            /// <summary>
            /// Download linearization points to device; wait to receive answer from device
            /// </summary>
			downloadWait,
            /// <summary>
            /// Check linearization points
            /// </summary>
            checkLinPoints,
            /// <summary>
            /// Download linearization calibration time
            /// </summary>
            downloadCalibrationTime,
            /// <summary>
            /// Download linearization calibration time; wait to receive answer from device
            /// </summary>
            downloadCalibrationTimeWait,
            /// <summary>
            /// Download device no. of linearization points
            /// </summary>
            downloadUsedPoints,
            /// <summary>
            /// Download device no. of linearization points; wait to receive answer from device
            /// </summary>
            downloadUsedPointsWait,
			/// <summary>
			/// Job finished
			/// </summary>
			done,                                  
		};                                            

        #region Private Members

		/// <summary>
		/// Used for the version check that decides whether the per-point active flag is read or
		/// written.
		/// </summary>
		private ProTracFunctions ptFunc = new ProTracFunctions();
		private InstanceVariables devData;
		private int tableNo;
		private int tableLength;
		private double endValue;
		private string app;
        private int appUnit;
        /// <summary>
        /// Point count read from instance data ("&lt;app&gt;CalibrationPoints") in the constructor;
        /// it bounds every loop over local rows and is the count written to the device in
        /// downloadUsedPoints.
        /// </summary>
        private int usedPoints;
        /// <summary>
        /// Point count reported by the device in uploadUsedPointsDnWait; it sizes the devTable
        /// arrays and bounds the inner search in checkLinPoints.
        /// </summary>
        private int devUsedPoints;
        /// <summary>
        /// First field of every table index string: 0 for "Level", 1 for any other application.
        /// </summary>
        private int appIdx;
        /// <summary>
        /// True only for non-Level applications with temperature compensation enabled; adds a third
        /// value per point (column 2, parameter slot 3) to reads and writes.
        /// </summary>
        private bool densityTempLoad;
		/// <summary>
		/// Overwritten by the constructor according to the requested operation.
		/// </summary>
		private States state = States.uploadStep1;
        /// <summary>
        /// Match result per local point from checkLinPoints; allocated in uploadUsedPointsDnWait,
        /// so it exists only on the download path.
        /// </summary>
        private bool[] checkPoints;
        /// <summary>
        /// Device values captured before the download as GetDataFloat(...).ToString() text, later
        /// compared against the local ValueStr text.
        /// </summary>
        private string[] devTableX;
        private string[] devTableY;
        private string[] devTableProcessTemp;
        
		/// <summary>
		/// Resolved in the constructor from the application name plus a fixed suffix.
		/// </summary>
		private InstanceVariableArray tableX;
		private InstanceVariableArray tableY;
        private InstanceVariableArray tableProcessTemp;
        private InstanceVariableArray tableCalDate;
        private InstanceVariableArray tableActive;
		/// <summary>
		/// Scratch references reused by checkLinPoints for the local point being compared.
		/// </summary>
		private InstanceVariable varX;
		private InstanceVariable varY;
        private InstanceVariable varTemp;

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commServer">COMM server</param>
        /// <param name="context">DTM context</param>
        /// <param name="operation">Comm operation (upload, download)</param>
        /// <param name="application">Application (Level, Density)</param>
        /// <param name="devData">Instance data</param>
        public SpecialCommFunctionLintableProTrac(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, string application, InstanceVariables devData)
            : base(commServer, context, operation)
		{
            this.devData = devData;
            this.tableNo = tableNo;
            this.app = application;
            // Each table name is the application prefix plus a suffix, so "Level" gives
            // "LevelCalibrationPointX"; the as-cast yields null if that variable is not an array.
            this.tableX = devData.Variables[app + "CalibrationPointX"] as InstanceVariableArray;
            this.tableY = devData.Variables[app + "CalibrationPointY"] as InstanceVariableArray;
            this.tableProcessTemp = devData.Variables[app + "CalibrationProcessTemp"] as InstanceVariableArray;
            this.tableCalDate = devData.Variables[app + "CalibrationDate"] as InstanceVariableArray;
            this.tableActive = devData.Variables[app + "CalibrationPointActive"] as InstanceVariableArray;
            // Unit code placed last in the Y index string for every Y read or write.
            this.appUnit = devData.GetVariable(app + "AdjustUnit").ValueInt;
            usedPoints = devData.GetVariable(app + "CalibrationPoints").ValueInt;
			tableLength = this.tableX.Variables.Count;

            // Upload starts by clearing and reading the tables; every other operation starts the
            // download sequence by first reading the device's point count.
            if (operation == CommFunctionOperations.upload)                         //if upload, update
                state = States.uploadStep1;
            else                                                                    //else first num of used points
                state = States.uploadUsedPointsDn;

            // Any application other than "Level" gets index 1, and only that branch can turn on
            // the temperature column.
            densityTempLoad = false;
            if (app == "Level") appIdx = 0;
            else
            {
                appIdx = 1;
                if (devData.GetVariable("OptTempcomp").ValueInt != 0)               //density temperature compensation available only if sensor in Density mode
                    densityTempLoad = true;
            }
        }

		/// <summary>
		/// Plain stored value; DoJob does not read it.
		/// </summary>
		public double EndValue
		{ 
			get 
			{ 
				return endValue; 
			}
			set 
			{
				endValue = value; 
			}
		}

		/// <summary>
		/// Tables, appIdx and densityTempLoad are fixed in the constructor, so setting App later
		/// changes only the "Level" checks inside DoJob and the change counter name in
		/// UpDnloadRequired.
		/// </summary>
		public string App
		{
			get 
			{ 
				return app; 
			}
			set 
			{ 
				app = value; 
			}
		}

        #endregion

        #region Methods

        /// <summary>
        /// Job states.
        /// </summary>
		public override void DoJob()
		{
			// Send states build a packet and move to their wait state; wait states keep the state
			// until PollAsync reports completion. Upload runs uploadStep1, uploadStep1Wait, done.
			// Download runs uploadUsedPointsDn, uploadLinPointsDn, download, downloadUsedPoints
			// (each with its wait), then checkLinPoints, downloadCalibrationTime and its wait,
			// then done.
			switch (state)
			{                                                                       //before upload from device delete table 
				case States.uploadStep1:
					// Resets the first 32 entries of every table to "0" with default status, so
					// entries past usedPoints don't keep values from an earlier load.
					for (int i=0; i<32;i++)
					{
						InstanceVariable var = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
						var.ValueStr = "0";var.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                        var = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
						var.ValueStr = "0";var.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                        if (densityTempLoad) 
                        {
                            InstanceVariable varProcessTemp = tableProcessTemp.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableProcessTemp.ID, i));
                            varProcessTemp.ValueStr = "0"; varProcessTemp.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                        }
                        var = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                        var.ValueStr = "0"; var.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                        var = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i));
                        var.ValueStr = "0"; var.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
					}
					// Each point uses parameter ids i*10+1 to i*10+5, one per column, so point 3
					// maps to 31 (X), 32 (Y), 33 (temperature), 34 (date) and 35 (active); the
					// reply is read back by the same ids. The index string is appIdx, point
					// number, column and unit, with unit 240 for X and appUnit for Y.
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					for (int i=0;i<usedPoints;i++)
					{
						comm.AddParameter( i*10+ 1, 187, true, CommJob.IndexBytes(appIdx.ToString() + "," + i.ToString() + ",0,240"));  //1 -> X
						comm.AddParameter( i*10+ 2, 187, true, CommJob.IndexBytes(appIdx.ToString()+ "," + i.ToString() + ",1," + appUnit.ToString()));	//2 -> Y									
                        if (densityTempLoad)
                            comm.AddParameter(i * 10 + 3, 187, true, CommJob.IndexBytes(appIdx.ToString() + "," + i.ToString() + ",2," + devData.GetVariable("TempCompUnit").ValueInt));	//3 -> ProcessTemp									
                        comm.AddParameter(i * 10 + 4, 188, true, CommJob.IndexBytes(appIdx.ToString() + "," + i.ToString()));											//4 -> CalDate
                        // Active flag address is the point number plus an application offset:
                        // point 2 gives 111 for Level and 143 otherwise.
                        int active = i;
                        if (app == "Level") active = active + 109;              //address = point no. + 109 Level or + 141 Density
                        else active = active + 141;
                        if (ptFunc.IsCompatibleVersion("C", devData))
                            comm.AddParameter(i * 10 + 5, 181, true, CommJob.IndexBytes(active.ToString()));            //5 -> Active
					}
					state = States.uploadStep1Wait;
					break;
					                                                                //on upload wait to receive data
				case States.uploadStep1Wait:
					// A false result means the packet is still pending; the state stays the same,
					// so the next call polls again.
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0) 
						{
							// Only the first usedPoints rows are filled; the rest keep the "0"
							// values set in uploadStep1.
							for (int i=0;i<usedPoints;i++)                                  //fill tables with old data
							{
								InstanceVariable var = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
                                var.ValueStr = comm.GetDataFloat(i * 10 + 1).ToString(); var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                var = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
                                var.ValueStr = comm.GetDataFloat(i * 10 + 2).ToString(); var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                if (densityTempLoad)
                                {
                                    var = tableProcessTemp.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableProcessTemp.ID, i));
                                    var.ValueStr = comm.GetDataFloat(i * 10 + 3).ToString(); var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                }
                                var = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                                // The date comes as six bytes: years after 2000, month, day, hour,
                                // minute, second. An out-of-range byte such as month 0, or a
                                // shorter array, throws, and the catch falls back to the current
                                // time; the result is stored as an OLE Automation date.
                                byte[] arrayByte = comm.GetDataArray(i * 10 + 4);
                                DateTime calDate;
                                try
                                {
                                    calDate = new DateTime(2000 + arrayByte[0], arrayByte[1], arrayByte[2], arrayByte[3], arrayByte[4], arrayByte[5]);
                                }
                                catch
                                {
                                    calDate = DateTime.Now;
                                }
                                var.ValueDbl = calDate.ToOADate(); var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                if (ptFunc.IsCompatibleVersion("C", devData))
                                {
                                    var = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i));
                                    var.ValueStr = comm.GetDataInt(i * 10 + 5).ToString(); var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                }
                            }
							// Table-level status is set after all rows, and the active table only
							// when the version check passes, matching what was requested.
							tableX.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
							tableY.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            if (densityTempLoad) tableProcessTemp.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableCalDate.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
							if (ptFunc.IsCompatibleVersion("C", devData))
                                tableActive.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
							state = States.done;
						}
						else
							setError();
					}
					break;
					                                                                //before download read from device the No. of used linearization points
				case States.uploadUsedPointsDn: 
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    // Index "14,0" holds the Level point count and "13,0" the count for the other
                    // application; downloadUsedPoints writes to the same index.
                    if (app == "Level") comm.AddParameter(1, 181, true, CommJob.IndexBytes("14,0"));
                    else comm.AddParameter(1, 181, true, CommJob.IndexBytes("13,0"));
					state = States.uploadUsedPointsDnWait;
					break;

					                                                                //on upload wait to receive data
				case States.uploadUsedPointsDnWait:
 					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0) 
						{
                            // Device arrays are sized by the device's count, while checkPoints is
                            // sized by the local count, because checkLinPoints loops over local
                            // rows and searches device rows.
                            devUsedPoints = comm.GetDataInt(1);
                            devTableX = new string[devUsedPoints];
                            devTableY = new string[devUsedPoints];
                            devTableProcessTemp = new string[devUsedPoints];
                            checkPoints = new bool[usedPoints];
                            state = States.uploadLinPointsDn;
						}
						else
							setError();
					}
					break;
					                                                                //read from device used linearization points
				case States.uploadLinPointsDn:
					comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
					// Reads the device's current X, Y and optional temperature values; date and
					// active columns are not read here.
					for (int i=0;i<devUsedPoints;i++)
					{
                        comm.AddParameter(i * 10 + 1, 187, true, CommJob.IndexBytes(appIdx.ToString() + "," + i.ToString() + ",0,240"));  //1 -> X
                        comm.AddParameter(i * 10 + 2, 187, true, CommJob.IndexBytes(appIdx.ToString() + "," + i.ToString() + ",1," + appUnit.ToString()));   //2 -> Y									
                        if (densityTempLoad)
                            comm.AddParameter(i * 10 + 3, 187, true, CommJob.IndexBytes(appIdx.ToString() + "," + i.ToString() + ",2," + devData.GetVariable("TempCompUnit").ValueInt));
					}
                    state = States.uploadLinPointsDnWait;
					break;
					                                                                //on upload wait to receive data
				case States.uploadLinPointsDnWait:
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0) 
						{
							for (int i=0;i<devUsedPoints;i++)                                  
							{
                                devTableX[i] = comm.GetDataFloat(i * 10 + 1).ToString();
                                devTableY[i] = comm.GetDataFloat(i * 10 + 2).ToString();
                                if (densityTempLoad)
                                    devTableProcessTemp[i] = comm.GetDataFloat(i * 10 + 3).ToString();
                            }
                            state = States.download; //download points
						}
						else
							setError();
					}
					break;
					case States.download:
                        // All columns are copied into arrays indexed by the original row before
                        // any write, because the loop below overwrites table rows in place and
                        // would otherwise read values that were already moved.
                        comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                        int[] tableXdeviceinterchange = new int[usedPoints];
                        int[] tableXSorted = new int[usedPoints];
                        double[] tableYdeviceinterchange = new double[usedPoints];
                        double[] tableDensityTempDeviceinterchange = new double[usedPoints];
                        double[] dateDeviceinterchange = new double[usedPoints];
                        int[] activeDeviceinterchange = new int[usedPoints];
                        for (int i = 0; i < usedPoints; i++)
                        {
                            tableXdeviceinterchange[i] = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i)).ValueInt;
                            tableXSorted[i] = tableXdeviceinterchange[i];
                            tableYdeviceinterchange[i] = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i)).ValueDbl;
                            if (densityTempLoad)
                                tableDensityTempDeviceinterchange[i] = tableProcessTemp.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableProcessTemp.ID, i)).ValueDbl;
                            if (ptFunc.IsCompatibleVersion("C", devData))
                                activeDeviceinterchange[i] = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i)).ValueInt;
                            dateDeviceinterchange[i] = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i)).ValueDbl;
                        }
                        // Only X is sorted; the matching loop below then carries each row's other
                        // columns along with its X.
                        Array.Sort(tableXSorted);
						// For each sorted position i, the row j whose X equals tableXSorted[i] is
						// written into row i of each table and into the packet. With X = [30, 10,
						// 20] and Y = [3, 1, 2], the sorted X is [10, 20, 30], so row 0 takes j=1,
						// row 1 takes j=2 and row 2 takes j=0, which gives Y = [1, 2, 3].
						for (int i=0;i<usedPoints;i++)
                        {
                            for (int j = 0; j < usedPoints; j++)
                            {
                                if (tableXSorted[i] == tableXdeviceinterchange[j])
                                {
                                    InstanceVariable var = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
                                    comm.AddParameter(i * 10 + 1, 187, true, CommJob.IndexBytes(appIdx.ToString() + "," + i.ToString() + ",0,240"));  //1 -> X
                                    var.ValueInt = tableXdeviceinterchange[j];
                                    // The packet value is the variable's ValueStr after
                                    // assignment, so the device receives the same text the
                                    // instance data now holds.
                                    comm.SetData(i * 10 + 1, var.ValueStr);
                                    var = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
                                    comm.AddParameter(i * 10 + 2, 187, true, CommJob.IndexBytes(appIdx.ToString()+ "," + i.ToString() + ",1," + appUnit.ToString()));	//2 -> Y									
                                    var.ValueDbl = tableYdeviceinterchange[j];
                                    comm.SetData(i * 10 + 2, var.ValueStr);
                                    if (densityTempLoad)
                                    {
                                        var = tableProcessTemp.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableProcessTemp.ID, i));
                                        comm.AddParameter(i * 10 + 3, 187, true, CommJob.IndexBytes(appIdx.ToString() + "," + i.ToString() + ",2," + devData.GetVariable("TempCompUnit").ValueInt));	//3 -> ProcessTemp									
                                        var.ValueDbl = tableDensityTempDeviceinterchange[j];
                                        comm.SetData(i * 10 + 3, var.ValueStr);
                                    }
                                    // In this packet the active flag uses slot i*10+4; the
                                    // calibration date goes in a separate packet in
                                    // downloadCalibrationTime, which also uses slot 4.
                                    if (ptFunc.IsCompatibleVersion("C", devData))
                                    {
                                        int active = i;
                                        if (app == "Level") active = active + 109;                                                  //address = point no. + 109 Level or + 141 Density
                                        else active = active + 141;
                                        var = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i));
                                        comm.AddParameter(i * 10 + 4, 181, true, CommJob.IndexBytes(active.ToString()));		//Active
                                        var.ValueDbl = activeDeviceinterchange[j];
                                        comm.SetData(i * 10 + 4, var.ValueStr);
                                    }
                                    // The date is reordered only in the local table here;
                                    // downloadCalibrationTime sends it later from these reordered
                                    // rows.
                                    var = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                                    var = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                                    var.ValueDbl = dateDeviceinterchange[j];
                                }
                            }
                        }
					state = States.downloadWait;
					break;
				case States.downloadWait:
					// Progress is updated before polling so callers can follow the write while it
					// is pending.
					progress = comm.GetProgress();                                      //wait for data to be written into device
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0) 
						{
    						// Row statuses are set for X, Y, temperature and active only; the
    						// calibration date rows are marked loaded after their own packet
    						// succeeds.
    						for (int i=0;i<usedPoints;i++)     
							{
                                InstanceVariable var = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
								var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                var = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
								var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                if (densityTempLoad)
                                {
                                    var = tableProcessTemp.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableProcessTemp.ID, i));
                                    var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                }
                                if (ptFunc.IsCompatibleVersion("C", devData))
                                {
                                    var = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i));
                                    var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                                }
							}
							tableX.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
							tableY.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            if (densityTempLoad) tableProcessTemp.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            if (ptFunc.IsCompatibleVersion("C", devData))
                                tableActive.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
							state = States.downloadUsedPoints;
						}						
						else
							setError();
					}
					break;
                //download no. of used points
                case States.downloadUsedPoints:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    if (app == "Level") comm.AddParameter(1, 181, true, CommJob.IndexBytes("14,0"));
                    else comm.AddParameter(1, 181, true, CommJob.IndexBytes("13,0"));
                    // Sends the local point count so the device uses exactly the rows just
                    // written.
                    comm.SetData(1, usedPoints);
                    state = States.downloadUsedPointsWait;
                    break;
                //wait for no. of linearization points to be written into device
                case States.downloadUsedPointsWait:
 					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)                                             
							state = States.checkLinPoints;                                  //check read points
						else 
							setError();
					}
					break;
                //check written linearization points
                case States.checkLinPoints:
                    // For each local row, now sorted, searches the device rows read before the
                    // download for one with identical X and Y text, and identical temperature text
                    // when used. checkPoints[i] ends true on the first match and false otherwise;
                    // if the device reported 0 points, the inner loop never runs and the entry
                    // stays false.
                    for (int i = 0; i < usedPoints; i++)
                    {
                        varX = tableX.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableX.ID, i));
                        varY = tableY.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableY.ID, i));
                        if (densityTempLoad) varTemp = tableProcessTemp.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableProcessTemp.ID, i));
                        for (int j = 0; j < devUsedPoints; j++)
                        {
                            // Reset for each device row, so only a row where every compared column
                            // matches can leave it true and stop the search.
                            checkPoints[i] = true;
                            if (varX.ValueStr != devTableX[j] || varY.ValueStr != devTableY[j]) checkPoints[i] = false;
                            if (densityTempLoad && varTemp.ValueStr != devTableProcessTemp[j]) checkPoints[i] = false;
                            if (checkPoints[i]) break;
                        }
                    }
                    state = States.downloadCalibrationTime;                  //download calibration points time
                    break;
                case States.downloadCalibrationTime:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    for (int i = 0; i < usedPoints; i++)
                    {
                        InstanceVariable var = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                        DateTime dt;
                        // A stored value of 0 counts as unset and is replaced by the current time;
                        // the chosen time is written back so instance data matches what is sent.
                        if (var.ValueDbl != 0)
                            dt = DateTime.FromOADate(var.ValueDbl);
                        else
                            dt = DateTime.Now;
                        var.ValueDbl = dt.ToOADate();
                        // Same six-byte layout that uploadStep1Wait decodes: years after 2000,
                        // month, day, hour, minute, second.
                        byte[] arrayByte = { (byte)(dt.Year - 2000), (byte)dt.Month, (byte)dt.Day, (byte)dt.Hour, (byte)dt.Minute, (byte)dt.Second };
                        // Index string is appIdx and point number only, as in the upload date
                        // read.
                        comm.AddParameter(i * 10 + 4, 188, true, CommJob.IndexBytes(appIdx.ToString() + "," + i.ToString()));
                        comm.SetDataArray(i * 10 + 4, arrayByte);
                    }
                    state = States.downloadCalibrationTimeWait;
                    break;
                case States.downloadCalibrationTimeWait:
 					progress = comm.GetProgress();
					if (comm.PollAsync())
					{
						commStatus = comm.GetCommStatus();
						if (commStatus == 0)
						{
                            for (int i = 0; i < usedPoints; i++)
                            {
                                InstanceVariable var = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                                var.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            }
                            // The date table is marked loaded only after its own packet succeeds.
                            tableCalDate.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
							state = States.done;
						}
						else 
							setError();
					}
					break; 
				case States.done:                                       
					// Reached at the end of either path; reports success and tells the caller the
					// job has finished.
					success = true;
					commFunctionState = CommJob.JobStates.done;
					break;
			}
		}
        /// <summary>
        /// SetError sets success bool to false
        /// </summary>
        private void setError()
        {
            // Moves to done and also sets the job state itself, so the caller sees the job as
            // finished right after the failing poll.
            state = States.done;
            // Message is "E", the numeric comm status, a newline and the packet's error text;
            // status 5 gives "E5" on the first line.
            this.errorMessage = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
            success = false;
            commFunctionState = CommJob.JobStates.done;
        }
		/// <summary>
		/// Get linearization table object X data
		/// </summary>
		/// <returns>Linearization table X variable array</returns>
		public InstanceVariableArray GetTableX()
		{ 
			return tableX;
		}
        /// <summary>
        /// Get linearization table object Y data
        /// </summary>
        /// <returns>Linearization table Y variable array</returns>
        public InstanceVariableArray GetTableY()
		{
			return tableY;
		}

        /// <summary>
        /// Cancel a upload/download task.
        /// </summary>
        public override void Cancel()
        {
            // Releases the pending packet if one was ever created; the state is left unchanged.
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// Checks if the function table is missing a up-/download
        /// </summary>
        /// <param name="changeCounters">Variables changecounter</param>
        /// <returns>Returns true if table data has changed</returns>
        public bool UpDnloadRequired(ArrayList changeCounters)
        {
            bool stat = false;
            string varName;
            int findIdx;

            // The counter name combines a fixed prefix with the application name, for example
            // "ChangeCounterLinDataLevel".
            varName = "ChangeCounterLinData" + this.app;
            findIdx = changeCounters.IndexOf(new ChangeCounter(varName));
            // If the counter is found, a change is required when it is not equal; a missing
            // counter adds no requirement on its own.
            if (findIdx >= 0)
                stat = !(changeCounters[findIdx] as ChangeCounter).IsEqual();

            // A transfer is also required whenever the X or Y table is not fully loaded,
            // regardless of the counter.
            if (this.tableX.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded) stat = true;
            if (this.tableY.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded) stat = true;
            
            if (stat)
                return true;

            return false;
        }
        #endregion
	}
}
