namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Vendor settings of the installation: the file extensions of the files the DTM writes.
    /// </summary>
    public static class VendorSpecifics
    {
        /// <summary>
        /// Extensions with their leading dot; the number tells the device platform (P2, P3).
        /// </summary>
        public static class FileExtensions
        {
            public const string EchoP1FileExtension = ".ech";
            public const string EchoP2FileExtension = ".ech2";
            public const string EchoP3FileExtension = ".ech3";
            public const string DTMTrendFileExtension = ".dtr";
            public const string DeviceTrendFileExtension = ".dvt";
            public const string DeviceTrendP3FileExtension = ".dvt3";
        }
    }
}
