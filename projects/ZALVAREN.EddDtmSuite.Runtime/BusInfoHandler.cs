/*
 * Maps bus addressing between a device's instance variables and the BusInformation part of an FDT
 * parameter XML document. The abstract base keeps the device type info and DTM context for its
 * subclasses. Each subclass supplies an XML template for the element, copies the current value
 * into a parameter document and reads it back. The HART variant keeps a single slave address in
 * the TargetAddress variable.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public abstract class BusinfoHandler
	{
		protected VvoDeviceTypeInfo typeInfo;
		protected DtmContext context;

        public abstract String GetXmlTemplate();
        public abstract void GetParameters(FdtXmlDocument parameterDom, InstanceVariables deviceData);
        /// <summary>
        /// Implementations return whether the device data changed; result and addressChanged are
        /// passed by reference so the caller can read them back.
        /// </summary>
        public abstract bool SetParameters (FdtXmlDocument parameterDom, InstanceVariables deviceData, ref String result, ref bool addressChanged);

		public BusinfoHandler(VvoDeviceTypeInfo typeInfo, DtmContext context)
		{
			this.typeInfo = typeInfo;
			this.context = context;
		}
	}


	public class BusinfoHandlerHART : BusinfoHandler
	{
		public BusinfoHandlerHART (VvoDeviceTypeInfo typeInfo, DtmContext context) : 
				base (typeInfo, context)
		{
		}


		public override String GetXmlTemplate()
		{
			SXmlElement elTemplate = new SXmlElement("BusInformation");
			// The template starts with address 0; GetParameters later overwrites it and expects
			// this element at x:FDT/x:DtmDevice/x:BusInformation/x:SlaveAddress.
			elTemplate.AddElement ("<SlaveAddress slaveAddress=\"0\"/>");
			return elTemplate.XML;
		}


		public override void GetParameters (FdtXmlDocument parameterDom, InstanceVariables deviceData)
		{
			FdtXmlElement _xmlEl = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation/x:SlaveAddress");
			_xmlEl.SetAttribute ("slaveAddress", deviceData.GetVariable ("TargetAddress").ValueStr);
		}


		public override bool SetParameters (FdtXmlDocument parameterDom, InstanceVariables deviceData, ref String result, ref bool addressChanged)
		{
			bool OK = true;
			String addressOld = deviceData.GetVariable("TargetAddress").ValueStr;
			FdtXmlElement _xmlEl = parameterDom.SelectSingleElement("x:FDT/x:DtmDevice/x:BusInformation/x:SlaveAddress");
			String addressNew = _xmlEl.GetAttribute("slaveAddress");
			// Addresses are compared as text, so "5" and "05" count as a change. The method
			// returns true only when the address differs, and addressChanged is only ever set to
			// true here, so an unchanged address keeps the caller's value.
			if (addressOld != addressNew)
			{
				deviceData.GetVariable("TargetAddress").ValueStr = addressNew;
				addressChanged = true;
				OK = true;
			}
			else
				OK = false;
			return OK;
		}
	}
}
