using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using static ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// Navigation for the Hardwarexchange assistent
	/// </summary>
	public class HwExNavigator : AssiNavigator
	{
		/// <summary>
		/// Determines which restore mode was selected
		/// </summary>
        public enum Modes
		{
			/// <summary>
			/// automatic internet download
			/// </summary>
			internet,
			/// <summary>
			/// Download over DTM "own" file
			/// </summary>
			file,
			/// <summary>
			/// Manuel selection
			/// </summary>
			manual,
			/// <summary>
			/// Manuel selection of device of other measurement type
			/// </summary>
            expert
		}

		/// <summary>
		/// Determines which restoremode was selected
		/// </summary>
		public enum RestoreModes
		{
			/// <summary>
			/// Download to device with DTM
			/// </summary>
			dtm,
			/// <summary>
			/// Download to device with a given service file
			/// </summary>
			file,
			/// <summary>
			/// Download without service file
			/// </summary>
			none
		}

		/// <summary>
		/// Current mode of assistent
		/// </summary>
        public HwExNavigator.Modes Mode;
        public HwExNavigator.RestoreModes RestoreMode;
		/// <summary>
		/// Serialnumber of device
		/// </summary>
        public string SerialNumber;
        public bool SaveSpecialParameters;
        public bool SaveFalseSignals;
		/// <summary>
		/// Backupdata of device
		/// </summary>
        public string DevDataBackup;
		/// <summary>
		/// Data of online xml
		/// </summary>
        public string OnlineXmlData;
		/// <summary>
		/// db Data of xmlfilename
		/// </summary>
        public string FileXmlData;
		/// <summary>
		/// Type of DTM selected
		/// </summary>
        public string DtmSubDevTypeId;
		/// <summary>
		/// Type of Device selected
		/// </summary>
        public string DeviceSubDevTypeId;
		/// <summary>
		/// Name of device
		/// </summary>
		public string DeviceName;
		/// <summary>
		/// Version of device
		/// </summary>
        public int DeviceVersion;
		/// <summary>
		/// Identdata of device
		/// </summary>
        public CsrHwExchange.DeviceIdentData IdentData;

		private TextProvider dictionary;
        private DtmContext context;
        private DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes measType;

		/// <summary>
		/// Navigation for the Hardwarexchange assistent
		/// </summary>
		/// <param name="assiData">Datastructure with methodparam -> Arg</param>
		/// <param name="assistentType">Type of assistent</param>
        public HwExNavigator(DtmMethodArgument assiData, string assistentType)
            : base(assiData, assistentType)
        {
            DtmMethodArgument Arg = assiData;
            this.DevDataBackup = "";
            this.dictionary = Arg.Dictionary;
            this.IdentData = null;
            this.context = Arg.Context;
            this.DtmSubDevTypeId = Arg.Context.DeviceTypeId;
            this.DeviceSubDevTypeId = "";
            this.downloadRequest = DownloadRequestMode.no;
            // The backup is only taken when both DeviceName and Serialnumber are valid. Otherwise
            // DevDataBackup stays "".
            if (Arg.Variables.GetVariable("DeviceName").Status == InstanceDataStatusTypes.allDataLoaded && Arg.Variables.GetVariable("Serialnumber").Status == InstanceDataStatusTypes.allDataLoaded)
                this.DevDataBackup = Arg.Variables.Serialize();
        }
		/// <summary>
		/// Set the context
		/// </summary>
		/// <param name="context"></param>
		public void SetContext(DtmContext context)
		{
            this.context = context;
		}

		/// <summary>
		/// Set the measurementtype
		/// </summary>
        public ZalvarenSubDeviceId.MeasuringTypes MeasType
        {
			set
			{
                this.measType = value;
			}
            get
            {
                return this.measType;
            }
        }

		/// <summary>
		/// Get first step of assistent
		/// </summary>
		/// <param name="assiData">Datastructure with methodparam</param>
		/// <returns>Step</returns>
		protected override AssiStep getFirstStep(object assiData)
		{
			DtmMethodArgument Arg = assiData as DtmMethodArgument;
			AssiStep step = null;

			// Label defines Name and group for this step
			// Name used for navagation in several methods
			// Group is used for progress description from left to right
			this.labelId = "";
            // Numbering starts at 1. Each following step takes the current No + 1.
            step = new AssiStep("intro", 1, "");

			return step;
		}

		/// <summary>
		/// Get next step of assistent
		/// </summary>
		/// <param name="assiData">Datastructure with methodparam</param>
		/// <returns>Step</returns>
		protected override AssiStep getNextStep(object assiData)
		{
            DtmMethodArgument Arg = assiData as DtmMethodArgument;
			AssiStep step = null;

			// Label defines Name and group for this step
			// Name used for navagation in several methods
			// Group is used for progress description from left to right

            switch (this.CurrentStep.Name)
            {
				#region intro

                case "intro":

                step = new AssiStep("selection", this.CurrentStep.No + 1, "");
                break;

				#endregion

				#region selection

                case "selection":

                switch (this.Mode)
                {
                    case Modes.internet:
                        step = new AssiStep("inet", this.CurrentStep.No + 1, "");
                        break;
                    case Modes.file:
                        step = new AssiStep("file", this.CurrentStep.No + 1, "");
                        break;
                    case Modes.manual:
                        step = new AssiStep("manual", this.CurrentStep.No + 1, "");
                        break;
                    case Modes.expert:
                        // Expert mode shares the "manual" step. It differs from manual only
                        // through Mode, for example in ModeText.
                        step = new AssiStep("manual", this.CurrentStep.No + 1, "");
                        break;
                }
                break;

				#endregion

				#region inet

                case "inet":

                // The internet path always continues through the "file" step, so it has one more
                // step than the file path.
                step = new AssiStep("file", this.CurrentStep.No + 1, "");

                break;

				#endregion

				#region file
                case "file":
				case "manual":

                // Both the file and the manual paths join here at the restore step.
                step = new AssiStep("restore", this.CurrentStep.No + 1, "");
                break;

				#endregion

				#region restore

				case "restore":

                switch (this.RestoreMode)
                {
                    case RestoreModes.dtm:
                        step = new AssiStep("final", this.CurrentStep.No + 1, "");
                        // Restoring with the DTM skips the fileRestore and noRestore steps and
                        // ends right away.
                        step.LastStep = true;
                        break;
                    case RestoreModes.file:
                        step = new AssiStep("fileRestore", this.CurrentStep.No + 1, "");
                       break;
                    case RestoreModes.none:
                        step = new AssiStep("noRestore", this.CurrentStep.No + 1, "");
                        break;
                }
                break;

				#endregion

				#region fileRestore
                case "fileRestore":

                step = new AssiStep("final", this.CurrentStep.No + 1, "");
                step.LastStep = true;
                break;
				#endregion

				#region noRestore
                case "noRestore":

                step = new AssiStep("final", this.CurrentStep.No + 1, "");
                step.LastStep = true;
                break;
				#endregion

            }

			// Returns null for step names not handled above, including "final".
			return step;
		}

		/// <summary>
		/// Get max steps shown in progressbar
		/// </summary>
		protected override int MaxSteps
		{
			get
			{
				return 3;
			}
		}

		/// <summary>
		/// Get control for current step
		/// </summary>
		/// <returns>current control</returns>
		public override IPageInterface getPageControl()
		{
            switch (this.CurrentStep.Name)
            {
                case "intro":
                    return new IntroPage();
                case "selection":
                    return new SelectionPage();
                case "inet":
                    return new InternetPage();
                case "file":
                    return new FilePage();
                case "manual":
                    // The page choice depends on DeviceSubDevTypeId. An empty id gives ManualPage.
                    if (this.IsP3Device())
                        return new ManualPageP3();
                    else
                        return new ManualPage();
                case "restore":
                    return new RestoreDataPage();
                case "noRestore":
                    return new NoDownloadPage();
                case "fileRestore":
                    return new DtmFilePage(); 
                case "final":
                    return new FinalPage();
            }
			// Unknown step names get no page.
			return null;
		}

		/// <summary>
		/// Get readable text of the selected mode
		/// </summary>
		public string ModeText
		{
            get
            {
                string text = "";
                switch (this.Mode)
                {
                    case Modes.internet:
                            // The label-based texts are used only for the device type id checked
                            // in IsDeviceLabelVisible.
                            if (IsDeviceLabelVisible())
                                text = dictionary.Text("userB_sId_140428_093759"); //Gerät anhand der Messtellenbezeichnung suchen
                            else
                                text = dictionary.Text("userA_sId_301"); //Automatischer Download aus dem Internet
                        break;
                    case Modes.file:
                            if (IsDeviceLabelVisible())
                                text = dictionary.Text("userB_sId_140428_093850");
                            else
                                text = dictionary.Text("userA_sId_303"); //Download über DTM-eigene Datei
                        break;
                    case Modes.manual:
                        if (IsDeviceLabelVisible())
                            text = dictionary.Text("userB_sId_140428_093929"); //Download über manuelle Gerätewahl
                        else
                            text = dictionary.Text("userA_sId_302"); //Falls Sie möglichst viele volldeskriptierte Gerätetypen verwenden möchten sollten Sie anstatt des automatischen Downloads aus dem Internet auch über die manuelle Wahl versuchen,
                        break;
                    case Modes.expert:
                        if (IsDeviceLabelVisible())
                            text = dictionary.Text("userB_sId_140428_095824"); //Diese Auswahl muss nicht dem „alten“ Gerät entsprechen
                        else
                            text = dictionary.Text("userA_sId_370"); //Diese Auswahl muss nicht dem „alten“ Gerät entsprechen
                        break;
                }
                return text;
            }
		}

        public bool IsDeviceLabelVisible()
        {
            if (this.context.DeviceTypeId == "160820")
                return true;
            else
                return false;
        }

        public bool IsP3Device()
        {
            // An empty id returns false without being parsed into a ZalvarenSubDeviceId.
            if (this.DeviceSubDevTypeId == "")
                return false;

            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(this.DeviceSubDevTypeId);
            return subDevId.Plattform == "P3";
        }

        public bool IsP3CalibrationDevice()
        {
            // An empty id returns false without being parsed.
            if (this.DeviceSubDevTypeId == "")
                return false;

            ZalvarenSubDeviceId subDevId = new ZalvarenSubDeviceId(this.DeviceSubDevTypeId);
            // Both conditions must hold: platform "P3" and measuring type Pressure.
            if (subDevId.Plattform == "P3" && subDevId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Converts the device type id to the SubDevice-ID
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public int GetSubDeviceIdForP3DeviceType(int deviceId)
        {
            int subDevId = 0;

            // IdentData must be set before this call. The result stays 0 when busType is not 1, 2
            // or 3, or when deviceId is not listed for that bus type.
            if (this.IdentData.busType == 0x0001)
            {
                switch (deviceId)
                {
                    case 25308: subDevId = 11161; break;
                    case 25307: subDevId = 11162; break;
                    case 25306: subDevId = 11163; break;
                    case 25305: subDevId = 11165; break;
                    case 25304: subDevId = 11166; break;
                    case 25303: subDevId = 11167; break;
                    case 25302: subDevId = 11168; break;
                    case 25286: subDevId = 11172; break;
                    default:
                        break;
                }
            }

            if (this.IdentData.busType == 0x0002)
            {
                switch (deviceId)
                {
                    // Bus types 2 and 3 map the same device ids and differ only in the leading
                    // digits of the result. For example, 3070 gives 12163 on bus type 2 and 14163
                    // on bus type 3.
                    case 3068: subDevId = 12161; break;
                    case 3069: subDevId = 12162; break;
                    case 3070: subDevId = 12163; break;
                    case 3071: subDevId = 12165; break;
                    case 3072: subDevId = 12166; break;
                    case 3073: subDevId = 12167; break;
                    case 3074: subDevId = 12168; break;
                    case 3292: subDevId = 12172; break;
                    default:
                        break;
                }
            }

            if (this.IdentData.busType == 0x0003)
            {
                switch (deviceId)
                {
                    case 3068: subDevId = 14161; break;
                    case 3069: subDevId = 14162; break;
                    case 3070: subDevId = 14163; break;
                    case 3071: subDevId = 14165; break;
                    case 3072: subDevId = 14166; break;
                    case 3073: subDevId = 14167; break;
                    case 3074: subDevId = 14168; break;
                    case 3292: subDevId = 14172; break;
                    default:
                        break;
                }
            }

            return subDevId;
        }

        /// <summary>
        /// Convert ServiceFile
        /// </summary>
        /// <param name="xmlDocP2">xml as string</param>
        /// <param name="xmlDocP3">xml as string</param>
        public bool ConvertServiceXml(string xmlDocP2, ref string xmlDocP3)
        {
            FdtXmlDocument p2doc = new FdtXmlDocument(xmlDocP2);
            XmlDocument p3doc = new XmlDocument();
            p3doc.LoadXml(xmlDocP3);
            // Returns false and leaves xmlDocP3 unchanged when the P3 document has no Device.
            // xmlDocP3 is only overwritten at the end, after a successful conversion.
            if (p3doc.SelectSingleNode("ServiceDTM3/Devices/Device") == null)
                return false;

            //search for the device with the highest DTM version (P3 version doesn't matter)
            FdtXmlElement xDevice = null;
            // This is only the starting reference for the search below. The P3 device's own
            // version plays no part in choosing the P2 source.
            DeviceVersionInfo refVersion = new DeviceVersionInfo((byte)0x00, (byte)0x00, (byte)0x00);
            foreach (FdtXmlElement xItem in p2doc.SelectSingleElement("x:ServiceDTM").SelectElements("x:Devices/x:Device"))
            {
                //P2 uses a DTM version like "1.0.0", P3 works with the composite (MMmppBB)
                string[] vp = xItem.GetAttribute("version").Split('.');
                DeviceVersionInfo version = new DeviceVersionInfo(byte.Parse(vp[0]), byte.Parse(vp[1]), byte.Parse(vp[2])); //P2
                // Uses >= so that, among devices with equal composite versions, the later one in
                // the P2 file wins. Because refVersion starts at 0.0.0, the first device whose
                // composite is at least zero is always taken, and each later one replaces it if it
                // is not lower.
                if (version.Composite >= refVersion.Composite)
                {
                    refVersion = new DeviceVersionInfo(version.Composite);
                    xDevice = xItem;
                }
            }
            // The P2 file has no Device entries, so there is nothing to convert. xmlDocP3 stays as
            // passed in.
            if (xDevice == null)
                return false;

            ArrayList notTransferableParameter = new ArrayList();

            HwExchangeP2P3Converter.BusTypes mediaType = HwExchangeP2P3Converter.BusTypes.HART;
            XmlAttribute xAttribute = p3doc.SelectSingleNode("ServiceDTM3/Devices/Device").Attributes.GetNamedItem("fieldbusType") as XmlAttribute;
            // When fieldbusType is missing, the HART default above is used. When it is present it
            // must be numeric, otherwise int.Parse throws FormatException.
            if (xAttribute != null)
                //if the convertion is called in an ol-session the xml comes from the devices and the busType is defined.
                mediaType = (HwExchangeP2P3Converter.BusTypes)int.Parse(xAttribute.Value);

            //set no hwbackup parameters to hidden to prevent its import
            foreach (XmlElement xParam in p3doc.SelectNodes("ServiceDTM3/Devices/Device/Parameter"))
            {
                // A parameter stays visible only if mandatoryDownload exists and equals "1". If
                // the attribute exists with another value, hidden is first set to "0" and then
                // overwritten with "1" below.
                bool mandatoryDl = false;
                if (xParam.Attributes.GetNamedItem("mandatoryDownload") != null)
                {
                    mandatoryDl = xParam.GetAttribute("mandatoryDownload") == "1";
                    xParam.SetAttribute("hidden", "0");
                }

                if (!mandatoryDl)
                    xParam.SetAttribute("hidden", "1");
            }

            // import all parameter
            HwExchangeP2P3Converter converter = new HwExchangeP2P3Converter(mediaType);

            // The converter fills notTransferableParameter. The "-Offset" check below relies on
            // it, so this call must come first.
            converter.ConvertParameters(p3doc, xDevice, notTransferableParameter);

            // Called after the parameter conversion so that order text handling works on the
            // already converted P3 document.
            this.importOrderText(p3doc, xDevice);

            // special actions for Hybrid devices. The 03hex differences P1 up to 10 are available but not in P2 , so delete the P3 offset directory
            //P2 transfomed all P1-10 parameters from the P2 to P3 online data even if parameter are not in P3 service file xml
            //this is not helpful in a DTM, so delete all P3 elements which are not descripted in the P3 ServiceDTM.xml

            if (notTransferableParameter.Contains("-Offset"))
            {
                // Only the Offset sequence is hidden. It is not removed, so it stays in the XML
                // written back below.
                XmlElement xNode = p3doc.SelectSingleNode("ServiceDTM3/Devices/Device/Sequence[@sequenceType=\"Offset\"]") as XmlElement;
                if (xNode != null)
                    xNode.SetAttribute("hidden", "1");
            }


            xmlDocP3 = p3doc.OuterXml;

            return true;
        }

        /// <summary>
        /// Convert the order text from P2 to P3
        /// </summary>
        private void importOrderText(XmlDocument docP3, FdtXmlElement devP2)
        {
            // The cast to P3Functions requires that the context's function namespace yields
            // P3Functions. Otherwise it throws InvalidCastException.
            P3Functions p3func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
            string strOrderText = "";
            // Both arrays have MaxOrderTextRows entries, and index i in the name array pairs with
            // index i in the value array.
            string[] lstOrderTextName = new string[p3func.MaxOrderTextRows];
            string[] lstOrderTextValue = new string[p3func.MaxOrderTextRows];

            // Runs before the order text pointer and table are added at the end of this method.
            p3func.DeleteOrderText(docP3);

            // order text
            for (int index = 0; index < p3func.MaxOrderTextRows; index++)
            {
                // Every row starts with one space. A row with no P2 parts is therefore " ", and
                // parts "AB" and "C" give " ABC".
                strOrderText = " ";
                // A row holds at most 100 parts. Reading stops at the first missing part index, so
                // anything after a gap is ignored.
                for (int px = 0; px < 100; px++)
                {
                    // P2 order text is addressed as E116.I(row;0;part) for names and
                    // E116.I(row;1;part) for values. For example, row 3, part 7 is
                    // "E116.I(3;0;7)".
                    FdtXmlElement xAscii = HwExchangeP2P3Converter.FindP2Parameter(devP2, String.Format("E116.I({0};0;{1})", index.ToString(), px));
                    if (xAscii == null)
                        break;

                    strOrderText += xAscii.GetAttribute("value");
                }
                lstOrderTextName[index] = strOrderText;
            }
            for (int index = 0; index < p3func.MaxOrderTextRows; index++)
            {
                strOrderText = " ";
                for (int px = 0; px < 100; px++)
                {
                    FdtXmlElement xAscii = HwExchangeP2P3Converter.FindP2Parameter(devP2, String.Format("E116.I({0};1;{1})", index.ToString(), px));
                    if (xAscii == null)
                        break;

                    strOrderText += xAscii.GetAttribute("value");
                }
                lstOrderTextValue[index] = strOrderText;
            }

            // The pointer is added before the table it belongs to.
            p3func.AddOrderTextPointer(docP3, this.measType);

            //For online- and device comparision it is necessary to have an empty Order Text Table, so set just the first line to 'Not available'
            if (lstOrderTextName[0] == "")
                lstOrderTextName[0] = "Not available!";
            p3func.AddOrderTextTable(docP3, lstOrderTextName, lstOrderTextValue, this.measType);

        }

        /// <summary>
        /// Delete P3 Order Text parameters (P3-id 01 - 10)
        /// The manufactures Order Text cannot be imported in the P3 BASE XML, therefore the PartialOrderTextName and PartialOrderTextValue of the DTM are 'Not available'
        /// </summary>
        public void DeleteOrderText(XmlDocument docP3)
        {
            XmlNode orderTextsOld = null;

            // delete all old parameters first
            XmlNode xDevice = docP3.SelectSingleNode("ServiceDTM3/Devices/Device");
            // SelectSingleNode returns only the first match, so the loop removes OrderText
            // children one by one until none is left.
            do
            {
                orderTextsOld = xDevice.SelectSingleNode("OrderText");
                if (orderTextsOld != null)
                    xDevice.RemoveChild(orderTextsOld);

            } while (orderTextsOld != null);

            P3Functions p3func = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);

            // The pointer goes in before the rows that follow.
            p3func.AddOrderTextPointer(docP3, this.measType);

            // Name row 0 holds "Not available!", rows 1 to MaxOrderTextRows-2 hold " ", and row 19
            // holds "". With MaxOrderTextRows of 20 this covers rows 0, 1 to 18, and 19.
            p3func.AddOrderText(docP3, "PartialNameOrderText", 0, "Not available!", this.measType);
            for (int index = 1; index < p3func.MaxOrderTextRows - 1; index++)
                p3func.AddOrderText(docP3, "PartialNameOrderText", index, " ", this.measType);
            p3func.AddOrderText(docP3, "PartialNameOrderText", 19, "", this.measType);

            // Value rows 0 to MaxOrderTextRows-2 get " " and row 19 gets "". With 20 rows that is
            // 0 to 18 plus 19.
            for (int index = 0; index < p3func.MaxOrderTextRows - 1; index++)
                p3func.AddOrderText(docP3, "PartialValueOrderText", index, " ", this.measType);
            p3func.AddOrderText(docP3, "PartialValueOrderText", 19, "", this.measType);
        }

    }
}
