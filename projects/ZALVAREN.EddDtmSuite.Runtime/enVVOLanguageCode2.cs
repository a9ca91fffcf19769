namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Language codes of the SIL verification texts a VVO3 device sends (the codes CommJobLockingP3
    /// writes to VerificationLanguage).
    /// </summary>
    public enum enVVOLanguageCode2
    {
        VVO_ENGLISH = 44,
        VVO_GERMAN = 49
    }
}
