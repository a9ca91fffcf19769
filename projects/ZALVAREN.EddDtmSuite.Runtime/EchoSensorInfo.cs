/*
 * Holds the sensor's identity, calibration and limit data as strings and writes or reads them in a
 * fixed binary order. Version decides which fields exist in that order, so it must be set before
 * Serialize or DeSerialize. The type checks and fallback limits decode deviceTypeNo through
 * ZalvarenSubDeviceId, while MaxDb, MinVolt and MaxVolt prefer the stored strings once Version is
 * 2 or more. DeSerialize reads the later fields tentatively and rewinds when a value does not fit,
 * so layouts without some fields still load.
 */
using System;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    /// <summary>

    /// This class contains sensor infromation

    /// </summary>

    public class EchoSensorInfo

    {

        /// <summary>
        /// Every string starts empty except spg_offset, which starts at "1.02", and Version starts
        /// at 0.
        /// </summary>
        public EchoSensorInfo()

        {

            this.tag = String.Empty;

            this.serialNumber = String.Empty;

            this.deviceName = String.Empty;

            this.deviceTypeNo = String.Empty;

            this.sensorMeasType = String.Empty;

            this.messgroesse = String.Empty;

			this.spg_offset = "1.02";

			this.min_abgleich = String.Empty;

			this.max_abgleich = String.Empty;

            this.dtmVersion = String.Empty;

            this.max_dB = String.Empty;

            this.min_mV = String.Empty;

            this.max_mV = String.Empty;

            this.deviceVersion = String.Empty;

            this.iVersion = 0;
		}



		public string DeviceType()

		{

            ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(this.deviceTypeNo);

            return vsdi.DeviceTypeNo;

		}



		public bool IsFlex()

		{

			bool bFlex = false;

            ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(this.deviceTypeNo);
            bFlex = vsdi.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex;
			return bFlex;

		}


        /// <summary>
        /// True only for a flex measuring type whose type number is exactly "67".
        /// </summary>
        public bool IsFlex67()
        {

            bool bFlex = false;

            ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(this.deviceTypeNo);
            bFlex = vsdi.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex;
            if (bFlex)
                bFlex = vsdi.DeviceTypeNo == "67";
            return bFlex;

        }


        /// <summary>
        /// True only for a flex measuring type whose platform text is "P3".
        /// </summary>
        public bool IsFlexP3()
        {

            bool bFlex = false;

            ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(this.deviceTypeNo);
            bFlex = vsdi.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex;
            if (bFlex)
                bFlex = vsdi.Plattform == "P3";
            return bFlex;

        }

        public bool IsPuls()

        {

            bool bPuls = false;

            ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(this.deviceTypeNo);
            bPuls = vsdi.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls;
            return bPuls;

        }



        public bool IsFmcw()

        {

            bool bFmcw = false;

            ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(this.deviceTypeNo);
            bFmcw = vsdi.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw;
            return bFmcw;

        }

        public bool IsSon()

        {
            bool bSon = false;

            // Reads the DeviceTypeNo property, which returns the same field the other checks use.
            ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(DeviceTypeNo);
            bSon = vsdi.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son;
            return bSon;

        }


        public double MaxDb

        {

            get
            {

                // A stored value wins from Version 2 on, for example "140" gives 140.
                if (this.iVersion >= 2 && this.Max_dB != String.Empty)

                    return DtmMethodsBase.DoubleParse(this.Max_dB);



                // Fallbacks: son types 64 to 66 give 180 and other son types 150; puls types 61,
                // 62, 63, 67 and 68 give 150 and other puls types 120; fmcw gives 150; any other
                // type, or no type number, gives 120.
                double maxDb = 120;

                ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(this.deviceTypeNo);
                if (vsdi.DeviceTypeNo != null)
                {
                    if (vsdi.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son)
                    {
                        switch (DtmMethodsBase.IntParse(vsdi.DeviceTypeNo))
                        {
                            case 64:
                            case 65:
                            case 66:
                                maxDb = 180;
                                break;

                            case 61:
                            case 62:
                            case 63:
                            default:
                                maxDb = 150;
                                break;
                        }
                    }
                    if (vsdi.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls)
                    {

                        switch (DtmMethodsBase.IntParse(vsdi.DeviceTypeNo))
                        {

                            case 61:
                            case 62:
                            case 63:
                            case 67:
                            case 68:
                                maxDb = 150;
                                break;

                            default:
                                maxDb = 120;
                                break;

                        }

                    }

                    if (vsdi.MeasType == ZalvarenSubDeviceId.MeasuringTypes.fmcw)
                        maxDb = 150;
                }


                return maxDb;
            }}



        public double MinVolt

        {

            get
            {
                // Stored as millivolts and returned as volts, so "-800" gives -0.8.
                if (this.iVersion >= 2 && this.min_mV != String.Empty)

                    return DtmMethodsBase.DoubleParse(this.min_mV) / 1000.0;







				// Without a stored value, type numbers starting with "5" give -1.0 and all others,
				// or none, give -0.8.
				ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(this.deviceTypeNo);
				if (vsdi.DeviceTypeNo != null)
					if (vsdi.DeviceTypeNo.StartsWith("5"))
						return -1.0;
					else
						return -0.8;
				else
					return -0.8;


			}

        }



        public double MaxVolt

        {
            get
            {

				if (this.iVersion >= 2 && this.max_mV != String.Empty)

					return DtmMethodsBase.DoubleParse(this.max_mV) / 1000.0;







				// The same rule as MinVolt: type numbers starting with "5" give 2.0, others give
				// 1.6.
				ZalvarenSubDeviceId vsdi = new ZalvarenSubDeviceId(this.deviceTypeNo);
				if (vsdi.DeviceTypeNo != null)
					if (vsdi.DeviceTypeNo.StartsWith("5"))
						return 2.0;
					else
						return 1.6;
				else
					return 1.6;
			}

        }



        public bool HasValidVesselHeightAddRange

        {
            get
            {

                if (this.deviceVersion == String.Empty)

                    return false;



                // Splits on both '.' and '/'; text over 15 characters or with fewer than 2 or more
                // than 4 parts gives false.
                string[] versionInfo = deviceVersion.Split('.', '/');



                if (this.deviceVersion.Length <= 15 && versionInfo.Length >= 2 && versionInfo.Length <= 4)
                {

                    int v1 = DtmMethodsBase.IntParse(versionInfo[0]);
                    int v2 = DtmMethodsBase.IntParse(versionInfo[1]);



                    // Needs version 4.4 or later: "5.0" gives true, "4.03.2" gives 4 and 3 and so
                    // false.
                    if ((v1 == 4 && v2 >= 4) || (v1 > 4))
                        return true;

                }
                return false;
            }

        }



        /// <summary>
        /// Writes in the order DeSerialize expects; the stream stays open. A null string field
        /// makes BinaryWriter.Write throw, so setters should not be given null.
        /// </summary>
        public bool Serialize(FileStream stm)

        {



            BinaryWriter bw = new BinaryWriter(stm);

            bw.Write(this.tag);

            bw.Write(this.serialNumber);

            bw.Write(this.deviceName);

            bw.Write(this.deviceTypeNo);

            bw.Write(this.sensorMeasType);

            bw.Write(this.spg_offset);

            bw.Write(this.min_abgleich);

            bw.Write(this.max_abgleich);

            // From Version 2 on the three limit strings sit between max_abgleich and dtmVersion.
            if (this.iVersion >= 2)

            {

                bw.Write(this.max_dB);

                bw.Write(this.min_mV);

                bw.Write(this.max_mV);

            }

            bw.Write(this.dtmVersion);

			// An empty deviceVersion is left out, which the reader accepts because it rewinds when
			// this read fails or does not fit.
			if (this.iVersion >= 4 && this.deviceVersion != String.Empty)

                bw.Write(this.deviceVersion);

            return true;

        }



        public bool DeSerialize(FileStream stm)

        {



            BinaryReader br = new BinaryReader(stm);



            // These five reads are outside the try, so a short or broken stream throws from here
            // to the caller.
            this.tag = br.ReadString();

            this.serialNumber = br.ReadString();

            this.deviceName = br.ReadString();

            this.deviceTypeNo = br.ReadString();

            this.sensorMeasType = br.ReadString();
            // pos always marks the start of the latest tentative read, for the rewinds below and
            // for the catch.
            long pos = br.BaseStream.Position;

            try
            {
                this.spg_offset = br.ReadString();
                // Before Version 5, an offset that parses to 0 is taken as the next field: the
                // stream rewinds so min_abgleich reads it, and the offset falls back to "1.02".
                if (DtmMethodsBase.DoubleParse(this.spg_offset) == 0 && this.iVersion < 5)
                {
                    br.BaseStream.Seek(pos, SeekOrigin.Begin);
                    this.spg_offset = "1.02";
                }
                {

                    pos = br.BaseStream.Position;

                    this.min_abgleich = br.ReadString();

                    this.max_abgleich = br.ReadString();

                    // Non-empty text other than "0" that still parses to 0 is taken as not
                    // belonging here; the stream rewinds and both values become "0".
                    if ((this.min_abgleich != "0" && this.min_abgleich != "" && DtmMethodsBase.DoubleParse(this.min_abgleich) == 0) ||

                        (this.max_abgleich != "0" && this.max_abgleich != "" && DtmMethodsBase.DoubleParse(this.max_abgleich) == 0))
                    {

                        br.BaseStream.Seek(pos, SeekOrigin.Begin);

                        this.min_abgleich = "0";

                        this.max_abgleich = "0";

                    }



                    if (this.iVersion >= 2)

                    {

                        this.max_dB = br.ReadString();

                        this.min_mV = br.ReadString();

                        this.max_mV = br.ReadString(); ;

                    }


                    pos = br.BaseStream.Position;
                    this.dtmVersion = br.ReadString();
                    string[] versionInfo = dtmVersion.Split('.');

 

                    if (this.dtmVersion != "" && (this.dtmVersion.Length > 15 || versionInfo.Length < 2 || versionInfo.Length > 4))
                    {

                        if (this.dtmVersion != "") br.BaseStream.Seek(pos, SeekOrigin.Begin);

                        this.dtmVersion = "";

                    }

                    else if (this.iVersion >= 4)
                    {

                        pos = br.BaseStream.Position;
                        try
                        {

                            this.deviceVersion = br.ReadString();
                            string[] versionInfo2 = deviceVersion.Split('.', '/');


                            if (this.deviceVersion.Length > 15 || versionInfo2.Length < 2 || versionInfo2.Length > 4)
                            {

                                br.BaseStream.Seek(pos, SeekOrigin.Begin);

                                this.deviceVersion = String.Empty;

                            }
                        }
                        catch
                        {

                            // A missing deviceVersion, for example an end-of-stream exception,
                            // only rewinds, and deviceVersion keeps its earlier value.
                            br.BaseStream.Seek(pos, SeekOrigin.Begin);

                        }


                    }
                }

			}

			catch

			{



				// Any failure after the first five fields rewinds to the latest tentative read and
				// resets the calibration and limit fields, but keeps dtmVersion as read; the
				// method still returns true.
				br.BaseStream.Seek(pos, SeekOrigin.Begin);



				if (DtmMethodsBase.DoubleParse(this.spg_offset) == 0)

					this.Spg_offset = "1.02";



				this.min_abgleich = "0";

				this.max_abgleich = "0";

		        this.max_dB = String.Empty;

        		this.min_mV = String.Empty;

				this.max_mV = String.Empty;



            }

            return true;

        }



        /// <summary>
        /// Set before Serialize or DeSerialize; 2 adds the limit fields, 4 allows deviceVersion,
        /// and from 5 a zero offset is kept.
        /// </summary>
        public int Version

        {

            get { return this.iVersion; }

            set   { this.iVersion = value; }

        }



        public string Tag

        {

            get { return this.tag; }

            set { this.tag = value; }

        }



        public string SerialNumber

        {

            get { return this.serialNumber; }

            set { this.serialNumber = value; }

        }



        public string DeviceName

        {

            get { return this.deviceName; }

            set { this.deviceName = value; }

        }



        public string DeviceTypeNo

        {

            get { return this.deviceTypeNo; }

            set { this.deviceTypeNo = value; }

        }



        public string SensorMeasType

        {

            get { return this.sensorMeasType; }

            set { this.sensorMeasType = value; }

        }



        public string Min_abgleich

        {

            get { return this.min_abgleich; }

            set { this.min_abgleich = value; }

        }



        public string Max_abgleich

        {

            get { return this.max_abgleich; }

            set { this.max_abgleich = value; }

        }



        public string Messgroesse

        {

            get { return this.messgroesse; }

            set { this.messgroesse = value; }

        }



        public string Spg_offset

        {

            get { return this.spg_offset; }

            set { this.spg_offset = value; }

        }



        public string DtmVersion

        {

            get { return this.dtmVersion; }

            set { this.dtmVersion = value; }

        }



        public string Max_dB

        {

            get { return this.max_dB; ; }

            set { this.max_dB = value; }

        }



        public string Min_mV

        {

            get { return this.min_mV; ; }

            set { this.min_mV = value; }

        }



        public string Max_mV

        {

            get { return this.max_mV; ; }

            set { this.max_mV = value; }

        }

        public string DeviceVersion

        {
            get { return this.deviceVersion; ; }
            set { this.deviceVersion = value; }

        }
        private string tag;



		private string serialNumber;



		private string deviceName;



		private string deviceTypeNo;



		private string sensorMeasType;



		private string min_abgleich;



		private string max_abgleich;



		/// <summary>
		/// Not part of the binary layout, so it is lost in a write and read round trip.
		/// </summary>
		private string messgroesse;



		private string spg_offset;



        private string dtmVersion;



        private string max_dB;



        /// <summary>
        /// Held in millivolts; MinVolt and MaxVolt divide by 1000.
        /// </summary>
        private string min_mV;



        private string max_mV;

        /// <summary>
        /// Written and read only from Version 4 on; HasValidVesselHeightAddRange decides from it.
        /// </summary>
        private string deviceVersion;


        private int iVersion;

    }
}
