/*
 * Compares a downloaded service file with the connected device and turns the result into display
 * rows. CheckP2 reads a "ServiceDTM" file and a sub-device id. Both CheckP3 overloads read a
 * "ServiceDTM3" file through ReadP3 and compare it with ident data or a sub-device id. Each check
 * writes the file values, the device display strings and three match flags into fields.
 * GetCheckItem only reads those fields, so a check must run first; otherwise the rows show the
 * defaults. Values from an earlier check stay in place unless a later one overwrites them.
 */
using System;
using System.Xml;

using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using static ZALVAREN.EddDtmSuite.Runtime.CsrHwExchange;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
  internal class hwExFileInfo
  {

    #region node class checkItem
    /// <summary>
    /// One display row: a label, the file value, the device value and a state. State is 1 for a
    /// match and -1 for a mismatch. It is 0 when the values differ but are not marked as an error,
    /// which happens only for a non-FLEX electronics variant.
    /// </summary>
    public class checkItem
    {
      public string Label;
      public string FileData;
      public string DeviceData;
      public int State = 1;
    }
    #endregion

    TextProvider dictionary;
    /// <summary>
    /// BusOk starts true, so when no bus type is found in the file (BusTypeNo stays 0) the bus
    /// check in CheckP2 leaves it passing. The other two flags start false.
    /// </summary>
    bool BusOk, MeasTypeOk, ElVariantOk;

    /// <summary>
    /// File-side values. "---" and 0 remain when the file has no matching entry.
    /// </summary>
    string DeviceName = "---";
    int BusTypeNo = 0;
    string MeasType = "---";
    int ElVariant = 0;


    /// <summary>
    /// Device-side strings, used only for display in GetCheckItem.
    /// </summary>
    string devName = "---";
    string devMeasType = "---";
    string devElVariant = "---";
    string devBusType = "---";


    public hwExFileInfo(TextProvider dictionary,string devName)	// Konstruktor
    {
      this.dictionary = dictionary;
      this.devName = devName;
      BusOk = true;
      MeasTypeOk = false;
      ElVariantOk = false;
    }

    /// <summary>
    /// Returns true only when bus, measurement type and, for DIS80, the electronics element all
    /// match. The file values are gathered first, and then they are compared with the parsed
    /// sub-device id.
    /// </summary>
    public bool CheckP2(string downloadXml,string subId)
    {
      FdtXmlDocument xmlDoc = new FdtXmlDocument(downloadXml);

      FdtXmlElement servDTM = xmlDoc.SelectSingleElement("x:ServiceDTM");
      // When several Device elements exist, the last one's messprinzip wins.
      foreach (FdtXmlElement node in servDTM.SelectElements("x:Devices/x:Device"))
        MeasType = node.GetAttribute("messprinzip");

      // Ids are matched with IndexOf > 0, so a marker must follow at least one character; an id
      // that begins with the marker does not match. Later parameters overwrite the values from
      // earlier ones.
      foreach (FdtXmlElement node in servDTM.SelectElements("x:Devices/x:Device/x:Parameter"))
      {
        if (node.GetAttribute("id").IndexOf("E9.I()") > 0)
          DeviceName = node.GetAttribute("value");

        if (node.GetAttribute("id").IndexOf("E44.I(1;1)") > 0)
          BusTypeNo = 1;
        if (node.GetAttribute("id").IndexOf("E44.I(2;1)") > 0)
          BusTypeNo = 2;
        if (node.GetAttribute("id").IndexOf("E44.I(5;1)") > 0)
          BusTypeNo = 3;

        // The E29.I(6) value can override the bus: "5" gives 2 and "6" gives 3, while other values
        // leave BusTypeNo as it is.
        if (node.GetAttribute("id").IndexOf("E29.I(6)") > 0)
        {
          if (node.GetAttribute("value") == "5")
            BusTypeNo = 2;
          if (node.GetAttribute("value") == "6")
            BusTypeNo = 3;
        }

        // Only DIS80 files set ElVariant here. int.Parse throws on a value that is not numeric.
        if (MeasType == "DIS80" && node.GetAttribute("id").IndexOf("E29.I(0)") > 0)
          ElVariant = int.Parse(node.GetAttribute("value"));
      }


      ZalvarenSubDeviceId mySubId = new ZalvarenSubDeviceId(subId);

      devMeasType = hardwareExchangeMeasType(mySubId);

      // A measurement type not listed here, such as "FMCW", leaves MeasTypeOk as it was: false
      // initially, or the result of an earlier check.
      switch (MeasType)
      {
        case "PULS":
          MeasTypeOk = (mySubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls);
          break;
        case "FLEX":
          MeasTypeOk = (mySubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.flex);
          break;
        case "BAR":
          MeasTypeOk = (mySubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barRel || mySubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barAbs);
          break;
        case "CAL":
          MeasTypeOk = (mySubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.cap);
          break;
        case "PLICSRADIO":
          MeasTypeOk = ((int)mySubId.MeasType == 170);
          break;
        case "SON_L": // SON_L -> SON
          MeasTypeOk = (mySubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son);
          break;
        case "SON_S": // SON_S -> SON
          MeasTypeOk = (mySubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son);
          break;
        case "DIF":
          MeasTypeOk = (mySubId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif);
          break;
        case "PLICSMOBILE":
          MeasTypeOk = ((int)mySubId.MeasType == 160);
          break;
        case "DIS80":
          MeasTypeOk = ((int)mySubId.MeasType == 160);
          break;
        case "PROTRAC_HART":
        case "PROTRAC_HART_SIL":
        case "MINITRAC31_HART":
        case "MINITRAC31_HART_SIL":
          // HART tracer types force BusTypeNo to 1 whatever the bus markers said. They compare the
          // derived type name, not the enum.
          BusTypeNo = 1;
          MeasTypeOk = (devMeasType == MeasType);
          break;
        case "PROTRAC_PA_FF":
        case "MINITRAC31_PA_FF":
          MeasTypeOk = (devMeasType == MeasType);
          break;
      }

      devBusType = mySubId.BusTypeName;

      // For the PA/FF tracer types, a HART file (1) fails, and 2 or 3 accepts either a PROFIBUS or
      // an FF device. Other types map 1 to HART, 2 to pb and 3 to ff. BusTypeNo 0 leaves BusOk
      // unchanged.
      switch (MeasType)
      {
        case "PROTRAC_PA_FF":
        case "MINITRAC31_PA_FF":
          switch (BusTypeNo)
          {
            case 1: BusOk = false; break;
            case 2:
            case 3: BusOk = (mySubId.BusType == ZalvarenSubDeviceId.BusTypes.pb || mySubId.BusType == ZalvarenSubDeviceId.BusTypes.ff); break;
          }
          break;
        default:
          switch (BusTypeNo)
          {
            case 1: BusOk = mySubId.IsHartDevice(); break;
            case 2: BusOk = (mySubId.BusType == ZalvarenSubDeviceId.BusTypes.pb); break;
            case 3: BusOk = (mySubId.BusType == ZalvarenSubDeviceId.BusTypes.ff); break;
          }
          break;
      }

      // Pruefung der Elementnummer (DIS80):

      ElVariantOk = true;
      // Example: with a file variant of 820 and a device type number of "820", the check passes. A
      // device type number that is not numeric makes int.Parse throw.
      if (MeasType == "DIS80")
      {
        ElVariantOk = false;
        devElVariant = mySubId.DeviceTypeNo;
        if (int.Parse(devElVariant) == ElVariant)
          ElVariantOk = true;
      }

      return BusOk && MeasTypeOk && ElVariantOk;
    }

    /// <summary>
    /// The returned result ignores ElVariantOk. That flag only sets the state of the electronics
    /// row in GetCheckItem.
    /// </summary>
    public bool CheckP3(string downloadXml,DeviceIdentData deviceIdent)
    {
      devBusType = p3BusTypeName(deviceIdent.busType);
      devElVariant = P3Functions.ElectronicsVariantName(deviceIdent.electronicsVariant);
      devMeasType = deviceIdent.measTypeId;

      ReadP3(downloadXml);

      MeasTypeOk = deviceIdent.measTypeId == MeasType;
      BusOk = deviceIdent.busType == BusTypeNo;
      ElVariantOk = deviceIdent.electronicsVariant == ElVariant;

      return BusOk && MeasTypeOk;
    }

    /// <summary>
    /// Fills the fields and flags that GetCheckItem displays. The return value is false in every
    /// case.
    /// </summary>
    public bool CheckP3(string downloadXml, string subId)
    {
      ZalvarenSubDeviceId mySubId = new ZalvarenSubDeviceId(subId);

      devMeasType = hardwareExchangeMeasType(mySubId);
      devBusType = mySubId.BusTypeName;

      ReadP3(downloadXml);

      MeasTypeOk = devMeasType == MeasType;
      // Bus numbers outside 1–3 become "VVO" through p3BusTypeName, so the comparison is done on
      // names.
      BusOk = devBusType == p3BusTypeName(BusTypeNo);
      ElVariantOk = false;

      return false;
    }

    /// <summary>
    /// Paths carry no namespace prefix, so they match only elements without a namespace. Parameter
    /// index "2" gives the device name, and the last match wins. A missing electronicsVariant or
    /// fieldbusType attribute keeps the previous value, and a present but non-numeric one makes
    /// int.Parse throw.
    /// </summary>
    public void ReadP3(string downloadXml)
    {
      XmlDocument xmldoc = new XmlDocument();
      xmldoc.XmlResolver = null;
      xmldoc.LoadXml(downloadXml);

      foreach (XmlElement deviceParameterNode in xmldoc.SelectNodes("ServiceDTM3/Devices/Device/Parameter"))
      {
        if (deviceParameterNode.GetAttribute("index") == "2")
          DeviceName = deviceParameterNode.GetAttribute("value");
      }

      foreach (XmlElement deviceNode in xmldoc.SelectNodes("ServiceDTM3/Devices/Device"))
      {
        MeasType = deviceNode.GetAttribute("messprinzip");
        if (deviceNode.Attributes.GetNamedItem("electronicsVariant") != null)
          ElVariant = int.Parse(deviceNode.GetAttribute("electronicsVariant"));
        if (deviceNode.Attributes.GetNamedItem("fieldbusType") != null)
          BusTypeNo = int.Parse(deviceNode.GetAttribute("fieldbusType"));
      }
    }

    /// <summary>
    /// Rows 0–3 are name, bus, measurement type and electronics. Null means the row should be
    /// skipped: an index out of range, a bus number outside 1–3, or a non-DIS80 file with ElVariant
    /// 0.
    /// </summary>
    public checkItem GetCheckItem(int i)
    {
      checkItem item = new checkItem();
      switch (i)
      {
        case 0: // DeviceName
          item.Label = dictionary.Text("28"); //"Gerätebezeichnung";
          item.FileData = DeviceName;
          item.DeviceData = devName;
          item.State = 1;
          break;
        case 1: // BusType
          item.Label = dictionary.Text("user1_sId_204");
          if (BusTypeNo == 1)
            item.FileData = "HART";
          else if (BusTypeNo == 2)
            item.FileData = "PROFIBUS";
          else if (BusTypeNo == 3)
            item.FileData = "FF";
          else
            return null;
          item.DeviceData = devBusType; ;
          item.State = (BusOk ? 1 : -1);
          break;
        case 2: // Measurement type
          item.Label = dictionary.Text("31360"); //"Messtechnik";
          item.FileData = MeasType;
          item.DeviceData = devMeasType;
          item.State = (MeasTypeOk ? 1 : -1);
          break;
        case 3: // Electronic element
          if (MeasType == "DIS80")
          {
            item.Label = dictionary.Text("2237"); //"Elektronikelement";
            item.FileData = Dis80ElVariantLabel(ElVariant);
            // devElVariant is numeric only after CheckP2 has run for a DIS80 file; otherwise it is
            // shown as it is.
            int devVariantNo;
            item.DeviceData = int.TryParse(devElVariant, out devVariantNo) ? Dis80ElVariantLabel(devVariantNo) : devElVariant;
            item.State = (ElVariantOk ? 1 : -1);
          }
          else
            if (ElVariant == 0)
              item = null;
            else
            {
              item.Label = dictionary.Text("2237");
              item.FileData = P3Functions.ElectronicsVariantName(ElVariant);
              item.DeviceData = devElVariant;
              // A mismatch is shown as an error only for FLEX; for other types it gets the neutral
              // state 0.
              if (MeasType == "FLEX")
                item.State = (ElVariantOk ? 1 : -1); // nur bei "FLEX" als Fehler markiert
              else
                item.State = (ElVariantOk ? 1 : 0);
            }
          break;
        default:
          return null;
      }
      return item;
    }

    /// <summary>
    /// Maps the sub-device id's measuring type to the type names used in service files. Types not
    /// listed here yield an empty string, which matches no file type.
    /// </summary>
    public string hardwareExchangeMeasType(ZalvarenSubDeviceId id)
    {
      string measType = "";
      switch (id.MeasType)
      {
        case ZalvarenSubDeviceId.MeasuringTypes.puls:
          measType = "PULS";
          break;
        case ZalvarenSubDeviceId.MeasuringTypes.fmcw:
          measType = "FMCW";
          break;
        case ZalvarenSubDeviceId.MeasuringTypes.son:
          measType = "SON";
          break;
        case ZalvarenSubDeviceId.MeasuringTypes.barAbs:
        case ZalvarenSubDeviceId.MeasuringTypes.barRel:
          measType = "BAR";
          break;
        case ZalvarenSubDeviceId.MeasuringTypes.barDif:
          measType = "DIF";
          break;
        case ZalvarenSubDeviceId.MeasuringTypes.flex:
          measType = "FLEX";
          break;
        case ZalvarenSubDeviceId.MeasuringTypes.cap:
          measType = "CAL";
          break;                                        
        case ZalvarenSubDeviceId.MeasuringTypes.proTrac:
          // Tracer devices are split by exact sub id. Any other id falls back to the HART or PA/FF
          // name depending on IsHartDevice.
          switch (id.SubId)
          {
            case "71203": measType = "MINITRAC31_HART"; break;
            case "71210": measType = "MINITRAC31_HART_SIL"; break;
            case "72203":
            case "74203": measType = "MINITRAC31_PA_FF"; break;
            case "71223":
            case "71222":
            case "71209":
            case "71208":
            case "71196":
            case "71211": measType = "PROTRAC_HART_SIL"; break;

            default:
              if (id.IsHartDevice())
                measType = "PROTRAC_HART";
              else
                measType = "PROTRAC_PA_FF";
              break;
          }
          break;
        case (ZalvarenSubDeviceId.MeasuringTypes)170:
          measType = "PLICSRADIO";
          break;
        case (ZalvarenSubDeviceId.MeasuringTypes)160:
          if (id.SubId == "160820")
            measType = "DIS80";
          else
            measType = "PLICSMOBILE";
          break;
      }
      return measType;
    }

    #region private

    /// <summary>
    /// 1, 2 and 3 map to bus names; any other value gives "VVO".
    /// </summary>
    private string p3BusTypeName(int t)
    {
      if (t == 1)
        return "HART";
      else
        if (t == 2)
          return "PROFIBUS";
        else
          if (t == 3)
            return "FF";
          else
            return "VVO";
    }

    /// <summary>
    /// Only 820 and 821 have dictionary labels; every other value shows "---".
    /// </summary>
    private string Dis80ElVariantLabel(int eVariant)
    {
      string s = "---";
      switch (eVariant)
      {
        case 820:
          s = dictionary.Text("1114"); //"Feststoff";
          break;
        case 821:
          s = dictionary.Text("7059"); //"Falzrohr";
          break;
      }

      return s;
    }

    #endregion
  }
}
