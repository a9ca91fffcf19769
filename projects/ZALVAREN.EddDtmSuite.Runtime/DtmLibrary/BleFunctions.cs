/*
 * Overrides the DtmMethodsBase display-name hook so it returns one fixed string, whatever
 * DtmContext is passed.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class BleFunctions : DtmMethodsBase
    {
        #region Public Methods

        public BleFunctions()
        {
        }

        public override string GetCompactMvDisplayName(DtmContext context)
        {
            return "compactMsValDisplayOnline";
        }
        #endregion
    }
}
