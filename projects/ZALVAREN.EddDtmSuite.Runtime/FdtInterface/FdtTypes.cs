/*
 * Holds two enums inside an otherwise empty class, so code refers to them as FdtTypes.FdtStates
 * and FdtTypes.FdtUsers.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
    public class FdtTypes
    {
        /// <summary>
        /// No explicit values: members count from 0 in declaration order, so inserting one shifts
        /// the number of each later state.
        /// </summary>
        public enum FdtStates
        {
            up,
            new_created,
            existing_created,
            new_enabled,
            running,
            configured,
            communication_set,
            going_online,
            online,
            going_offline,
            destroyed,
            zombie,

        }

        public enum FdtUsers
        {
            Observer = 0,
            Operator = 1,
            Maintenance = 2,
            PlanningEngineer = 3
        }

        public FdtTypes()
        {
        }
    }
}
