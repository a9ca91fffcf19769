/*
 * Reads and writes a belt-scale calibration (linearization) table of up to `usedPoints` points
 * between the instance data and the device, as a state machine that advances one step per `DoJob`
 * call. An upload sends one packet that reads count rate, flow, weight, period, speed, calibration
 * date and active flag for each point, then stores them in the instance tables. A download first
 * reads the device's own point count and points, then writes the instance points sorted by count
 * rate. It then writes the point count, compares each instance point with the device points and
 * finally writes the calibration dates. Every packet parameter uses the ID `(i * 10) + k`, where
 * `i` is the point and `k` selects the column, and the same IDs are used to read the answer back.
 */
using System;
using System.Collections;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    /// <summary>
    /// One instance performs one operation, fixed at construction. The fields carry the table
    /// references, the point counts and the device copies from one `DoJob` step to the next.
    /// </summary>
    public class SpecialCommFunctionLintableProTracWeigh : SpecialCommFunctions
    {
        /// <summary>
        /// Used for the column visibility checks, the mass unit lookup and the
        /// application-dependent offset of the active-flag index, all evaluated against `arg`.
        /// </summary>
        ProTracFunctions ptFunc = new ProTracFunctions();

        InstanceVariables devData;

        int tableNo;
        int tableLength;

        double endValue;
        string app;

        int appUnit;
        int calUnit;

        int usedPoints; //Number of used Calibration Points
        int devUsedPoints; //Number of Used Points in Device Calibration Table
        /// <summary>
        /// After `checkLinPoints`, entry `i` is true when some device point matched instance point
        /// `i` in count rate, weight, period and speed; it has one entry per instance point.
        /// </summary>
        bool[] checkPoints;

        /// <summary>
        /// Upload uses the `uploadStep1` pair and then `done`. Download runs `uploadUsedPointsDn`,
        /// `uploadLinPointsDn`, `download`, `downloadUsedPoints`, `checkLinPoints`,
        /// `downloadCalibrationTime` and then `done`; each `...Wait` state stays put until its
        /// packet completes.
        /// </summary>
        enum States
        {
            uploadStep1,
            uploadStep1Wait,
            uploadStep2,
            uploadStep2Wait,
            uploadStep3,
            uploadStep3Wait,

            uploadUsedPointsDn,
            uploadUsedPointsDnWait,
            uploadLinPointsDn,
            uploadLinPointsDnWait,

            download,
            downloadWait,

            checkLinPoints,

            downloadCalibrationTime,
            downloadCalibrationTimeWait,

            downloadUsedPoints,
            downloadUsedPointsWait,

            done
        }

        /// <summary>
        /// Set by the constructor from the operation and changed only inside `DoJob` and
        /// `setError`.
        /// </summary>
        States state;

        /// <summary>
        /// Instance-side tables; a single point is looked up by the ID that
        /// `GetLinTableItemName(table.ID, i)` builds for point `i`.
        /// </summary>
        InstanceVariableArray tableCountRate;
        InstanceVariableArray tableFlow;
        InstanceVariableArray tableWeight;
        InstanceVariableArray tablePeriod;
        InstanceVariableArray tableSpeed;
        InstanceVariableArray tableCalDate;
        InstanceVariableArray tableActive;

        /// <summary>
        /// Scratch references to the current instance point, reassigned for each `i` in
        /// `checkLinPoints`.
        /// </summary>
        InstanceVariable varCountRate;
        InstanceVariable varWeight;
        InstanceVariable varPeriod;
        InstanceVariable varSpeed;
        InstanceVariable varActive;

        /// <summary>
        /// String copies of the device's points, filled during the download's read phase and
        /// compared against the instance strings in `checkLinPoints`; each has `devUsedPoints`
        /// entries.
        /// </summary>
        string[] devTableCountRate;
        string[] devTableFlow;
        string[] devTableWeight;
        string[] devTablePeriod;
        string[] devTableSpeed;
        string[] devTableActive;

        /// <summary>
        /// Wraps `devData` so the `ptFunc` visibility and unit checks read the same variables this
        /// class uses.
        /// </summary>
        DtmMethodArgument arg;

        /// <summary>
        /// Resolves all seven calibration tables and the units once, so later changes to those unit
        /// variables do not affect a running job; a missing table or unit variable fails here
        /// rather than mid-transfer.
        /// </summary>
        public SpecialCommFunctionLintableProTracWeigh(NetCommWrapper commServer, DtmContext context, CommFunctionOperations operation, 
            string application, InstanceVariables devData)
            : base(commServer, context, operation)
        {
            this.devData = devData;
            this.tableNo = tableNo;
            this.app = application;

            tableCountRate = (InstanceVariableArray)devData.Variables["WeighCalibrationPointCountRate"];
            tableFlow = (InstanceVariableArray)devData.Variables["WeighCalibrationPointFlow"];
            tableWeight = (InstanceVariableArray)devData.Variables["WeighCalibrationPointMass"];
            tablePeriod = (InstanceVariableArray)devData.Variables["WeighCalibrationPointPeriod"];
            tableSpeed = (InstanceVariableArray)devData.Variables["WeighCalibrationPointSpeed"];
            tableCalDate = (InstanceVariableArray)devData.Variables["WeighCalibrationPointDate"];
            tableActive = (InstanceVariableArray)devData.Variables["WeighCalibrationPointActive"];

            appUnit = devData.GetVariable("WeighAdjustUnit").ValueInt;

            arg = new DtmMethodArgument(devData);
            // For adjust unit 247 or 248 the weight column is read and written in the adjust unit;
            // any other value takes the separate calibration unit.
            if ((appUnit == 247) || (appUnit == 248))
                calUnit = devData.GetVariable("WeighAdjustUnit").ValueInt; 
            else
            calUnit = devData.GetVariable("WeighCalibrationUnit").ValueInt;

            // This instance-side count, not the device's count, bounds every upload loop and the
            // download of points, and it is written to the device as the new point count.
            usedPoints = devData.GetVariable("WeighCalibrationPoints").ValueInt;

            tableLength = tableCountRate.Variables.Count;

            // Download starts with reads, because the device table is needed for the later
            // comparison in `checkLinPoints`.
            if (operation == CommFunctionOperations.upload)
                state = States.uploadStep1;
            else
                //On Download read the device calibration table first
                state = States.uploadUsedPointsDn;
        }

        public double EndValue
        {
            get { return endValue; }
            set { endValue = value; }
        }

        public string App
        {
            get { return app; }
            set { app = value; }
        }

        /// <summary>
        /// Performs at most one state step per call and returns, so the caller must keep calling it
        /// until `commFunctionState` becomes done; wait states return without change while the
        /// packet is still running.
        /// </summary>
        public override void DoJob()
        {
            switch (state)
            {
                case States.uploadStep1:
                    // Resets the first 16 entries of all seven tables to "0" with default status,
                    // so entries past `usedPoints` keep that value after the read below fills only
                    // the used ones.
                    for (int i = 0; i < 16; ++i)
                    {
                        InstanceVariable v;

                        // Initialize Table with device defaults
                        v = tableCountRate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCountRate.ID, i));
                        v.ValueStr = "0"; 
                        v.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;

                        v = tableFlow.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableFlow.ID, i));
                        v.ValueStr = "0";
                        v.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;

                        v = tableWeight.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableWeight.ID, i));
                        v.ValueStr = "0";
                        v.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;

                        v = tablePeriod.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tablePeriod.ID, i));
                        v.ValueStr = "0";
                        v.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;

                        v = tableSpeed.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableSpeed.ID, i));
                        v.ValueStr = "0";
                        v.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;

                        v = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                        v.ValueStr = "0";
                        v.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;

                        v = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i));
                        v.ValueStr = "0";
                        v.Status = InstanceVariables.InstanceDataStatusTypes.defaultData;
                    }

                    // Builds one read packet holding up to seven parameters per point; IDs `(i *
                    // 10) + 1` to `+ 7` select count rate, flow, weight, period, speed, date and
                    // active, so point 2 uses IDs 21 to 27.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                    for (int i = 0; i < this.usedPoints; ++i)
                    {
                        // Each column has a fixed base index plus the point number; for point 2
                        // the count rate index string is "84,1,240" and the flow string is
                        // "94,16," followed by `appUnit`.
                        int hi = 82 + i;
                        comm.AddParameter(
                            (i * 10) + 1,
                            177,
                            true,
                            CommJob.IndexBytes(hi.ToString() + ",1,240")
                            );

                        int h = 92 + i;
                        comm.AddParameter(
                            (i * 10) + 2, 
                            176, // float 
                            true,
                            CommJob.IndexBytes(h.ToString() + ",16," + appUnit.ToString())
                            );

                        h = 114 + i;
                        // The weight column is requested in `calUnit` only when it is visible.
                        if (ptFunc.WeightColVisible(arg))
                            comm.AddParameter(
                                (i * 10) + 3,
                                177,
                                true,
                                CommJob.IndexBytes(h.ToString() + ",1," + calUnit.ToString()));
                        // This branch uses the same slot `(i * 10) + 3` as the visible-weight
                        // branch, so the value read back at `+3` lands in the weight table
                        // whichever branch added it.
                        if ((ptFunc.MassColVisible(arg)) || (!ptFunc.WeighAdjustUnitMassFlow(arg)))
                        {
                            //Adjust Cal Unit to obtain corresponding Mass Unit of Mass Flow Unit
                            int HelpMassFlow = ptFunc.MassLayerUnit(arg.Variables.GetVariable("WeighCalibrationUnit").ValueInt);
                            comm.AddParameter(
                                    (i * 10) + 3, 
                                    177, 
                                    true,
                                    CommJob.IndexBytes(h.ToString() + ",1," + HelpMassFlow.ToString()));
                        }
                        h = 98 + i;
                        comm.AddParameter(
                            (i * 10) + 4, 
                            177, 
                            true, 
                            CommJob.IndexBytes(h.ToString() + ",1,51")
                            ); // Register

                        h = 146 + i;

                        comm.AddParameter(
                            (i * 10) + 5,
                            177,
                            true,
                            CommJob.IndexBytes(h.ToString() + ",1," + devData.GetVariable("ProcessSpeedUnit").ValueInt)
                            );

                        // The date is read as a raw byte array rather than a number, decoded into
                        // a `DateTime` during readback.
                        h = 109 + i;
                        comm.AddParameter(
                            (i * 10) + 6,
                            203,
                            true, //Read
                            CommJob.IndexBytes(h.ToString() + ",0")  // Dynamic size
                            );

                        // The active-flag index is the point number shifted by an offset that
                        // depends on the selected application type; with an offset of 5, point 2
                        // uses index 7.
                        int activeIdx = i;
                        activeIdx += ptFunc.GetLinActivIdx((ProTracFunctions.Applications)devData.GetVariable("ApplicationTypeSel").ValueInt);

                        comm.AddParameter(
                            (i * 10) + 7,
                            181,
                            true,
                            CommJob.IndexBytes(activeIdx.ToString())
                            );
                    }
                    state = States.uploadStep1Wait;
                    break;
                case States.uploadStep1Wait:
                    // `PollAsync` returning false leaves the state unchanged, so the next `DoJob`
                    // call polls again.
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            // Copies each column's value from its slot ID into the matching table
                            // entry as a string and marks the entry fully loaded.
                            for (int i = 0; i < usedPoints; ++i)
                            {
                                InstanceVariable v;

                                v = tableCountRate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCountRate.ID, i));
                                v.ValueStr = comm.GetDataFloat((i * 10) + 1).ToString();
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tableFlow.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableFlow.ID, i));
                                v.ValueStr = comm.GetDataFloat((i * 10) + 2).ToString();
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tableWeight.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableWeight.ID, i));
                                v.ValueStr = comm.GetDataFloat((i * 10) + 3).ToString();
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tablePeriod.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tablePeriod.ID, i));
                                v.ValueStr = comm.GetDataFloat((i * 10) + 4).ToString();
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tableSpeed.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableSpeed.ID, i));
                                v.ValueStr = comm.GetDataFloat((i * 10) + 5).ToString();
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                                // Bytes 0 to 5 are year since 2000, month, day, hour, minute and
                                // second; a first byte of b gives year 2000 + b.
                                byte[] dateArray = comm.GetDataArray((i * 10) + 6);
                                DateTime dt;
                                try
                                {
                                    dt = new DateTime(
                                        2000 + dateArray[0],
                                        dateArray[1],
                                        dateArray[2],
                                        dateArray[3],
                                        dateArray[4],
                                        dateArray[5]);
                                }
                                catch
                                {
                                    // Any exception, from an invalid field such as month 0 or from
                                    // an array shorter than six bytes, makes the current time
                                    // stand in as the date.
                                    dt = DateTime.Now;
                                }
                                // Dates are held as OLE Automation doubles;
                                // `downloadCalibrationTime` converts them back with `FromOADate`.
                                v.ValueDbl = dt.ToOADate();
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i));
                                v.ValueStr = comm.GetDataInt((i * 10) + 7).ToString();
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            }
                            // Marks every table as loaded; `UpDnloadRequired` checks five of these
                            // statuses.
                            tableCountRate.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableFlow.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableWeight.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tablePeriod.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableSpeed.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableCalDate.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableActive.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                            state = States.done;
                        }
                        else
                            setError();
                    }
                    break;

                // Reads the device's current number of used points, which may differ from
                // `usedPoints`, so the device table can be read in full.
                case States.uploadUsedPointsDn:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
                    comm.AddParameter(
                        1,
                        181,
                        true,
                        CommJob.IndexBytes("107,0"));
                    state = States.uploadUsedPointsDnWait;
                    break;

                case States.uploadUsedPointsDnWait:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            // A count of 0 gives empty arrays, so the next packet carries no
                            // parameters and the comparison finds no matches.
                            devUsedPoints = comm.GetDataInt(1);
                            devTableCountRate = new string[devUsedPoints];
                            devTableFlow = new string[devUsedPoints];
                            devTableWeight = new string[devUsedPoints];
                            devTablePeriod = new string[devUsedPoints];
                            devTableSpeed = new string[devUsedPoints];
                            devTableActive = new string[devUsedPoints];
                            // Sized by the instance point count, since one flag is kept per
                            // instance point.
                            checkPoints = new bool[usedPoints];
                            state = States.uploadLinPointsDn;
                        }
                        else
                            setError();
                    }
                    break;
                case States.uploadLinPointsDn:
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);

                    // Same slot layout as the upload, but sized by the device count, with no date
                    // slot `+6`, and with the weight always requested in `calUnit` whatever the
                    // visibility.
                    for (int i = 0; i < devUsedPoints; ++i)
                    {
                        int hi = 82 + i;
                        comm.AddParameter(
                            (i * 10) + 1,
                            177,
                            true,
                            CommJob.IndexBytes(hi.ToString() + ",1,240")
                            );

                        int h = 92 + i;
                        comm.AddParameter(
                            (i * 10) + 2,
                            176, // float 
                            true,
                            CommJob.IndexBytes(h.ToString() + ",16," + appUnit.ToString())
                            );

                        h = 114 + i;
                        comm.AddParameter(
                                (i * 10) + 3,
                                177,
                                true,
                                CommJob.IndexBytes(h.ToString() + ",1," + calUnit.ToString()));

                        h = 98 + i;
                        comm.AddParameter(
                            (i * 10) + 4,
                            177,
                            true,
                            CommJob.IndexBytes(h.ToString() + ",1,51")
                            ); // Register

                        h = 146 + i;

                        comm.AddParameter(
                            (i * 10) + 5,
                            177,
                            true,
                            CommJob.IndexBytes(h.ToString() + ",1," + devData.GetVariable("ProcessSpeedUnit").ValueInt)
                            );

                        int activeIdx = i;
                        activeIdx += ptFunc.GetLinActivIdx((ProTracFunctions.Applications)devData.GetVariable("ApplicationTypeSel").ValueInt);

                        comm.AddParameter(
                            (i * 10) + 7,
                            181,
                            true,
                            CommJob.IndexBytes(activeIdx.ToString())
                            );
                    }
                    state = States.uploadLinPointsDnWait;
                    break;

                case States.uploadLinPointsDnWait:
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            // Stores the device values as strings, so `checkLinPoints` compares by
                            // formatted text rather than by number.
                            for (int i = 0; i < devUsedPoints; ++i)
                            {
                                devTableCountRate[i] = comm.GetDataFloat((i * 10) + 1).ToString();
                                devTableFlow[i] = comm.GetDataFloat((i * 10) + 2).ToString();
                                devTableWeight[i] = comm.GetDataFloat((i * 10) + 3).ToString();
                                devTablePeriod[i] = comm.GetDataFloat((i * 10) + 4).ToString();
                                devTableSpeed[i] = comm.GetDataFloat((i * 10) + 5).ToString();
                                devTableActive[i] = comm.GetDataFloat((i * 10) + 7).ToString();
                            }
                            state = States.download;
                        }
                        else
                            setError();
                    }
                    break;
                case States.download:
                // Writes the instance points reordered by ascending count rate; the packet slot
                // for position `i` gets the values of whichever source point has the `i`-th
                // smallest rate.
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

                
                    double[] tableDevCountRate = new double[usedPoints];
                    double[] tableSortedDevCountRate = new double[usedPoints];
                    double[] tableWeigh = new double[usedPoints];
                    int[] tablePeri = new int[usedPoints];
                    double[] tableSpe = new double[usedPoints];
                    double[] tableDevFlow = new double[usedPoints];
                    int[] tableDevActive = new int[usedPoints];
                    double[] tableCalD = new double[usedPoints];

                    // Takes local copies first because the loop below overwrites the table entries
                    // in place while still reading the original order.
                    for (int i = 0; i < usedPoints; ++i)
                    {
                        tableDevCountRate[i] = tableCountRate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCountRate.ID, i)).ValueDbl;
                        tableSortedDevCountRate[i] = tableDevCountRate[i]; // for sorting
                        
                        // When neither weight condition holds, `tableWeigh[i]` stays 0.
                        if (ptFunc.WeightColVisible(arg))
                            tableWeigh[i] = tableWeight.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableWeight.ID, i)).ValueDbl;

                        if ((ptFunc.MassColVisible(arg)) || (!ptFunc.WeighAdjustUnitMassFlow(arg)))
                            tableWeigh[i] = tableWeight.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableWeight.ID, i)).ValueDbl;

                        tablePeri[i] = tablePeriod.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tablePeriod.ID, i)).ValueInt;
                        tableSpe[i] = tableSpeed.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableSpeed.ID, i)).ValueDbl;
                        tableDevActive[i] = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i)).ValueInt;

                        tableCalD[i] = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i)).ValueDbl;

                        if (ptFunc.WeighAdjustUnitMassFlow(arg))
                            tableDevFlow[i] = tableFlow.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableFlow.ID, i)).ValueDbl;
                    }

                    // Only the copy is sorted; `tableDevCountRate` keeps the original order so
                    // each sorted value can be traced back to its source row `j`.
                    Array.Sort(tableSortedDevCountRate);

                    // For each sorted position `i`, finds source row `j` with that count rate; for
                    // example, rates {30, 10, 20} sort to {10, 20, 30}, so position 0 takes all
                    // columns of row 1, position 1 takes row 2 and position 2 takes row 0.
                    for (int i = 0; i < usedPoints; ++i)
                    {
                        for (int j = 0; j < usedPoints; ++j)
                        {
                            if (tableSortedDevCountRate[i] == tableDevCountRate[j])
                            {
                                InstanceVariable v;

                                v = tableCountRate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCountRate.ID, i));
                                int hi = 82 + i;
                                comm.AddParameter(
                                    (i * 10) + 1,
                                    177,
                                    true,
                                    CommJob.IndexBytes(hi.ToString() + ",1,240")
                                    );
                                v.ValueDbl = tableDevCountRate[j];
                                // The value is first stored in the instance variable and then sent
                                // as that variable's `ValueStr`, so the device receives the same
                                // text the table now holds.
                                comm.SetData((i * 10) + 1, v.ValueStr);

                                if (ptFunc.WeightColVisible(arg))
                                {
                                    v = tableWeight.Variables.GetItemByID(
                                       DtmMethodsBase.GetLinTableItemName(tableWeight.ID, i));

                                    int h = 114 + i;
                                    comm.AddParameter(
                                            (i * 10) + 3,
                                            177,
                                            true,
                                            CommJob.IndexBytes(h.ToString() + ",1," + calUnit.ToString()));

                                    v.ValueDbl = tableWeigh[j];
                                    comm.SetData((i * 10) + 3, v.ValueStr);
                                }

                                if ((ptFunc.MassColVisible(arg)) || (!ptFunc.WeighAdjustUnitMassFlow(arg)))
                                {
                                    //Adjust Cal Unit to obtain corresponding Mass Unit of Mass Flow Unit
                                    int HelpMassFlow = ptFunc.MassLayerUnit(arg.Variables.GetVariable("WeighCalibrationUnit").ValueInt);

                                    v = tableWeight.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableWeight.ID, i));
                                    int h = 114 + i;
                                    comm.AddParameter(
                                            (i * 10) + 3,
                                            177,
                                            true,
                                            CommJob.IndexBytes(h.ToString() + ",1," + HelpMassFlow.ToString()));

                                    v.ValueDbl = tableWeigh[j];
                                    comm.SetData((i * 10) + 3, v.ValueStr);
                                }

                                // Flow is only reordered in the instance table here; no flow slot
                                // `+2` is added to this packet.
                                if (ptFunc.WeighAdjustUnitMassFlow(arg))
                                {
                                    v = tableFlow.Variables.GetItemByID(
                                        DtmMethodsBase.GetLinTableItemName(tableFlow.ID, i));
                                    v.ValueDbl = tableDevFlow[j];
                                }

                                v = tablePeriod.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tablePeriod.ID, i));
                                int h0 = 98 + i;
                                comm.AddParameter(
                                    (i * 10) + 4,
                                    177,
                                    true,
                                    CommJob.IndexBytes(h0.ToString() + ",1,51")
                                    );

                                v.ValueInt = tablePeri[j];
                                comm.SetData((i * 10) + 4, v.ValueStr);

                                v = tableSpeed.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableSpeed.ID, i));

                                int h1 = 146 + i;
                                comm.AddParameter(
                                    (i * 10) + 5,
                                    177,
                                    true,
                                    CommJob.IndexBytes(
                                        h1.ToString() + ",1," + devData.GetVariable("ProcessSpeedUnit").ValueInt)
                                    );
                                v.ValueDbl = tableSpe[j];
                                comm.SetData((i * 10) + 5, v.ValueStr);

                                v = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i));
                                int activeIdx = i;
                                activeIdx += ptFunc.GetLinActivIdx((ProTracFunctions.Applications)devData.GetVariable("ApplicationTypeSel").ValueInt);
                                comm.AddParameter(
                                    (i * 10) + 7,
                                    181,
                                    true,
                                    CommJob.IndexBytes(activeIdx.ToString())
                                    );
                                // The active flag is written into the table row and into slot `+7`
                                // at the application-shifted index.
                                v.ValueDbl = tableDevActive[j];
                                comm.SetData((i * 10) + 7, v.ValueStr);

                                // The date is only reordered here; it is sent to the device in
                                // `downloadCalibrationTime`.
                                v = tableCalDate.Variables.GetItemByID(
                                DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                                v = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                                v.ValueDbl = tableCalD[j];
                            }
                        }
                    }
                    state = States.downloadWait;
                    break;
                case States.downloadWait:
                    // Progress is refreshed on every poll so the caller can show how far the write
                    // has got.
                    progress = comm.GetProgress();
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        {
                            // Marks per-point status on five tables and all seven tables as
                            // loaded, because the instance values now match what was written.
                            for (int i = 0; i < usedPoints; ++i)
                            {
                                InstanceVariable v;

                                v = tableCountRate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCountRate.ID, i));
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tableWeight.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableWeight.ID, i));
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tablePeriod.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tablePeriod.ID, i));
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tableSpeed.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableSpeed.ID, i));
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;

                                v = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i));
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            }
                            tableCountRate.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableFlow.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableWeight.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tablePeriod.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableSpeed.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableCalDate.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            tableActive.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            state = States.downloadUsedPoints;
                        }
                        else
                            setError();
                    }
                    break;

                case States.downloadUsedPoints:
                    // Writes `usedPoints` to the same index "107,0" read in `uploadUsedPointsDn`,
                    // after the points themselves have been written.
                    comm = commServer.NewCommPacket(NetCommWrapper.Command.download);
                    comm.AddParameter(
                        1,
                        181,
                        true,
                        CommJob.IndexBytes("107,0"));
                    comm.SetData(1, usedPoints);
                    state = States.downloadUsedPointsWait;
                    break;

                case States.downloadUsedPointsWait:
                    progress = comm.GetProgress();
                    if (comm.PollAsync())
                    {
                        commStatus = comm.GetCommStatus();
                        if (commStatus == 0)
                        { state = States.checkLinPoints; }
                        else
                            setError();
                    }
                    break;

                // For each instance point, scans the device copies taken before the write and
                // keeps `checkPoints[i]` true only if one device point matches in count rate,
                // weight, period and speed.
                case States.checkLinPoints:
                for (int i = 0; i < usedPoints; ++i)
                 {
                    varCountRate = tableCountRate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCountRate.ID, i));
                    varWeight    = tableWeight.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableWeight.ID, i));
                    varPeriod    = tablePeriod.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tablePeriod.ID, i));
                    varSpeed     = tableSpeed.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableSpeed.ID, i));
                    varActive    = tableActive.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableActive.ID, i));

                     for (int k = 0; k < devUsedPoints; k++)
                     {
                         // Reset to true for each device point `k`, so a mismatch from an earlier
                         // `k` does not carry over; with no device points the flag keeps its
                         // default false.
                         checkPoints[i] = true; //correct value treated at beginning, enables only setting of false

                         if (varCountRate.ValueStr != devTableCountRate[k]) checkPoints[i] = false;
                         if (varWeight.ValueStr    != devTableWeight[k])    checkPoints[i] = false;
                         if (varPeriod.ValueStr    != devTablePeriod[k])    checkPoints[i] = false;
                         if (varSpeed.ValueStr     != devTableSpeed[k])     checkPoints[i] = false;

                         // Stops at the first fully matching device point; otherwise the result
                         // reflects the last `k` tried.
                         if (checkPoints[i] == true)
                             break;
                     }
                 }
                state = States.downloadCalibrationTime;
                break;

                case States.downloadCalibrationTime:
                // Sends one date per point as a six-byte array, in a new packet that reuses slot
                // `(i * 10) + 4` for the date index `109 + i`.
                comm = commServer.NewCommPacket(NetCommWrapper.Command.download);

                for (int i = 0; i < usedPoints; ++i)
                    {
                        InstanceVariable v;

                        v = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                        DateTime dt;
                        // An OADate of 0 means no date is set, so the current time is used and
                        // also stored back into the table.
                        if (v.ValueDbl != 0)
                            dt = DateTime.FromOADate(v.ValueDbl);
                        else dt = DateTime.Now;
                        v.ValueDbl = dt.ToOADate();
                        // Encodes in the same layout the upload decodes: year minus 2000, month,
                        // day, hour, minute, second, each cast to a byte.
                        byte[] dateArray = new byte[] { (byte)(dt.Year - 2000), (byte)(dt.Month), (byte)dt.Day,
                                            (byte)dt.Hour, (byte)dt.Minute, (byte)dt.Second };
                        int hAddr = 109 + i;
                        comm.AddParameter(
                            (i * 10) + 4,
                            203,
                            true,
                            CommJob.IndexBytes(hAddr.ToString() + ",0") // Dynamic size
                            );
                        comm.SetDataArray((i * 10) + 4, dateArray);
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
                            // Only the date table's statuses change here, since the other tables
                            // were marked after the point write.
                            for (int i = 0; i < usedPoints; ++i)
                            {
                                InstanceVariable v;
                                v = tableCalDate.Variables.GetItemByID(DtmMethodsBase.GetLinTableItemName(tableCalDate.ID, i));
                                v.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            }
                            tableCalDate.Status = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                            state = States.done;
                        }
                        else
                            setError();

                    }
                    break;

                // Reached only on success paths; it reports success and ends the job.
                case States.done:
                    success = true;
                    commFunctionState = CommJob.JobStates.done;
                    break;
            }
        }

        /// <summary>
        /// Ends the job at once with `success` false and an error message of "E", the status code,
        /// a newline and the packet's error text.
        /// </summary>
        private void setError()
        {
            state = States.done;
            errorMessage = "E" + comm.GetCommStatus().ToString() + "\n" + comm.GetErrorText();
            success = false;
            commFunctionState = CommJob.JobStates.done;
        }

        /// <summary>
        /// Gives callers the instance table this job reads and writes, the same object held in
        /// `devData`.
        /// </summary>
        public InstanceVariableArray GetTableCountRate()
        {
            return tableCountRate;
        }

        public InstanceVariableArray GetTableFlow()
        {
            return tableFlow;
        }

        /// <summary>
        /// Releases the current packet, if one was created; the state is left as it is.
        /// </summary>
        public override void Cancel()
        {
            if (comm != null)
                comm.Release();
        }

        /// <summary>
        /// Returns true when the named belt-scale change counter is present and reports a change,
        /// or when any of five tables is not marked as fully loaded.
        /// </summary>
        public bool UpDnloadRequired(ArrayList changeCounters)
        {
            bool UpDnloadReq = false;
            string cc = "ChangeCounterBeltScale";
            // `ArrayList.IndexOf` compares with `Equals`, so the match depends on `ChangeCounter`
            // equality for a counter built from the name alone; an absent counter gives -1 and is
            // ignored.
            int ccIdx = changeCounters.IndexOf(new ChangeCounter(cc));
            if ((ccIdx >= 0) && !((ChangeCounter)changeCounters[ccIdx]).IsEqual())
                UpDnloadReq = true;

            // The calibration-date and active tables are not checked, so their status alone never
            // triggers a transfer.
            if (tableCountRate.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                UpDnloadReq = true;
            if (tableFlow.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                UpDnloadReq = true;
            if (tableWeight.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                UpDnloadReq = true;
            if (tablePeriod.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                UpDnloadReq = true;
            if (tableSpeed.Status != InstanceVariables.InstanceDataStatusTypes.allDataLoaded)
                UpDnloadReq = true;
            return UpDnloadReq;
        }
    }
}
