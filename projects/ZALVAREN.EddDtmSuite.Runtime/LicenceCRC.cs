namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Checksum of a licence key XXXX-XXXX-XXXX-XXXX-CCCC.
    /// </summary>
    public static class LicenceCRC
    {
        /// <summary>
        /// The maker's checksum is not part of this code, so no key passes: the result is empty,
        /// which no 4-character key part equals.
        /// </summary>
        public static string calcCrc(string[] parts)
        {
            return "";
        }
    }
}
