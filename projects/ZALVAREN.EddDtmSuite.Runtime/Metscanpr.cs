/*
 * Copies device reply data into attributes on XML elements. ReadPar183 walks one reply buffer in
 * which byte 4 is a bit mask of present records, and writes status, unit, format and value
 * attributes to the matching child elements. EbStatistics and SbStatisticsPM are polled state
 * machines. Before initialization, a CommStatistics call builds an upload packet. Later calls poll
 * that packet and copy the returned strings into STATISTIK nodes when it completes.
 */
using System;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class MetScanPradCommFunctions
	{
		public MetScanPradCommFunctions()
		{
		}

		/// <summary>
		/// Returns false and marks the whole block as failed when the parameter status is nonzero,
		/// the buffer is shorter than five bytes, or decoding throws, for example on a short buffer
		/// or a non-integer formatInfo.
		/// </summary>
		public static bool ReadPar183(int idx,
			XmlElement block, CommPacket comm, TextProvider dictionary)
		{
			SetBlockError(block, comm.GetParameterStatus(idx));
			if (comm.GetParameterStatus(idx) != 0)
				return false;
			XmlElement ele;
			UnitList units = new UnitList(2);

			byte[] rdBuffer = comm.GetDataArray(idx);
			if (rdBuffer.Length < 5)
			{
				SetBlockError(block, comm.GetParameterStatus(idx));
				return false;
			}

			const byte bLinProz = 0x01;
			const byte bProz = 0x02;
			const byte bPhys = 0x04;
			const byte bSkal = 0x08; // MW_skal
			const byte bSchalt = 0x10; // MW_schalt

			// Bytes 0 to 3 are not read here; records follow from byte 5 in bit order. Example:
			// mask 0x03 puts MW_linproz at bytes 5 to 9 and MW_proz at bytes 10 to 14, each a
			// status byte plus a four-byte float.
			byte availible = rdBuffer[4];

			int comBufPos = 5;
			try
			{
				// LinProz
				if ((availible & bLinProz) != 0)
				{
					ele = block.SelectSingleNode("MW_linproz") as XmlElement;
					if (ele != null)
					{
						// Status
						byte status = rdBuffer[comBufPos++];
						ele.SetAttribute("status", ((int)status).ToString());
						// Wert
						float val = ByteArray.BytesToFloatVVO2(rdBuffer, comBufPos);
						comBufPos += 4;
						ele.SetAttribute("valueStr",
							((float)val).ToString());
						string sVal = "---";
						// A formatted value is shown only for status 0 or 29; other statuses show
						// "---". formatInfo is read from the element, so it must already hold an
						// integer.
						if (status == 0 || status == 29)
							sVal = DocumentationUtil.FormattedValue(
								(double)val, int.Parse(ele.GetAttribute("formatInfo")));
						ele.SetAttribute("valueStrFm",
							sVal);
					}
				}

				// Prozesswert
				if ((availible & bProz) != 0)
				{
					ele = block.SelectSingleNode("MW_proz") as XmlElement;
					if (ele != null)
					{
						// Status
						byte status = rdBuffer[comBufPos++];
						ele.SetAttribute("status", ((int)status).ToString());
						// Wert
						float val = ByteArray.BytesToFloatVVO2(rdBuffer, comBufPos);
						comBufPos += 4;
						ele.SetAttribute("valueStr",
							((float)val).ToString());
						string sVal = "---";
						if (status == 0 || status == 29)
							sVal = DocumentationUtil.FormattedValue(
								(double)val, int.Parse(ele.GetAttribute("formatInfo")));
						ele.SetAttribute("valueStrFm",
							sVal);
					}
				}

				// physikalischer Wert
				if ((availible & bPhys) != 0)
				{
					// Physical and scaled records are seven bytes: status, unit code, format byte,
					// then the float. The format byte is stored first so that the formatting below
					// can read it.
					ele = block.SelectSingleNode("MW_phys") as XmlElement;
					if (ele != null)
					{
						// Status
						byte status = rdBuffer[comBufPos++];
						ele.SetAttribute("status", ((int)status).ToString());
						// Einheitencode
						int unitCode = rdBuffer[comBufPos++];
						ele.SetAttribute("unitCode",
							unitCode.ToString());
						ele.SetAttribute("unitStr",
							units.Unit(unitCode));
						// Formatinformation
						ele.SetAttribute("formatInfo",
							rdBuffer[comBufPos++].ToString());
						// Wert
						float val = ByteArray.BytesToFloatVVO2(rdBuffer, comBufPos);
						comBufPos += 4;
						ele.SetAttribute("valueStr",
							((float)val).ToString());
						string sVal = "---";
						if (status == 0 || status == 29)
							sVal = DocumentationUtil.FormattedValue(
								(double)val, int.Parse(ele.GetAttribute("formatInfo")));
						ele.SetAttribute("valueStrFm",
							sVal);
					}
				}
				// normierter Wert
				if ((availible & bSkal) != 0)
				{
					ele = block.SelectSingleNode("MW_skal") as XmlElement;
					if (ele != null)
					{
						// Status
						byte status = rdBuffer[comBufPos++];
						ele.SetAttribute("status", ((int)status).ToString());
						// Einheitencode
						int unitCode = rdBuffer[comBufPos++];
						ele.SetAttribute("unitCode",
							unitCode.ToString());
						ele.SetAttribute("unitStr",
							units.Unit(unitCode));
						// Formatinformation
						ele.SetAttribute("formatInfo",
							rdBuffer[comBufPos++].ToString());
						float val = ByteArray.BytesToFloatVVO2(rdBuffer, comBufPos);
						comBufPos += 4;
						ele.SetAttribute("valueStr",
							((float)val).ToString());
						string sVal = "---";
						if (status == 0 || status == 29)
							sVal = DocumentationUtil.FormattedValue(
								(double)val, int.Parse(ele.GetAttribute("formatInfo")));
						ele.SetAttribute("valueStrFm",
							sVal);
					}
				}
				// Zustandswert
				if ((availible & bSchalt) != 0)
				{
					// The switch record is two bytes, a status and a raw value; with status 0 the
					// text is one dictionary entry for zero and another for any nonzero value.
					ele = block.SelectSingleNode("MW_schalt") as XmlElement;
					if (ele != null)
					{
						byte status = rdBuffer[comBufPos++];
						ele.SetAttribute("status", ((int)status).ToString());
						byte val = rdBuffer[comBufPos++];
						ele.SetAttribute("valueStr", ((int)val).ToString());
						if (status == 0)
						{
							// Ok
							if (val == 0)
								ele.SetAttribute("valueStrFm", dictionary.Text("7337"));
							else
								ele.SetAttribute("valueStrFm", dictionary.Text("7338"));
						}
						else
							ele.SetAttribute("valueStrFm", "---");
					}
				}
			}
			catch
			{
				SetBlockError(block, comm.GetParameterStatus(idx));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sets every child of block to "---" and the given status, changing only attributes the
		/// child already has.
		/// </summary>
		public static void SetBlockError(XmlElement block, int status)
		{
			// valueStrFm and status are re-used in Error case.
			XmlAttribute lAttrib;
			foreach (XmlNode node in block.ChildNodes)
			{
				lAttrib = node.Attributes.GetNamedItem("valueStrFm")
					as XmlAttribute;
				if (lAttrib != null)
					lAttrib.Value = "---";
				lAttrib = node.Attributes.GetNamedItem("status")
					as XmlAttribute;
				if (lAttrib != null)
					lAttrib.Value = status.ToString();
			}
		}
	}

	public class EbStatistics
	{
		public bool StateInitialized;
		public int  CommStatus = 0;

		private NetCommWrapper commServer;
		private InstanceVariables devData;
		private DtmContext context;
		private CommPacket comm;

		public EbStatistics(NetCommWrapper commServer, DtmContext context, InstanceVariables devData)
		{
			// Constructor
			this.context = context;
			this.commServer = commServer;
			this.devData = devData;
			StateInitialized = false;
			CommStatus = 0;
		}

		/// <summary>
		/// Returns true when there is nothing more to wait for: the device is not compatible with
		/// version "B", no STATISTIK nodes exist, or the packet has completed. Returns false right
		/// after the packet is built and while it is still running.
		/// </summary>
		public bool CommStatistics(XmlDocument dynVarList)
		{
			if ( !StateInitialized )
			{

				MetScanPrMethods functions =
						DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace) as MetScanPrMethods;
				if ( !functions.IsCompatibleVersion("B", devData) )
					// Pseudo-DynVar since Communications are achieved on parameter basis.
					return true;		// Nothing to be done...
			
				int idx = 0;
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				foreach ( XmlNode node in dynVarList.SelectNodes("DynValues/*/STATISTIK") )
				{
					// The parameter id is the last three characters of the parent element name; a
					// parent named EB_012 gives 12, which becomes the index string "8,0,12,1".
					int parmId = int.Parse(((XmlElement)node.ParentNode).Name.Substring(((XmlElement)node.ParentNode).Name.Length - 3));
					// Save index
					((XmlElement)node).Attributes.GetNamedItem("idx").Value = idx.ToString();
					// Keys run 0, 1, 2 in node order, and each is stored in the node's idx
					// attribute so the poll branch can read the matching result back.
					comm.AddParameter(idx++, 48, true,
						CommJob.IndexBytes("8,0," + parmId.ToString() + ",1"));
				}
				if ( idx == 0 )
					// Pseudo-DynVar since Communications are achieved on parameter basis.
					return true;		// Nothing to be done...
				else
					StateInitialized = true;
				return false;
			} // State Not Initialized
			else
				// State is already initialized
				// Check Communications
				if ( comm.PollAsync() )
				{
					// Values are copied only when the whole packet succeeded; otherwise CommStatus
					// holds the error and the nodes keep their old text.
					CommStatus = comm.GetCommStatus();
					// Set DynVar String values if no error
					if ( CommStatus == 0 )
						foreach ( XmlNode node in dynVarList.SelectNodes("DynValues/*/STATISTIK") )
						{
							int parmId = int.Parse(((XmlElement)node.ParentNode).Name.Substring(((XmlElement)node.ParentNode).Name.Length - 3));
							// Retrieve index
							if ( ((XmlElement)node).Attributes.GetNamedItem("idx").Value != "" )
							{
								int idx = int.Parse(((XmlElement)node).Attributes.GetNamedItem("idx").Value);
								// Set DynVar value
 								((XmlElement)node).Attributes.GetNamedItem("valueStr").Value =
									comm.GetDataString(idx);
							}
						}
					return true;
				}
				return false;
		}
	}


	public class SbStatisticsPM
	{
		public bool StateInitialized;
		public int  CommStatus = 0;

		private NetCommWrapper commServer;
		private InstanceVariables devData;
		private DtmContext context;
		private CommPacket comm;

		public SbStatisticsPM(NetCommWrapper commServer, DtmContext context, InstanceVariables devData)
		{
			// Constructor
			this.context = context;
			this.commServer = commServer;
			this.devData = devData;
			StateInitialized = false;
			CommStatus = 0;
		}

		/// <summary>
		/// Uses a fixed layout, one parameter under key 1 and the single node
		/// DynValues/SB_001/STATISTIK. Unlike EbStatistics it makes no compatibility check and
		/// always waits for the packet.
		/// </summary>
		public bool CommStatistics(XmlDocument dynVarList)
		{
			if ( !StateInitialized )
			{
				comm = commServer.NewCommPacket(NetCommWrapper.Command.upload);
				// Put Statistik Start-Index 1 in parameter 8, subindex 1
				comm.AddParameter(001, 48, true, CommJob.IndexBytes("8,0,1,0"));
				StateInitialized = true;
				return false;
			} // State Not Initialized
			else
				// State is already initialized
				// Check Communications
				if ( comm.PollAsync() )
				{
					CommStatus = comm.GetCommStatus();
					// Set DynVar String values if no error
					if ( CommStatus == 0 )
					{
						// Retrieve index
						XmlNode node = dynVarList.SelectSingleNode("DynValues/SB_001/STATISTIK");
						// Set DynVar value
						node.Attributes.GetNamedItem("valueStr").Value =
							comm.GetDataString(1);
					}
					return true;
				}
				return false;
		}
	}
}
