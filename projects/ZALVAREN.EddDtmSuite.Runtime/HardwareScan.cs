/*
 * Turns the identification data found for one device during a hardware scan into an FDT
 * scan-identification XML document. It hands that document to the calling frame through the scan
 * events callback. CheckResult takes one of three identification records (VVO, HART or PROFIBUS
 * PA), picks the matching schema namespaces and bus category, and adds one child element per
 * field. When no record is given, sendErrorResponse builds the same outer structure with no device
 * entry. Both paths reply under the invokeId given to the constructor and mark the result as
 * final. When a record is flagged as spare electronics, fixed type identifiers replace the
 * record's own ones.
 */
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;

// ReSharper disable once CheckNamespace
namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// Holds the invoke id of one scan request and the DTM context whose container receives the
  /// answer; invokeId is fixed at construction, so one instance answers for one request id.
  /// </summary>
  internal class HardwareScan
  {
    /// <summary>
    /// Identifier passed with the scan request and echoed back as the first argument of
    /// OnScanHardwareResponse in both reply paths.
    /// </summary>
    private string invokeId;
    /// <summary>
    /// Supplies SpecificFunctionContext.FdtContainer, which is cast to the scan events interface
    /// each time a reply is sent rather than once here.
    /// </summary>
    private DtmContext context;

    public HardwareScan(string invokeId, DtmContext context)
    {
      this.invokeId = invokeId;
      this.context = context;
    }

    /// <summary>
    /// Identification of a device found on a VVO bus; the defaults describe an I2C device selected
    /// by address, and unset text fields reach the XML as empty strings.
    /// </summary>
    internal class VvoScanIdent
    {
      public int ManufacturerIdentificationCode;
      public int Address = 0;
      /// <summary>
      /// Besides being written as busType, this picks the substitute DTM type id when
      /// SpareElectronics is set: HART, PB and FF have their own values, and any other value,
      /// including this default, gets the HART one.
      /// </summary>
      public string BusType = "I2C";
      public string DeviceTypeID = "";
      public string DtmTypeID = "";
      public string Tag = "";
      public string SerialNumber = "";
      public string DeviceName = "";
      public string Selector = "address";
      /// <summary>
      /// When true, CheckResult writes a fixed DTM type id chosen by BusType instead of DtmTypeID.
      /// </summary>
      public bool SpareElectronics = false;
    }

    /// <summary>
    /// Identification of a HART device; numeric fields are written with ToString, so they appear as
    /// decimal text in the XML.
    /// </summary>
    internal class HartScanIdent
    {
      public int ShortAddress;
      public int UniversalCommandRevisionLevel;
      public int ManufacturerIdentificationCode;
      public int DeviceTypeID;
      /// <summary>
      /// Emitted inside the IdSerialNumber element as the deviceID attribute.
      /// </summary>
      public int DeviceID;
      public int DeviceCommandRevisionLevel;
      public int DeviceFlag;
      public string SoftwareRevision = "";
      public string HardwareRevision = "";
      public string ShortTag = "";
      public string SerialNumber = "";
      public string SubDeviceType = "";
      /// <summary>
      /// When true, both the device type id and the manufacturer specific extension are replaced by
      /// the fixed text 91000.
      /// </summary>
      public bool SpareElectronics = false;
    }

    /// <summary>
    /// Identification of a PROFIBUS PA device; every field except Address is already a string and
    /// is copied into the XML as it is.
    /// </summary>
    internal class PbScanIdent
    {
      public int Address;
      public string TypeID = "";
      public string SoftwareRevisionPA = "";
      public string HardwareRevisionPA = "";
      public string ProfileRevisionPA = "";
      public string Device_man_id = "";
      public string Device_id = "";
      public string ProfileSpecificTypePA = "";
      public string SerialNumber = "";
      public string Tag = "";
      public string  SubDeviceType = "";
      /// <summary>
      /// When true, identNumber and the manufacturer specific extension are both replaced by 92000.
      /// </summary>
      public bool SpareElectronics = false;
    }


    /// <summary>
    /// Builds and sends the scan answer for one device; the runtime type of info decides the schema
    /// and bus category, and busType is only consulted when info is null.
    /// </summary>
    public void CheckResult(bool success, object info, string busType)
    {

      // With no record, sendErrorResponse replies for busType with an empty ScanIdentifications
      // element and no device entry.
      if (info == null)
      {
        sendErrorResponse(busType);
      }
      else
      {

        /////////////////////////////////////////////////////////////////////////////////
        // generate Intermediate Answer
        /////////////////////////////////////////////////////////////////////////////////
        SXmlElement documentElement = new SXmlElement("FDT");

        // The three type checks are separate ifs, not else-if; the record classes are unrelated,
        // so at most one branch runs, and a record of any other type leaves a bare FDT element
        // that is still sent below.
        if (info is VvoScanIdent)
        {

          VvoScanIdent vvoScanIdent = info as VvoScanIdent;
          // Prefixes are declared on the root so that the DevScanId, vvoident and fdt names used
          // in the child elements resolve against these schemas.
          documentElement.AddAttribute("xmlns:DevScanId", "x-schema:FDTVVOScanIdentSchema.xml");
          documentElement.AddAttribute("xmlns:vvoident", "x-schema:FDTVVOIdentSchema.xml");
          documentElement.AddAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");

          SXmlElement deviceTagElement = new SXmlElement("DevScanId:ScanIdentifications");
          deviceTagElement.AddAttribute("fdt:busCategory", FdtConst.CatId_VVO);
          deviceTagElement.AddAttribute("resultState", "final");

          // One ScanIdentification element per call; its children appear in the order they are
          // added below.
          SXmlElement scanIdentificationElement = new SXmlElement("DevScanId:ScanIdentification");

          // Each field becomes its own child with a single attribute; the element variable is
          // reused for the next child only after the previous one has been added.
          SXmlElement element = new SXmlElement("DevScanId:IdBusProtocol");
          element.AddAttribute("vvoident:busProtocol", "VVO");
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdBusType");
          element.AddAttribute("vvoident:busType", vvoScanIdent.BusType);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdManufacturer");
          element.AddAttribute("vvoident:manufacturerIdentificationCode", vvoScanIdent.ManufacturerIdentificationCode.ToString());
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdTypeID");
          element.AddAttribute("vvoident:deviceTypeID", vvoScanIdent.DeviceTypeID.ToString());
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdDtmTypeID");

          // Spare electronics get a DTM type id picked by BusType instead of the record's
          // DtmTypeID. Example: SpareElectronics true with BusType "FF" gives 94000; with the
          // default "I2C" the default case gives 91000.
          if (vvoScanIdent.SpareElectronics)
          {
            switch (vvoScanIdent.BusType)
            {
              case "HART":
                element.AddAttribute("vvoident:dtmTypeID", "91000");
                break;
              case "PB":
                element.AddAttribute("vvoident:dtmTypeID", "92000");
                break;
              case "FF":
                element.AddAttribute("vvoident:dtmTypeID", "94000");
                break;
              default:
                element.AddAttribute("vvoident:dtmTypeID", "91000");
                break;
            }
          }
          else
            element.AddAttribute("vvoident:dtmTypeID", vvoScanIdent.DtmTypeID.ToString());

          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdTag");
          element.AddAttribute("vvoident:tag", vvoScanIdent.Tag);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdDeviceName");
          element.AddAttribute("vvoident:deviceName", vvoScanIdent.DeviceName);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdSerialNumber");
          element.AddAttribute("vvoident:serialNumber", vvoScanIdent.SerialNumber);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdSelector");
          element.AddAttribute("vvoident:selector", vvoScanIdent.Selector);
          scanIdentificationElement.AddElement(element);

          deviceTagElement.AddElement(scanIdentificationElement);
          documentElement.AddElement(deviceTagElement);
        }

        if (info is HartScanIdent)
        {
          // info is known to be a HartScanIdent here, so the as cast cannot yield null.
          HartScanIdent hartScanIdent = info as HartScanIdent;
          documentElement.AddAttribute("xmlns:DevScanId", "x-schema:FDTHARTScanIdentSchema.xml");
          documentElement.AddAttribute("xmlns:hartident", "x-schema:FDTHARTIdentSchema.xml");
          documentElement.AddAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");

          SXmlElement deviceTagElement = new SXmlElement("DevScanId:ScanIdentifications");
          deviceTagElement.AddAttribute("fdt:busCategory", FdtConst.CatId_HART);
          deviceTagElement.AddAttribute("resultState", "final");

          SXmlElement scanIdentificationElement = new SXmlElement("DevScanId:ScanIdentification");

          // The short address is emitted first, as the IdAddress element.
          SXmlElement element = new SXmlElement("DevScanId:IdAddress");
          element.AddAttribute("hartident:shortAddress", hartScanIdent.ShortAddress.ToString());
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdBusProtocol");
          element.AddAttribute("hartident:busProtocol", "HART");
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdBusProtocolVersion");
          element.AddAttribute("hartident:universalCommandRevisionLevel", hartScanIdent.UniversalCommandRevisionLevel.ToString());
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdManufacturer");
          element.AddAttribute("hartident:manufacturerIdentificationCode", hartScanIdent.ManufacturerIdentificationCode.ToString());
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdTypeID");

          // For spare electronics the numeric DeviceTypeID is replaced by the text 91000;
          // otherwise the number is written in decimal, e.g. 38 becomes "38".
          if (hartScanIdent.SpareElectronics)
            element.AddAttribute("hartident:deviceTypeID", "91000");
          else
            element.AddAttribute("hartident:deviceTypeID", hartScanIdent.DeviceTypeID.ToString());

          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdSoftwareRevision");
          element.AddAttribute("hartident:softwareRevision", hartScanIdent.SoftwareRevision);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdHardwareRevision");
          element.AddAttribute("hartident:hardwareRevision", hartScanIdent.HardwareRevision);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdTag");
          element.AddAttribute("hartident:tag", hartScanIdent.ShortTag);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdSerialNumber");
          // The serial number element carries DeviceID under the deviceID attribute rather than
          // the SerialNumber field.
          element.AddAttribute("hartident:deviceID", hartScanIdent.DeviceID.ToString());
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:DeviceCommandRevisionLevel");
          element.AddAttribute("hartident:deviceCommandRevisionLevel", hartScanIdent.DeviceCommandRevisionLevel.ToString());
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:DeviceFlag");
          element.AddAttribute("hartident:deviceFlag", hartScanIdent.DeviceFlag.ToString());
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:ManufacturerSpecificExtension");

          // The same substitute 91000 goes into the extension; otherwise SubDeviceType is copied
          // as given, empty by default.
          if (hartScanIdent.SpareElectronics)
            element.AddAttribute("hartident:manufacturerSpecificExtension", "91000");
          else
            element.AddAttribute("hartident:manufacturerSpecificExtension", hartScanIdent.SubDeviceType);

          scanIdentificationElement.AddElement(element);

          deviceTagElement.AddElement(scanIdentificationElement);
          documentElement.AddElement(deviceTagElement);
        }

        if (info is PbScanIdent)
        {
          PbScanIdent pbScanIdent = info as PbScanIdent;
          documentElement.AddAttribute("xmlns:DevScanId", "x-schema:FDTProfibusScanIdentSchema.xml");
          documentElement.AddAttribute("xmlns:profibusident", "x-schema:FDTProfibusIdentSchema.xml");
          documentElement.AddAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");

          SXmlElement deviceTagElement = new SXmlElement("DevScanId:ScanIdentifications");
          // PA devices are reported under the PROFIBUS DPV1 bus category constant.
          deviceTagElement.AddAttribute("fdt:busCategory", FdtConst.CatId_PB_DPV1);
          deviceTagElement.AddAttribute("resultState", "final");

          // The PA variant of the entry element carries configuredState, stating the device is
          // both configured and physically available.
          SXmlElement scanIdentificationElement = new SXmlElement("DevScanId:ScanIdentification_PA");
          scanIdentificationElement.AddAttribute("configuredState", "configuredAndPhysicallyAvailable");

          SXmlElement element = new SXmlElement("DevScanId:IdAddress");
          element.AddAttribute("profibusident:slaveAddress", pbScanIdent.Address.ToString());
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdTypeID");

          // Spare electronics report identNumber 92000 instead of TypeID.
          if (pbScanIdent.SpareElectronics)
            element.AddAttribute("profibusident:identNumber", "92000");
          else
            element.AddAttribute("profibusident:identNumber", pbScanIdent.TypeID);

          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdBusProtocol");
          element.AddAttribute("profibusident:busProtocol", "protocol_PA");
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdSoftwareRevisionPA");
          element.AddAttribute("profibusident:softwareRevisionPA", pbScanIdent.SoftwareRevisionPA);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdHardwareRevisionPA");
          element.AddAttribute("profibusident:hardwareRevisionPA", pbScanIdent.HardwareRevisionPA);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:ProfileRevisionPA");
          element.AddAttribute("profibusident:profileRevisionPA", pbScanIdent.ProfileRevisionPA);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:Device_man_id");
          element.AddAttribute("profibusident:device_man_id", pbScanIdent.Device_man_id);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:Device_id");
          element.AddAttribute("profibusident:device_id", pbScanIdent.Device_id);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:ProfileSpecificTypePA");
          element.AddAttribute("profibusident:profileSpecificTypePA", pbScanIdent.ProfileSpecificTypePA);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdSerialNumber");
          element.AddAttribute("profibusident:serialNumber", pbScanIdent.SerialNumber);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:IdTag");
          element.AddAttribute("profibusident:deviceTAG", pbScanIdent.Tag);
          scanIdentificationElement.AddElement(element);

          element = new SXmlElement("DevScanId:ManufacturerSpecificExtension");

          // Same substitute value as identNumber above.
          if (pbScanIdent.SpareElectronics)
            element.AddAttribute("profibusident:manufacturerSpecificExtension", "92000");
          else
            element.AddAttribute("profibusident:manufacturerSpecificExtension", pbScanIdent.SubDeviceType);


          scanIdentificationElement.AddElement(element);

          deviceTagElement.AddElement(scanIdentificationElement);
          documentElement.AddElement(deviceTagElement);
        }


        /////////////////////////////////////////////////////////////////////////////////
        // send Intermediate Answer to calling FDT Frame or FDT DTM
        /////////////////////////////////////////////////////////////////////////////////
        Jigfdt.Fdt100.IDtmScanEvents events = context.SpecificFunctionContext.FdtContainer as Jigfdt.Fdt100.IDtmScanEvents;

        // The container is asked for the scan events interface at send time; if it does not
        // implement it, the answer is built but never delivered and nothing is reported.
        if (events != null)
        {
          try
          {
            // documentElement.XML is the serialized text of the whole tree; any exception from the
            // callback is caught and discarded, so CheckResult returns normally either way.
            events.OnScanHardwareResponse(invokeId, documentElement.XML);
          }
          catch
          {
          }
        }
      }
    }

    /// <summary>
    /// Sends an answer with the bus category and namespaces of busType but no ScanIdentification
    /// element. busType must be exactly "VVO", "HART" or "PB" (case-sensitive compare); any other
    /// value, for example "FF", produces a bare FDT root with no attributes, which is still sent.
    /// </summary>
    private void sendErrorResponse(string busType)
    {
      SXmlElement documentElement = new SXmlElement("FDT");
      if (busType == "VVO")
      {
        documentElement.AddAttribute("xmlns:DevScanId", "x-schema:FDTVVOScanIdentSchema.xml");
        documentElement.AddAttribute("xmlns:vvoident", "x-schema:FDTVVOIdentSchema.xml");
        documentElement.AddAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");

        SXmlElement deviceTagElement = new SXmlElement("DevScanId:ScanIdentifications");
        deviceTagElement.AddAttribute("fdt:busCategory", FdtConst.CatId_VVO);
        deviceTagElement.AddAttribute("resultState", "final");

        // Only the empty list is added; no device entry follows.
        documentElement.AddElement(deviceTagElement);
      }
      if (busType == "HART")
      {
        documentElement.AddAttribute("xmlns:DevScanId", "x-schema:FDTHARTScanIdentSchema.xml");
        documentElement.AddAttribute("xmlns:hartident", "x-schema:FDTHARTIdentSchema.xml");
        documentElement.AddAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");

        SXmlElement deviceTagElement = new SXmlElement("DevScanId:ScanIdentifications");
        deviceTagElement.AddAttribute("fdt:busCategory", FdtConst.CatId_HART);
        deviceTagElement.AddAttribute("resultState", "final");

        documentElement.AddElement(deviceTagElement);
      }

      if (busType == "PB")
      {
        documentElement.AddAttribute("xmlns:DevScanId", "x-schema:FDTProfibusScanIdentSchema.xml");
        documentElement.AddAttribute("xmlns:hartident", "x-schema:FDTProfibusIdentSchema.xml");
        documentElement.AddAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");

        SXmlElement deviceTagElement = new SXmlElement("DevScanId:ScanIdentifications");
        deviceTagElement.AddAttribute("fdt:busCategory", FdtConst.CatId_PB_DPV1);
        deviceTagElement.AddAttribute("resultState", "final");

        documentElement.AddElement(deviceTagElement);
      }
      

      /////////////////////////////////////////////////////////////////////////////////
      // send Intermediate Answer to calling FDT Frame or FDT DTM
      /////////////////////////////////////////////////////////////////////////////////
      Jigfdt.Fdt100.IDtmScanEvents events = context.SpecificFunctionContext.FdtContainer as Jigfdt.Fdt100.IDtmScanEvents;

      // Delivered the same way as in CheckResult: skipped when the container lacks the scan events
      // interface, and callback exceptions are discarded.
      if (events != null)
      {
        try
        {
          events.OnScanHardwareResponse(invokeId, documentElement.XML);
        }
        catch
        {
        }
      }
    }
  }
}
