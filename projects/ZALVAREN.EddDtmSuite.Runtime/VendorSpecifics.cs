namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>
    /// Vendor settings of the installation: the file extensions of the files the DTM writes, the install
    /// folders and the ProgIds of the DTM.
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
            /// <summary>Event list files; the first is the one written.</summary>
            public static readonly string[] EventListFileExtensions = { ".evl" };
            /// <summary>Data files the import accepts per platform; each extension goes with the device
            /// type number at the same place, which ties the generations of one device together.</summary>
            public static readonly string[] ImportP3FileExtensions = { ".dtm3" };
            public static readonly string[] ImportP2FileExtensions = { ".dtm2" };
            public static readonly string[] ImportP1FileExtensions = { ".dtm" };
            public static readonly int[] ImportP3FileDeviceType = { 1 };
            public static readonly int[] ImportP2FileDeviceType = { 1 };
            public static readonly int[] ImportP1FileDeviceType = { 1 };
        }

        /// <summary>
        /// Install folders of the DTM registered under a ProgId. The setup writes the install path to
        /// HKLM\Software\ZALVAREN\ZALVARENDTM2 "Path" (also read by SilPrinter) and may name the folders
        /// of the viewer and SIL printer ("ViewerPath", "SilPrinterPath"); without these entries the
        /// folder of this assembly is the install folder.
        /// </summary>
        public class Installation
        {
            public const string Vendor = "ZALVAREN";

            public string InstallPath { get; private set; }
            public string ViewerPath { get; private set; }
            public string SilPrinterPath { get; private set; }
            public string AssemblyPath { get; private set; }

            public Installation(string progId)
            {
                AssemblyPath = System.IO.Path.GetDirectoryName(typeof(Installation).Assembly.Location);
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\" + Vendor + @"\" + Vendor + "DTM2"))
                {
                    InstallPath = value(key, "Path", AssemblyPath);
                    ViewerPath = value(key, "ViewerPath", InstallPath);
                    SilPrinterPath = value(key, "SilPrinterPath", InstallPath);
                }
            }

            private static string value(Microsoft.Win32.RegistryKey key, string name, string defaultValue)
            {
                string v = key == null ? null : key.GetValue(name) as string;
                return string.IsNullOrEmpty(v) ? defaultValue : v;
            }
        }

        /// <summary>
        /// The vendor's service login. The service password is not part of this code, so no
        /// entry passes the check.
        /// </summary>
        public static class Service
        {
            public static bool CheckServicePw(string pw)
            {
                return false;
            }
        }

        /// <summary>
        /// A ProgId the DTM is registered under. Its device family is the one whose
        /// xml\TypeInfo_&lt;family&gt;.xml in the install folder lists device types of this ProgId
        /// (compared without case, like COM ProgIds); empty when no TypeInfo file lists it.
        /// </summary>
        public class ProgId
        {
            public string Id { get; private set; }
            public string FamilyName { get; private set; }

            public ProgId(string progId)
            {
                Id = progId ?? "";
                FamilyName = "";
                string xmlPath = System.IO.Path.Combine(new Installation(Id).InstallPath, "xml");
                if (Id == "" || !System.IO.Directory.Exists(xmlPath)) return;
                foreach (string file in System.IO.Directory.GetFiles(xmlPath, "TypeInfo_*.xml"))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    try { doc.Load(file); }
                    catch (System.Xml.XmlException) { continue; }
                    foreach (System.Xml.XmlElement type in doc.GetElementsByTagName("DeviceTypeInfo"))
                        if (string.Equals(type.GetAttribute("ProgId"), Id, System.StringComparison.OrdinalIgnoreCase))
                        {
                            FamilyName = System.IO.Path.GetFileNameWithoutExtension(file).Substring("TypeInfo_".Length);
                            return;
                        }
                }
            }

            public override string ToString()
            {
                return Id;
            }
        }
    }
}
