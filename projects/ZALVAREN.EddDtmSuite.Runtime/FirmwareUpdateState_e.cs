/*
 * Lists firmware update stages in declared order, from uninitialized, the default zero value, to
 * done.
 */
namespace ZALVAREN.EddDtmSuite.Runtime
{
    public enum FirmwareUpdateState_e
    {
        uninitialized,
        preCheck,
        showExportHint,
        readyForUserFileSelection,
        readyForZipContentsSelection,
        fileCheck,
        readyToStartUpdate,
        update,
        parameterReset,
        postCheck,
        done
    }
}
