namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Checksum of a licence key XXXX-XXXX-XXXX-XXXX-CCCC: CRC-16/CCITT over the first four groups,
    /// given as four upper-case hex digits.
    /// </summary>
    public static class LicenceCRC
    {
        public static string calcCrc(string[] parts)
        {
            int crc = 0xFFFF;
            for (int p = 0; p < 4; p++)
            {
                foreach (char c in parts[p])
                {
                    crc ^= (c & 0xFF) << 8;
                    for (int i = 0; i < 8; i++)
                        crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
                }
            }
            return crc.ToString("X4");
        }
    }
}
