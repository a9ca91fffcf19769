/*
 * Decides whether a numbered interface method may be called in a given object state, using a fixed
 * table of 84 method rows by 12 state columns. The first call to CheckFdtState creates the single
 * instance. Its constructor fills the shared static arrays: first it fixes the order of the state
 * columns, then it marks each allowed method/state pair through SetPossibleState, which finds a
 * state's column with ReverseFind. Later calls only read the table. A refused pair is written to
 * the debug output with a readable name that GetMethodName builds from the range the method number
 * falls in.
 */
using System.Diagnostics;

using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Keeps the method-by-state permission table behind a private constructor. Callers use only
    /// the static CheckFdtState, which creates the one instance the first time it runs.
    /// </summary>
    public class FdtMethodCallCheck
    {
        #region ---------- Declaration ---------------------------
        /// <summary>
        /// Created lazily by CheckFdtState. Creating it is what fills the two static arrays below,
        /// so it must exist before they are read. CheckFdtState also calls ReverseFind through it.
        /// </summary>
        private static FdtMethodCallCheck m_checkFdtState;

        /// <summary>
        /// Permission table indexed [method number, state column], where true means the method may
        /// run in that state. Cells start out false, so any pair the constructor does not mark is
        /// refused.
        /// </summary>
        private static bool[,] baPossibleStates;
        /// <summary>
        /// Maps a column index to a state, and a state's column is its position in this array as
        /// found by ReverseFind. For example, configured is at position 5, so its permissions are
        /// in column 5 of baPossibleStates. A state that is not in this list has no column.
        /// </summary>
        private static FdtTypes.FdtStates[] eaFdtStatesToArrayPos;

        // for all methods Nr of methods times numbers of \c FdtTypes.FdtStates
        private FdtMethodCallCheck()
        {
            #region initializing the element Indizes
            // This must be assigned before the table is sized and before any SetPossibleState
            // call, because both read it. The table width comes from its Length, and
            // SetPossibleState looks up columns in it. On the first construction the field is
            // still null, so using it earlier would throw NullReferenceException.
            eaFdtStatesToArrayPos = new FdtTypes.FdtStates[]
            {
                FdtTypes.FdtStates.up,
                FdtTypes.FdtStates.new_created,
                FdtTypes.FdtStates.new_enabled,
                FdtTypes.FdtStates.existing_created,
                FdtTypes.FdtStates.running,
                FdtTypes.FdtStates.configured,
                FdtTypes.FdtStates.communication_set,
                FdtTypes.FdtStates.going_online,
                FdtTypes.FdtStates.online,
                FdtTypes.FdtStates.going_offline,
                FdtTypes.FdtStates.destroyed,
                FdtTypes.FdtStates.zombie
            };
            // The table has 84 rows, one for each method number from 0 to 83, and 12 columns. The
            // calls below mark at least one state in every row from 0 to 83. A row number outside
            // 0 to 83 throws IndexOutOfRangeException in both SetPossibleState and CheckFdtState.
            baPossibleStates = new bool[84, eaFdtStatesToArrayPos.Length];
            #endregion

            #region initializing the method table
            // IPersist
            SetPossibleState(0, FdtTypes.FdtStates.up, FdtTypes.FdtStates.zombie);
            SetPossibleState(1, FdtTypes.FdtStates.up, FdtTypes.FdtStates.zombie);
            SetPossibleState(2, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(3, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(4, FdtTypes.FdtStates.up, FdtTypes.FdtStates.zombie);

            // IDtm
            SetPossibleState(5, FdtTypes.FdtStates.new_created, FdtTypes.FdtStates.existing_created);
            // Rows 5 to 10 each allow a single lifecycle step. Row 5 accepts either created state,
            // row 6 only new_enabled, row 7 only running, rows 8 and 10 only configured, and row 9
            // only communication_set.
            SetPossibleState(6, FdtTypes.FdtStates.new_enabled);
            SetPossibleState(7, FdtTypes.FdtStates.running);
            SetPossibleState(8, FdtTypes.FdtStates.configured);
            SetPossibleState(9, FdtTypes.FdtStates.communication_set);
            SetPossibleState(10, FdtTypes.FdtStates.configured);
            // Rows 0, 1 and 4 allow only up and zombie. Rows 2 and 3 share
            // the offline-and-later set used by most data methods.
            SetPossibleState(11, FdtTypes.FdtStates.up, FdtTypes.FdtStates.new_enabled, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.destroyed);
            // Row 11 just above is the only row that accepts destroyed. Apart from rows 0, 1 and
            // 4, it is also the only row that accepts up. Row 12 allows online but not the
            // going_online or going_offline transitions.
            SetPossibleState(12, FdtTypes.FdtStates.new_enabled, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.communication_set, FdtTypes.FdtStates.online);
            SetPossibleState(13, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            // Row 14 leaves out configured and keeps the four states communication_set,
            // going_online, online and going_offline. The communication and communication-event
            // rows below use this same four-state set.
            SetPossibleState(14, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(15, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            // Adding running to the set of configured through going_offline gives the six-state
            // set that the channel, event and sub-topology rows use.
            SetPossibleState(16, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtm2
            SetPossibleState(17, FdtTypes.FdtStates.new_created, FdtTypes.FdtStates.existing_created);
            // Row 18, like rows 54 and 55, also accepts new_enabled, which widens the six-state
            // set to seven states.
            SetPossibleState(18, FdtTypes.FdtStates.new_enabled, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmActiveXInformation
            SetPossibleState(42, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(43, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmApplication
            SetPossibleState(45, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            // Rows 45 and 44 are set out of numeric order. The order of the calls does not affect
            // the result, because SetPossibleState only turns cells on and each call touches only
            // its own row.
            SetPossibleState(44, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmChannel
            SetPossibleState(46, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmDocumentation
            SetPossibleState(47, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmDiagnosis
            SetPossibleState(48, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(49, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(50, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(51, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmInformation, IDtmInformation2
            SetPossibleState(54, FdtTypes.FdtStates.new_enabled, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(55, FdtTypes.FdtStates.new_enabled, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmImportExport
            SetPossibleState(53, FdtTypes.FdtStates.configured);
            // Like row 53, row 52 is allowed only in configured, so it is refused both before
            // configuration and once communication is set.
            SetPossibleState(52, FdtTypes.FdtStates.configured);

            // IDtmOnlineDiagnosis, IDtmOnlineParameter
            SetPossibleState(56, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(57, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(59, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(60, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(58, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmParameter
            SetPossibleState(61, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(62, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmHardwareIdentification
            SetPossibleState(73, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(72, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IFdtCommunicationEvents, IFdtCommunicationEvents2
            SetPossibleState(63, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(64, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(65, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(66, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(67, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IFdtEvents
            SetPossibleState(68, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(69, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(70, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(71, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IFdtChannel, IFdtChannelActiveXInformation
            SetPossibleState(74, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(75, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(76, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(77, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(78, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(79, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IFdtChannelSubTopology, IFdtChannelSubTopology2
            SetPossibleState(19, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(20, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            // Row 21 is the only row from 19 to 24 that requires one of the three online-side
            // states. Its neighbours also accept running and configured.
            SetPossibleState(21, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(22, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(23, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(24, FdtTypes.FdtStates.running, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IFdtChannelScan
            SetPossibleState(25, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(26, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IFdtCommunication
            SetPossibleState(27, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(28, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(29, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(30, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            // Row 31 also accepts configured, unlike the other communication rows from 27 to 34.
            SetPossibleState(31, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(32, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(33, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(34, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IFdtFunctionBlockData
            SetPossibleState(80, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(81, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmSingleInstanceDataAccess
            SetPossibleState(35, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(36, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(37, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // IDtmSingleDeviceDataAccess
            SetPossibleState(38, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(39, FdtTypes.FdtStates.configured, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            // Within rows 38 to 41, the allowed states differ: row 38 uses the four-state set, row
            // 39 adds configured, and rows 40 and 41 use only the three online-side states.
            SetPossibleState(40, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);
            SetPossibleState(41, FdtTypes.FdtStates.online, FdtTypes.FdtStates.going_online, FdtTypes.FdtStates.communication_set);

            // Responce
            SetPossibleState(82, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.going_online);
            SetPossibleState(83, FdtTypes.FdtStates.going_offline, FdtTypes.FdtStates.going_online);
            #endregion
        }
        #endregion --------- Declaration ---------------------------

        /// <summary>
        /// Tells whether interface method number eMethod may run while the object is in state
        /// eStatus. It returns true when the table marks that pair as allowed. Otherwise it writes
        /// a debug line and returns false; it never throws for a listed pair. For example,
        /// CheckFdtState(7, configured) returns false because row 7 only allows running.
        /// </summary>
        public static bool CheckFdtState(int eMethod, FdtTypes.FdtStates eStatus)
        {
            // The constructor fills the static arrays only here, the first time this method is
            // called. After that, every call reads the same table.
            if (m_checkFdtState == null) m_checkFdtState = new FdtMethodCallCheck();

            bool bIsPossible;
            // The column of eStatus, or -1 if the state is not in eaFdtStatesToArrayPos. With -1,
            // or with an eMethod outside 0 to 83, the lookup below throws IndexOutOfRangeException
            // instead of returning false.
            int iStatusArray = m_checkFdtState.ReverseFind(eStatus, eaFdtStatesToArrayPos);
            // Example: CheckFdtState(56, going_offline) finds column 9. Row 56 marks only columns
            // 6, 7 and 8, so the cell is false and the else branch reports it.
            if (baPossibleStates[eMethod, iStatusArray])
                bIsPossible = true;
            else
            {
                // Debug.WriteLine is compiled in only when the DEBUG symbol is defined, but the
                // returned value is the same either way. The state prints under its enum name, and
                // the method text comes from GetMethodName.
                Debug.WriteLine("Method " + GetMethodName(eMethod) + " can't start in state \"" + eStatus + "\"");
                bIsPossible = false;
            }
            return bIsPossible;
        }

        #region [Protected Functions]
        /// <summary>
        /// A linear scan from index 0 that returns the first position holding iArrayValue, or -1 if
        /// the value is absent. Despite the name, it searches forward. Because the twelve states in
        /// eaFdtStatesToArrayPos are all different, the first match is also the only one.
        /// </summary>
        protected int ReverseFind(FdtTypes.FdtStates iArrayValue, FdtTypes.FdtStates[] iaArray)
        {
            for (int i = 0; i < iaArray.Length; i++)
                if (iaArray[i] == iArrayValue)
                    return i;
            // -1 means not found. SetPossibleState checks for it before indexing, but
            // CheckFdtState does not.
            return -1;
        }

        /// <summary>
        /// Marks row iMethod as allowed in each listed state. It only ever sets cells to true, so
        /// repeated calls for the same row add up, duplicate states do no harm, and an empty list
        /// changes nothing. Example: SetPossibleState(82, going_offline, going_online) sets columns
        /// 9 and 7 of row 82.
        /// </summary>
        protected void SetPossibleState(int iMethod, params FdtTypes.FdtStates[] eaStates)
        {
            int iStatusArray;
            foreach (FdtTypes.FdtStates eState in eaStates)
            {
                iStatusArray = ReverseFind(eState, eaFdtStatesToArrayPos);
                // A state without a column is skipped silently, so the table is never indexed with
                // -1.
                if (iStatusArray >= 0)
                    baPossibleStates[iMethod, iStatusArray] = true;
            }
        }
        #endregion

        /// <summary>
        /// Builds an "Interface:member" label for the debug message. The method number is cast to
        /// the enum of its range, and string concatenation uses that enum's ToString. This gives
        /// the name of the member whose value equals eMethod, or the plain number if no member has
        /// that value.
        /// </summary>
        private static string GetMethodName(int eMethod)
        {
            string sMethodName = "ERROR";
            // Each test needs only an upper bound because earlier branches have already ruled out
            // smaller numbers, so the bounds must stay in ascending order. For example, 24 falls
            // into IFdtChannelSubTopology2 and 67 into IFdtCommunicationEvents2. When called from
            // CheckFdtState, eMethod has already passed the table lookup, so it is between 0 and
            // 83.
            if      (eMethod < 5) sMethodName = "IPersist:" + (eIPersist)                        eMethod;
            else if (eMethod < 17) sMethodName = "IDtm:" + (eIDtm)                               eMethod;
            else if (eMethod < 19) sMethodName = "IDtm2:" + (eIDtm2)                              eMethod;
            else if (eMethod < 24) sMethodName = "IFdtChannelSubTopology:" + (eIFdtChannelSubTopology)     eMethod;
            else if (eMethod < 25) sMethodName = "IFdtChannelSubTopology2:" + (eIFdtChannelSubTopology2)    eMethod;
            else if (eMethod < 27) sMethodName = "IFdtChannelScan:" + (eIFdtChannelScan)             eMethod;
            else if (eMethod < 35) sMethodName = "IFdtCommunication:" + (eIFdtCommunication)            eMethod;
            else if (eMethod < 38) sMethodName = "IDtmSingleInstanceDataAccess:" + (eIDtmSingleInstanceDataAccess)  eMethod;
            else if (eMethod < 42) sMethodName = "IDtmSingleDeviceDataAccess:" + (eIDtmSingleDeviceDataAccess)    eMethod;
            else if (eMethod < 44) sMethodName = "IDtmActiveXInformation:" + (eIDtmActiveXInformation)      eMethod;
            else if (eMethod < 46) sMethodName = "IDtmApplication:" + (eIDtmApplication)              eMethod;
            else if (eMethod < 47) sMethodName = "IDtmChannel:" + (eIDtmChannel)                   eMethod;
            else if (eMethod < 48) sMethodName = "IDtmDocumentation:" + (eIDtmDocumentation)             eMethod;
            else if (eMethod < 52) sMethodName = "IDtmDiagnosis:" + (eIDtmDiagnosis)                eMethod;
            else if (eMethod < 54) sMethodName = "IDtmImportExport:" + (eIDtmImportExport)             eMethod;
            else if (eMethod < 55) sMethodName = "IDtmInformation:" + (eIDtmInformation)              eMethod;
            else if (eMethod < 56) sMethodName = "IDtmInformation2:" + (eIDtmInformation2)             eMethod;
            else if (eMethod < 58) sMethodName = "IDtmOnlineDiagnosis:" + (eIDtmOnlineDiagnosis)           eMethod;
            else if (eMethod < 61) sMethodName = "IDtmOnlineParameter:" + (eIDtmOnlineParameter)           eMethod;
            else if (eMethod < 63) sMethodName = "IDtmParameter:" + (eIDtmParameter)                 eMethod;
            else if (eMethod < 67) sMethodName = "IFdtCommunicationEvents:" + (eIFdtCommunicationEvents)       eMethod;
            else if (eMethod < 68) sMethodName = "IFdtCommunicationEvents2:" + (eIFdtCommunicationEvents2)      eMethod;
            else if (eMethod < 72) sMethodName = "IFdtEvents:" + (eIFdtEvents)                     eMethod;
            else if (eMethod < 74) sMethodName = "IDtmHardwareIdentification:" + (eIDtmHardwareIdentification) eMethod;
            else if (eMethod < 77) sMethodName = "IFdtChannel:" + (eIFdtChannel)                   eMethod;
            else if (eMethod < 80) sMethodName = "IFdtChannelActiveXInformation:" + (eIFdtChannelActiveXInformation) eMethod;
            else if (eMethod < 82) sMethodName = "IFdtFunctionBlockData:" + (eIFdtFunctionBlockData)          eMethod;
            else if (eMethod < 84) sMethodName = "Responce:" + (eResponce)                        eMethod;
            else sMethodName = "NrOfMethods:" + (eNrOfMethods)                                     eMethod;
            // Every branch of the chain, including the final else, replaces the starting text
            // before it is returned.
            return sMethodName;
        }
    }// End of Class
}
