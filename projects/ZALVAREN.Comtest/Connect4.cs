/*
 * Opens a CONNECT through the VvoUsbComm driver for a given serial number. On success it records
 * the device's actual serial number and its USB vendor and product IDs from the driver's XML
 * device list. Every failure path clears the driver handle and leaves a message in LastError, so
 * callers check LastError after construction and call Close when done.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using VvoUsbComm;

namespace ZALVAREN.Comtest
{
	/// <summary>
	/// Provide access to the CONNECT (Family 4)
	/// 
	/// Die Klasse Connect4 kapselt den Zugriff auf einen CONNECT (Familie 4).
	/// </summary>
	internal class Connect4
	{
		/// <summary>
		/// Driver handle. It is null whenever opening failed or Close has already run, which makes
		/// Close do nothing in those cases.
		/// </summary>
		private cUsbConnectionClass usb = null;

		public int ActualSerialNumber = 0;
		public string LastError = "";
		public ushort usbVendorId = 0;
		public ushort usbProductId = 0;
		
		public Connect4(int targetSerialNumber)
		{
			short usbErrorCode = (short)VVOUsbStatus.vvoUsbSuccess;
			try
			{
				usb = new cUsbConnectionClass();
				int ProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
				object[] parameters = { targetSerialNumber.ToString(), ProcessId.ToString() };
				// The driver receives the wanted serial number and this process's id, both as
				// strings.
				usbErrorCode = (short)usb.VVOFunction("OpenUsb", ref parameters);
			}
			catch (Exception ex) 
			{
				LastError = "Error initializing USB driver: " + ex.Message;
				usbErrorCode = 5;
			}
			switch (usbErrorCode) 
			{
				// CONNECT found, installed and closed
				case (int)VVOUsbStatus.vvoUsbSuccess:
					object[] noParameters = { "" };
					this.ActualSerialNumber = (int)usb.VVOFunction("GetConnectSnr", ref noParameters);
					string xml = (string)usb.VVOFunction("GetConnectList", ref noParameters);
					XmlDocument XmlDoc = new XmlDocument();
					// With no resolver set, LoadXml fetches no external DTDs or entities.
					XmlDoc.XmlResolver = null;
					XmlDoc.LoadXml(xml);
					
					// Matches by serial number: snr 12345678 gives
					// /connects/connect[@snr=12345678], and vendorId and productId are parsed from
					// that node.
					XmlNode node = XmlDoc.SelectSingleNode("/connects/connect[@snr=" + this.ActualSerialNumber.ToString() + "]");
					if (node != null)
					{
						this.usbVendorId = ushort.Parse(node.Attributes.GetNamedItem("vendorId").Value);
						this.usbProductId = ushort.Parse(node.Attributes.GetNamedItem("productId").Value);
						LastError = "";
					}
					else
					{
						usb = null; 
						LastError = "CONNECT not found"; 
					}
					break;

				case (int)VVOUsbStatus.vvoUsbNoConnectInstalled: 
					usb = null; 
					LastError = "No CONNECT found"; 
					break;
				
				case (int)VVOUsbStatus.vvoUsbConnectNotClosed:  
					usb = null; 
					LastError = "CONNECT in use"; 
					break;
				
				case (int)VVOUsbStatus.vvoUsbProtocoll: 
					usb = null; 
					LastError = "CONNECT protocol error"; 
					break; 
				
				case (int)VVOUsbStatus.vvoUsbDriverNotInstalled: 
					usb = null; 
					LastError = "CONNECT not found"; 
					break;  
				
				default: 
					usb = null; 
					// Only fills LastError if nothing earlier has set it.
					if (LastError == "") LastError = "Undefined error code from USB driver"; 
					break;
			}
		}

		/// <summary>
		/// Close() schliesst das Device.
		/// </summary>
		public void Close()
		{
			if (usb != null)
			{
				try
				{
					object[] noParameters = { "" };
					usb.VVOFunction("CloseUsb", ref noParameters);
				}
				catch (Exception ex) 
				{
					MessageBox.Show("Error closing USB driver: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}	
				// Cleared even when CloseUsb threw, so a second Close does nothing.
				usb = null;
			}
		}
	}
}
