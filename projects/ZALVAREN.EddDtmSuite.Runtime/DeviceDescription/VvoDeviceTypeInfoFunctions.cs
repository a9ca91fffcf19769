/*
 * Builds the FDT DTM information XML for a set of device types and fills in a parsed device-type
 * element afterwards. The collection-level GetXmlStructure wraps a DtmInfo element in an FDT root.
 * It adds the frame version, version info and, for an FDT 1.2.1 frame, schema paths, then one
 * DtmDeviceType per matching enabled type, each built by the per-type overload. The per-type XML
 * leaves deviceTypeInformation, deviceTypeInformationPath and descriptor empty, and
 * CompleteXmlDocument sets them on the parsed element. The remaining helpers look up a type, build
 * a version element, copy a language list into every type, and read a device identification XML
 * file.
 */
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for VvoDeviceTypeInfoFunctions.
	/// </summary>
	public class VvoDeviceTypeInfoFunctions
	{
		/// <summary>
		/// Expects deviceType to have an fdt:VersionInformation child resolvable through
		/// namespaceManager; if it is missing, the cast yields null and the SetAttribute call
		/// throws.
		/// </summary>
		public static void CompleteXmlDocument(VvoDeviceTypeInfo thisType,XmlElement deviceType,XmlNamespaceManager namespaceManager, TextProvider text,string dtmPath,bool useDtmInfoTypeDescriptorText)
		{
			XmlElement versionInformation=(XmlElement)deviceType.SelectSingleNode("fdt:VersionInformation",namespaceManager);
			// The descriptor comes either from the type's stored DtmInfo text or from the text
			// provider, looked up by TypeDescriptorTextId.
			string descr=useDtmInfoTypeDescriptorText?thisType.DtmInfoTypeDescriptorText:text.Text(thisType.TypeDescriptorTextId);
			versionInformation.SetAttribute("descriptor",descr);
			// PB types get the GSD file content as deviceTypeInformation, and every other type
			// gets the descriptor text. A PB type with an empty YGsdFile leaves both attributes as
			// they are.
			if(thisType.FieldbusInterface=="PB")
			{
				// read gsd file content and insert into attribute
				if(thisType.YGsdFile!="")
				{
					// in case no gsd file is given the deviceTypeInformation will be left empty


					string gsdPath=Path.Combine(dtmPath,Path.Combine("gsd",thisType.YGsdFile));
					// A missing GSD file leaves deviceTypeInformation unchanged, but the path
					// attribute below is still set.
					if(File.Exists(gsdPath)) // reading
					{
						StreamReader GSDReader;
						GSDReader=File.OpenText(gsdPath);
						string flsh=GSDReader.ReadToEnd();
						GSDReader.Close();
						deviceType.SetAttribute("deviceTypeInformation",flsh);
					}
					// The path is only written when the attribute already exists. The per-type
					// GetXmlStructure emits it only for PB types in an FDT 1.2.1 frame.
					if(deviceType.Attributes.GetNamedItem("deviceTypeInformationPath")!=null)
						deviceType.SetAttribute("deviceTypeInformationPath",Path.Combine(dtmPath,Path.Combine("gsd",thisType.YGsdFile)));

				}
			}
			else
				deviceType.SetAttribute("deviceTypeInformation",descr);
		}
		

		/// <summary>
		/// Linear search by DeviceDescriptionPostfix where the first match wins and Enabled is not
		/// checked. On false, the ref outputs keep their incoming values.
		/// </summary>
		public static bool GetDeviceTypeXmlStructure(VvoDeviceTypeInfos thisInfos,string installPath,string typeId, ref string typeXml, ref string descriptorId, ref string gsdFile,bool fdt121Frame)
		{
			VvoDeviceTypeInfo type=null;
			foreach(VvoDeviceTypeInfo info in thisInfos.Items)
				if(info.DeviceDescriptionPostfix==typeId)
				{
					type=info;
					break;
				}
			if(type!=null)
			{
				typeXml=GetXmlStructure(type,installPath,fdt121Frame);
				descriptorId=type.TypeDescriptorTextId;
				gsdFile=type.YGsdFile;
				return true;
			}
			return false;

		}

		public static string GetXmlStructure(VvoDeviceTypeInfos thisTypes,string installPath, string dtmVersion, string dtmDate,bool fdt121Frame,string progid)
		{
			// The FDT root and its namespace declarations are plain text concatenated around the
			// SXmlElement output, so they are not built through SXmlElement.
			string xml="<FDT xmlns=\"x-schema:DTMInformationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" xmlns:fdtappid=\"x-schema:FDTApplicationIdSchema.xml\">\n";

			SXmlElement file=new SXmlElement("DtmInfo");

			SXmlElement frameVersion=new SXmlElement("FDTVersion");
			frameVersion.AddAttribute("major","1");
			frameVersion.AddAttribute("minor","2");
			// The release attribute turns version 1.2 into 1.2.1 and is only present for the 1.2.1
			// frame.
			if(fdt121Frame)
				frameVersion.AddAttribute("release","1");
			file.AddElement(frameVersion);

			SXmlElement verInfo=new SXmlElement("fdt:VersionInformation");
			verInfo.AddAttribute("name",thisTypes.DtmName);
			verInfo.AddAttribute("vendor",thisTypes.VendorName);
			verInfo.AddAttribute("version",dtmVersion);
			verInfo.AddAttribute("date",dtmDate);
			file.AddElement(verInfo);

			if(fdt121Frame)
			{
				// The VVO category always comes first. Protocols from enabled types' comm channels
				// follow in first-seen order, skipping HART, PB DPV0/DPV1, FF H1 and any id
				// already listed.
				ArrayList busCats=new ArrayList();
				busCats.Add(FdtConst.CatId_VVO);

				// collect all protocol types
				foreach(VvoDeviceTypeInfo info in thisTypes.Items)
				if(info.Enabled&&info.CommChannels!=null)
				{
					foreach(CommChannelInfo commChannel in info.CommChannels)
					{
						foreach(string proId in commChannel.supportedProtocols)
						   if (
							   proId!=FdtConst.CatId_HART
							   &&proId!=FdtConst.CatId_PB_Dpv0
							   &&proId!=FdtConst.CatId_PB_DPV1
							   &&proId!=FdtConst.CatId_FF_H1
							   &&(!busCats.Contains(proId)))
								busCats.Add(proId);
					}
				}
				SXmlElement schemaPaths=new SXmlElement("DtmSchemaPaths");
				foreach(string busCat in busCats)
				{




					SXmlElement path=new SXmlElement("DtmSchemaPath");
					path.AddAttribute("fdt:busCategory",busCat);
					// For example, installPath "C:\Dtm" and category "X" give
					// "C:\Dtm\XMLSchemas\X\", with a trailing backslash.
					path.AddAttribute("fdt:path",Path.Combine(installPath,"XMLSchemas\\"+busCat+"\\"));
					schemaPaths.AddElement(path);
				}
				file.AddElement(schemaPaths);
			}

			SXmlElement dtmDevTypes=new SXmlElement("DtmDeviceTypes");

			// A fixed "en" culture makes the case-insensitive ProgId comparison independent of the
			// thread's current culture.
			CultureInfo cult = new CultureInfo("en");

			// Only enabled types whose ProgId equals progid ignoring case are emitted. If none
			// match, DtmDeviceTypes is written empty.
			foreach(VvoDeviceTypeInfo thisType in thisTypes.Items)
				if(thisType.Enabled&&progid.ToUpper(cult)==thisType.ProgId.ToUpper(cult))	// evlt. Problem bei BIN Design
					dtmDevTypes.AddElement(GetXmlStructure(thisType,installPath,fdt121Frame));

			file.AddElement(dtmDevTypes);

			return xml+file.XML+"\n</FDT>";
		}

		public static string GetXmlStructure(VvoDeviceTypeInfo thisType,string installPath,bool fdt121Frame)
		{
			SXmlElement dtmDevType=new SXmlElement("fdt:DtmDeviceType");
			dtmDevType.AddAttribute("manufacturerId",thisType.ManufacturerId);
			dtmDevType.AddAttribute("deviceTypeId",thisType.DeviceTypeId);
			// subDeviceType is only emitted for these two manufacturer ids.
			if (thisType.ManufacturerId == "98" || thisType.ManufacturerId=="5654347")
				dtmDevType.AddAttribute("subDeviceType",thisType.SubDeviceType);
			// Left empty here, so CompleteXmlDocument can set it on the parsed element.
			dtmDevType.AddAttribute("deviceTypeInformation","");
			if(fdt121Frame&&thisType.FieldbusInterface=="PB")
				dtmDevType.AddAttribute("deviceTypeInformationPath","");
			dtmDevType.AddAttribute("classificationId",thisType.FdtClassificationId);
			if(fdt121Frame)
			{
				// The type's UUID is paired with a fixed version "0".
				dtmDevType.AddAttribute("dtmDevTypeID",thisType.Fdt121DtmDevTypeUuid);
				dtmDevType.AddAttribute("dtmDevTypeIDVersion","0");
			}

			SXmlElement verInfo=new SXmlElement("fdt:VersionInformation");
			verInfo.AddAttribute("name",thisType.Name);
			verInfo.AddAttribute("vendor",thisType.VendorPrefix+thisType.VendorName);
			verInfo.AddAttribute("version",thisType.TypeVersion);
			verInfo.AddAttribute("descriptor","");
			dtmDevType.AddElement(verInfo);

			SXmlElement suppLang=new SXmlElement("fdt:SupportedLanguages");
			// For example, "1031;1033" yields two LanguageId entries, while an empty string yields
			// one entry with an empty languageId. Ids are inserted by text replacement without
			// escaping.
			string[] LocalIds=thisType.SupportedLanguages.Split(';');
			for(int i=0;i<LocalIds.Length;i++)
				suppLang.AddElement("<fdt:LanguageId languageId=\"#\"/>".Replace("#",LocalIds[i]));
			dtmDevType.AddElement(suppLang);






			// Every candidate category is built, but only those selected by the switch below are
			// added, as required entries.
			SXmlElement busCats=new SXmlElement("fdt:BusCategories");
			SXmlElement ve=new SXmlElement("fdt:BusCategory");
			ve.AddAttribute("busCategory","41AC4930-B617-11D4-9393-004033A0F806");
			ve.AddAttribute("busCategoryName","VVO Protocol");
			ve.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");
			SXmlElement pt=new SXmlElement("fdt:BusCategory");
			pt.AddAttribute("busCategory","41378B71-3397-464E-8F7F-212F26E186A7");
			pt.AddAttribute("busCategoryName","ProTrac Protocol");
			pt.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");
			SXmlElement usb=new SXmlElement("fdt:BusCategory");
			usb.AddAttribute("busCategory","411889E3-0E58-4CDE-8125-DDD9D6F948A9");
			usb.AddAttribute("busCategoryName","VVO USB Protocol");
			usb.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");
			SXmlElement wireless=new SXmlElement("fdt:BusCategory");
			wireless.AddAttribute("busCategory","41188A3E-FFBD-4400-BCDA-5DC075C16A97");
			wireless.AddAttribute("busCategoryName","wireless communication");
			wireless.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");
			SXmlElement hart=new SXmlElement("fdt:BusCategory");
			hart.AddAttribute("busCategory","036D1498-387B-11D4-86E1-00E0987270B9");
			hart.AddAttribute("busCategoryName","HART");
			hart.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");
			SXmlElement pb_DP=new SXmlElement("fdt:BusCategory");
			pb_DP.AddAttribute("busCategory","036D1499-387B-11D4-86E1-00E0987270B9");
			pb_DP.AddAttribute("busCategoryName","PROFIBUS DP/V1");
			pb_DP.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");
			SXmlElement ff=new SXmlElement("fdt:BusCategory");
			ff.AddAttribute("busCategory","036D1691-387B-11D4-86E1-00E0987270B9");
			ff.AddAttribute("busCategoryName","FF H1");
			ff.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");
			SXmlElement modbusSer=new SXmlElement("fdt:BusCategory");
			modbusSer.AddAttribute("busCategory","59629A40-285F-11DB-A98B-0800200C9A66");
			modbusSer.AddAttribute("busCategoryName","Modbus over Serial Line");
			modbusSer.AddElement("<fdt:CommunicationTypeEntry communicationType=\"required\"/>");







			// Matching is exact and case-sensitive. An unknown or null value matches no case, so
			// no required categories are added. The order of AddElement calls inside a case sets
			// the order in the output.
			string reqProtocols=thisType.ReqProtocolsReference;
			switch (reqProtocols)	
			{
				case "HART+VVO" :	// HART w/ VVO
					busCats.AddElement(hart);
					busCats.AddElement(ve);
					break;
				case "PB+VVO" :	// Profibus w/ VVO
					busCats.AddElement(pb_DP);
					busCats.AddElement(ve);
					break;
				case "FF+VVO" :	// FF w/ VVO
					busCats.AddElement(ff);
					busCats.AddElement(ve);
					break;
				case "HART" :	// HART n/ VVO
					busCats.AddElement(hart);
					break;
				case "VVO" :	// VVO n/ Proto
					busCats.AddElement(ve);
					break;
				case "USB+MODBUS" :	// USB w/ MODBUS
					busCats.AddElement(usb);
					busCats.AddElement(modbusSer);
					break;
				case "VVO+USB" :	// VVO w/ USB
					busCats.AddElement(ve);
					busCats.AddElement(usb);
					break;
				case "VVO+WIRELESS" :	// VVO w/ Wireless
					busCats.AddElement(ve);
					busCats.AddElement(wireless);
					break;
				case "FF" :	// FF n/ VVO
					busCats.AddElement(ff);
					break;
				case "PB" :	// PB n/ VVO
					busCats.AddElement(pb_DP);
					break;
				case "HART+VVO+ProTrac":	// ProTrac w/ HART
					busCats.AddElement(hart);
					busCats.AddElement(ve);
					busCats.AddElement(pt);
					break;
				case "FF+VVO+ProTrac":	// ProTrac w/ FF
					busCats.AddElement(ff);
					busCats.AddElement(ve);
					busCats.AddElement(pt);
					break;
				case "PB+VVO+ProTrac":	// ProTrac w/ PB
					busCats.AddElement(pb_DP);
					busCats.AddElement(ve);
					busCats.AddElement(pt);
					break;
			}

			// Each channel adds one "supported" category taken from its first protocol only, so
			// supportedProtocols needs at least one entry. There is no check for duplicates
			// against the required categories.
			if(thisType.CommChannels!=null)
			{
				if(thisType.CommChannels.Length>0)
				{
					foreach(CommChannelInfo channel in thisType.CommChannels)
					{
						SXmlElement baseCat=new SXmlElement("fdt:BusCategory");
						baseCat.AddAttribute("busCategory",channel.supportedProtocols[0]);
						baseCat.AddAttribute("busCategoryName",FdtConst.ProtocolName(channel.supportedProtocols[0]));
						baseCat.AddElement("<fdt:CommunicationTypeEntry communicationType=\"supported\"/>");
						busCats.AddElement(baseCat);
					}
				}
			}


			dtmDevType.AddElement(busCats);

			SXmlElement icon=new SXmlElement("fdt:DeviceIcon");
			// The icon path resolves as installPath\icons\IconFile.
			icon.AddAttribute("path",Path.Combine(installPath,Path.Combine("icons",thisType.IconFile)));
			dtmDevType.AddElement(icon);

			return dtmDevType.XML;
		}

		
		/// <summary>
		/// Produces the same element that the collection-level GetXmlStructure builds inside
		/// DtmInfo.
		/// </summary>
		public static string GetVersionInformationXML(VvoDeviceTypeInfos thisTypes,string dtmVersion, string dtmDate)
		{
			SXmlElement versionInfo=new SXmlElement("fdt:VersionInformation");
			versionInfo.AddAttribute("name",thisTypes.DtmName);
			versionInfo.AddAttribute("vendor",thisTypes.VendorName);
			versionInfo.AddAttribute("version",dtmVersion);
			versionInfo.AddAttribute("date",dtmDate);
			return versionInfo.XML;
		}

		/// <summary>
		/// A null or empty list leaves every language setting untouched. Otherwise the collection
		/// and every item receive the same joined list, e.g. ids 1031 and 1033 give "1031;1033".
		/// </summary>
		public static void UpdateSupportedLanguages(VvoDeviceTypeInfos thisTypes,LanguageList lanList)
		{
			if(lanList==null)
				return;
			if(lanList.Count==0)
				return;
			string supportedLanguages="";
			for(int i=0;i<lanList.Count;i++)
				supportedLanguages+=lanList.GetLanguage(i).LocaleId+";";
			// Count > 0 guarantees at least one id followed by ';', so there is always a trailing
			// separator to drop.
			supportedLanguages=supportedLanguages.Remove(supportedLanguages.Length-1,1);
			thisTypes.SupportedLanguages=supportedLanguages;

			foreach(VvoDeviceTypeInfo info in thisTypes.Items)
				info.SupportedLanguages=supportedLanguages;
		}
		
		/// <summary>
		/// With a non-empty subid, only SubDeviceType is matched; otherwise both DeviceTypeId and
		/// Name must match. The first match wins, and no match returns "".
		/// </summary>
		public static string GetDeviceIdentificationInformation(VvoDeviceTypeInfos thisTypes,string devid,string subid,string name,string protocolId, DtmContext context)
		{
			string returnValue="";
			VvoDeviceTypeInfo type=null;
			if (subid!="") 
			{
			foreach(VvoDeviceTypeInfo info in thisTypes.Items)
				if(info.SubDeviceType==subid)
				{
					type=info;
					break;
				}
			}
			else
			{  // lets check for other subdevice devices

				foreach(VvoDeviceTypeInfo info in thisTypes.Items)
					if(info.DeviceTypeId==devid&&info.Name==name)
					{
						type=info;
						break;
					}
			}

			if (type==null) return returnValue;
			string prtDesc="";
			// Uses the current culture, and every comparison below is against this upper-cased
			// form. A null protocolId throws here. An unmatched id leaves prtDesc empty, giving a
			// file name ending in "_.xml".
			protocolId=protocolId.ToUpper();
			if(protocolId==FdtConst.CatId_VVO) prtDesc="VVO";
			if(protocolId==FdtConst.CatId_Rs485) prtDesc="VVO";
			if(protocolId==FdtConst.CatId_USB) prtDesc="VVO";
			if(protocolId==FdtConst.CatId_Wireless) prtDesc="VVO";
			if(protocolId==FdtConst.CatId_HART) prtDesc="HART";
			if(protocolId==FdtConst.CatId_PB_Dpv0) prtDesc="Profibus";
			if(protocolId==FdtConst.CatId_PB_DPV1) prtDesc="Profibus";
			if(protocolId==FdtConst.CatId_FF_H1) prtDesc="FF";
			if(protocolId==FdtConst.CatId_ModbusSerial) prtDesc="ModbusSerial";
			if(type.DeviceIdentificationInformation!="") 
			{
				// For example, identification "Abc" with the HART category reads
				// DtmPath\xml\Abc_HART.xml. A missing file returns "", and RS485, USB and wireless
				// share the VVO file.
				string xmlFilePath=Path.Combine(context.DtmPath,Path.Combine("xml",type.DeviceIdentificationInformation+"_"+prtDesc+".xml"));
				if(File.Exists(xmlFilePath))
				{
					StreamReader reader=File.OpenText(xmlFilePath);
					returnValue=reader.ReadToEnd();
					reader.Close();
				}
			}
			return returnValue;
		}
	}
}
