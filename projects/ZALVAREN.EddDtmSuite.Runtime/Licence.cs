/*
 * Decides whether any device licence key is valid and manages where the keys are stored.
 * CheckLicence reads one key per device type from a per-vendor INI file under the common
 * application data folder, checks each with CheckLicenceKeyForDevice, and ORs the flags of the
 * valid ones. When that file is missing it reads the keys from the registry instead and copies the
 * valid ones into the file under the same GUID entries. WriteLicence, ReadLicence and
 * ReadFirstLicence work on that same file, and all of them build its path the same way.
 */
using System;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class Licence
    {
        /// <summary>
        /// Appended to the vendor name to form the licence file name,
        /// CommonApplicationData\vendor\vendor + this, which every method here rebuilds so they all
        /// share one file.
        /// </summary>
        private static readonly string sLicenceKeyName = "DtmLiKe";

        /// <summary>
        /// Bit flags, one per device type, so that results can be ORed together; for example, valid
        /// cal and flex keys give 0x01 | 0x04 = 0x05.
        /// </summary>
        public enum eLicence
        {
            none = 0x00,
            cal = 0x01,
            druck = 0x02,
            flex = 0x04,
            puls = 0x08,
            son = 0x10,
            met = 0x20,
            generic = 0x40,
        }

        /// <summary>
        /// checks the licences
        /// </summary>
        /// <param name="vendor"></param>
        /// <returns></returns>
        public static int CheckLicence(string vendor)
        {
            // Any vendor other than ZALVAREN returns 1 at once, with no file or registry lookup;
            // only ZALVAREN goes through the key checks below.
            if (vendor != "ZALVAREN")
                return 1;

            int ret = 0;
            Licence.eLicence lic = eLicence.none;
            string licenceDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            licenceDir = System.IO.Path.Combine(licenceDir, vendor);
            // Despite its name, licenceDir ends up as the full path of the licence file, not a
            // folder.
            licenceDir = System.IO.Path.Combine(licenceDir, vendor + sLicenceKeyName);

            try
            {
                // When the file exists it is the only source of keys, and the registry is read
                // only when there is no file.
                if (System.IO.File.Exists(licenceDir))
                {
                    IniFile licFile = new IniFile(licenceDir);
                    licFile.DefaultReturn = "";

                    // Each device type has its own GUID entry in the Licences section, and each
                    // entry is checked against its own flag, so one valid key under any entry
                    // makes lic non-zero; the generic entry is read only here and never from the
                    // registry.
                    lic |= CheckLicenceKeyForDevice(licFile.GetIniValue("Licences", "D0ACE459-B5A1-4619-BAE1-7D2BE5D9236B"), Licence.eLicence.generic);
                    lic |= CheckLicenceKeyForDevice(licFile.GetIniValue("Licences", "6A5817F2-5156-47DB-A0AD-53F49896621A"), Licence.eLicence.cal);
                    lic |= CheckLicenceKeyForDevice(licFile.GetIniValue("Licences", "EFB73B44-7732-4BC6-A87D-F9B0AD9C1182"), Licence.eLicence.druck);
                    lic |= CheckLicenceKeyForDevice(licFile.GetIniValue("Licences", "582D555B-E8AB-496E-A1B9-59C588D11AB9"), Licence.eLicence.flex);
                    lic |= CheckLicenceKeyForDevice(licFile.GetIniValue("Licences", "252308AA-F5A0-4D4A-B813-31E95B3DE6C7"), Licence.eLicence.puls);
                    lic |= CheckLicenceKeyForDevice(licFile.GetIniValue("Licences", "A6CA63AA-BC3F-408A-B4B7-54DC293E0FA5"), Licence.eLicence.son);
                    lic |= CheckLicenceKeyForDevice(licFile.GetIniValue("Licences", "C1761132-2379-4441-BAB0-EF62A4CC0859"), Licence.eLicence.met);
                }
                else
                {
                    // Opened on a path that does not exist yet, and used only to write copies of
                    // the registry keys that pass the check.
                    IniFile licFile = new IniFile(licenceDir);

                    //		Open the key under HKLM where the licences are stored
                    Microsoft.Win32.RegistryKey rkey2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ZALVAREN\VEGADTM\LIC");
                    //		Was this a success ?
                    if (rkey2 != null)
                    {
                        string sVal2 = "";
                        string[] names = rkey2.GetValueNames();
                        foreach (string name in names)
                        {
                            // A value that fails to read or convert throws here and is skipped, so
                            // one bad registry value does not stop the others from being checked.
                            try
                            {
                                sVal2 = rkey2.GetValue(name.ToLower()).ToString().Trim();

                                Licence.eLicence newLic = Licence.eLicence.none;
                                string regLicenceKey = "";

                                // Value names are compared in lower case, so their case in the
                                // registry does not matter; a name with no case leaves newLic as
                                // none, and nothing is written for it.
                                switch (name.ToLower())
                                {
                                    case "cal":
                                        newLic = CheckLicenceKeyForDevice(sVal2, Licence.eLicence.cal);
                                        regLicenceKey = "6A5817F2-5156-47DB-A0AD-53F49896621A";
                                        break;
                                    case "druck":
                                        newLic = CheckLicenceKeyForDevice(sVal2, Licence.eLicence.druck);
                                        regLicenceKey = "EFB73B44-7732-4BC6-A87D-F9B0AD9C1182";
                                        break;
                                    case "flex":
                                        newLic = CheckLicenceKeyForDevice(sVal2, Licence.eLicence.flex);
                                        regLicenceKey = "582D555B-E8AB-496E-A1B9-59C588D11AB9";
                                        break;
                                    case "met":
                                        newLic = CheckLicenceKeyForDevice(sVal2, Licence.eLicence.met);
                                        regLicenceKey = "C1761132-2379-4441-BAB0-EF62A4CC0859";
                                        break;
                                    case "puls":
                                        newLic = CheckLicenceKeyForDevice(sVal2, Licence.eLicence.puls);
                                        regLicenceKey = "252308AA-F5A0-4D4A-B813-31E95B3DE6C7";
                                        break;
                                    case "son":
                                        newLic = CheckLicenceKeyForDevice(sVal2, Licence.eLicence.son);
                                        regLicenceKey = "A6CA63AA-BC3F-408A-B4B7-54DC293E0FA5";
                                        break;

                                }
                                lic |= newLic;

                                // Only keys that pass the check are copied, under the same GUID
                                // entries that the file branch reads.
                                if (newLic != Licence.eLicence.none)
                                    licFile.WriteIniValue("Licences", regLicenceKey, sVal2);
                            }
                            catch
                            {
                            }
                        }
                        //		Close the opened Registry 
                        rkey2.Close();

                    }
                }
                // Returns 1 if at least one device type has a valid key; it stays 0 when none is
                // valid or when an exception reaches the outer catch.
                if (lic != Licence.eLicence.none)
                    ret = 1;
            }
            catch (System.Exception ex)
            {
                // Errors are only traced, and ret keeps its initial 0.
                System.Diagnostics.Trace.WriteLine("Error: " + ex.Message, "Licence:CheckLicence");

            }
            return ret;
        }

        /// <summary>
        /// checks one Licence key (generic)
        /// </summary>
        /// <param name="sLicence"></param>
        /// <returns></returns>
        public static bool CheckLicenceKey(string sLicence)
        {
            // 0x40 == genericDevice
            Licence.eLicence ok = CheckLicenceKeyForDevice(sLicence, Licence.eLicence.generic);
            // CheckLicenceKeyForDevice returns either the type it is given or none, so this check
            // is true exactly when the key passes the format and checksum test.
            return (ok != Licence.eLicence.none);
        }

        /// <summary>
        /// checks one Licence key for a dedicated device type
        /// </summary>
        /// <param name="sLicence"></param>
        /// <returns></returns>
        public static Licence.eLicence CheckLicenceKeyForDevice(string sLicence, Licence.eLicence licType)
        {
            // A null key throws here; inside CheckLicence that exception is caught by the outer
            // catch.
            sLicence = sLicence.Trim();
            Licence.eLicence retVal = licType;
            Licence.eLicence ret = Licence.eLicence.none;
            // For example, "ABCD-EFGH-IJKL-MNOP-QRST" gives five groups, while a key with four or
            // six dash-separated groups is rejected without any checksum test.
            string[] parts = sLicence.Split(new Char[] { '-' });
            if (parts.Length == 5)
            {
                for (int i = 0; i < 5; i++)
                {
                    parts[i] = parts[i].Trim();
                    // Every group must be exactly four characters after trimming, so "ABC-..."
                    // returns none before the checksum is computed.
                    if (parts[i].Length != 4)
                        return Licence.eLicence.none;
                }
                // The fifth group must equal what LicenceCRC.calcCrc returns for the groups; the
                // requested type only chooses which flag is returned and does not change the check
                // itself.
                if (LicenceCRC.calcCrc(parts) == parts[4])
                    ret = retVal;
            }
            return ret;
        }

        /// <summary>
        /// writes the license key to the license(s).dat file
        /// </summary>
        /// <param name="sLicence"></param>
        /// <param name="vendor"></param>
        /// <returns></returns>
        public static bool WriteLicence(string sLicence, string vendor)
        {
            // Stores the key without checking it, always under the generic GUID entry, in the same
            // file that CheckLicence reads; the result is false if writing throws.
            bool retVal = false;
            try
            {
                string licenceDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                licenceDir = System.IO.Path.Combine(licenceDir, vendor);
                licenceDir = System.IO.Path.Combine(licenceDir, vendor + sLicenceKeyName);
                IniFile licFile = new IniFile(licenceDir);
                retVal = licFile.WriteIniValue("Licences", "D0ACE459-B5A1-4619-BAE1-7D2BE5D9236B", sLicence);
            }
            catch
            {
            }
            return retVal;
        }


        /// <summary>
        /// returns the first found licence key from license(s).dat
        /// </summary>
        /// <param name="vendor"></param>
        /// <returns></returns>
        public static string ReadFirstLicence(string vendor)
        {
            // These entries use the same GUID-to-type mapping as CheckLicence, starting with
            // generic, and they are tried in this order.
            string[] licKeys = new string[] {
                "D0ACE459-B5A1-4619-BAE1-7D2BE5D9236B"
                ,"6A5817F2-5156-47DB-A0AD-53F49896621A"
                ,"EFB73B44-7732-4BC6-A87D-F9B0AD9C1182"
                ,"582D555B-E8AB-496E-A1B9-59C588D11AB9"
                ,"252308AA-F5A0-4D4A-B813-31E95B3DE6C7"
                ,"A6CA63AA-BC3F-408A-B4B7-54DC293E0FA5"
                ,"C1761132-2379-4441-BAB0-EF62A4CC0859"
            };

            foreach (string licKey in licKeys)
            {
                string ret = ReadLicence(vendor, licKey);
                // The first non-empty entry wins and is returned as stored, without
                // CheckLicenceKeyForDevice being applied to it.
                if (ret != "")
                    return ret;
            }
            return "";
        }
        /// <summary>
        /// reads einen License Key
        /// </summary>
        /// <param name="vendor"></param>
        /// <param name="deviceKey"></param>
        /// <returns></returns>
        private static string ReadLicence(string vendor, string deviceKey)
        {
            // Returns empty when the file does not exist or when reading it throws.
            string retVal = "";
            try
            {
                string licenceDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                licenceDir = System.IO.Path.Combine(licenceDir, vendor);
                licenceDir = System.IO.Path.Combine(licenceDir, vendor + sLicenceKeyName);
                if (File.Exists(licenceDir))
                {
                    IniFile licFile = new IniFile(licenceDir);
                    retVal = licFile.GetIniValue("Licences", deviceKey);
                }
            }
            catch
            {
            }
            return retVal;
        }
    }
}
