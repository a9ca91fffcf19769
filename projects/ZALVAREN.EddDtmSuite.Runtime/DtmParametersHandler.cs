/*
 * Builds and reads the FDT parameter XML document of one DTM instance from its instance variables,
 * and also serves the older single-device item read and write interface. GetParameters builds the
 * XML template once, and again after a language change, then fills in the device tag, bus
 * information and variables and sets the storage-state and data-set-state attributes.
 * SetParameters parses incoming XML, takes the edit lock through OnStartEdit, writes the tag and
 * bus address back and reports the outcome through OnEndEdit. The channel, bus and variable
 * handlers each supply part of the template, and SetInstanceData swaps the device data that all of
 * them work on.
 */
using System;
using System.IO;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime
{

	public class DtmParametersHandler
	{
		/// <summary>
		/// Used by ChangeLanguage and by the item interface, so it must be assigned through
		/// SingleInstanceParameter before those are called.
		/// </summary>
		FdtSingleDeviceParameter singleInstanceParameter = null;
		/// <summary>
		/// Stays true until createNewTemplate has built parameterDom, and ChangeLanguage sets it
		/// again. TypeXml, DescriptorId and GsdFile therefore take effect only when the template is
		/// built next.
		/// </summary>
		bool reInitialize;
		String typeXml;
		FdtXmlDocument parameterDom;
		String descriptorId;
        String gsdFile;
        BusinfoHandler busInfo;
        ChannelHandler channelInfo;
        ChannelHandler vvoChannelInfo;
        ChannelHandlerCommunication commChannel;
		FdtVariablesHandler variables;
		TextProvider dictionary;
		DtmContext context;
		InstanceVariables deviceData;
		Parameters parameterList;
		public event StartVariableEditEventDelegate OnStartEdit;
		public event EndVariableEditEventDelegate OnEndEdit;

		/// <summary>
		/// The two constructors differ only in commChannel; neither sets vvoChannelInfo, which
		/// comes only through VvoChannelInfo.
		/// </summary>
		public DtmParametersHandler(TextProvider dictionary, DtmContext context, Parameters parameterList,InstanceVariables deviceData, BusinfoHandler busInfo, FdtVariablesHandler variables, ChannelHandler channelInfo)
		{
			
			this.reInitialize = true;
			this.context = context;
			this.dictionary = dictionary;
			this.busInfo = busInfo;
			this.variables = variables;
            this.channelInfo = channelInfo;
			this.parameterList = parameterList;
			this.dictionary = dictionary;
			this.parameterDom = new FdtXmlDocument();
			this.deviceData = deviceData;
            commChannel = null;
        }

        public DtmParametersHandler(TextProvider dictionary, DtmContext context, Parameters parameterList, InstanceVariables deviceData, BusinfoHandler busInfo, FdtVariablesHandler variables, ChannelHandler channelInfo, ChannelHandlerCommunication commChannel)
        {

            this.reInitialize = true;
            this.context = context;
            this.dictionary = dictionary;
            this.busInfo = busInfo;
            this.variables = variables;
            this.parameterList = parameterList;
            this.channelInfo = channelInfo;
            this.parameterDom = new FdtXmlDocument();
            this.deviceData = deviceData;
            this.commChannel = commChannel;

        }


		/// <summary>
		/// createNewTemplate inserts this text unchanged after the FDT start tag. It must contain
		/// fdt:DtmDeviceType/fdt:VersionInformation, which that method looks up.
		/// </summary>
		public String TypeXml
		{
			get{return this.typeXml;}
			set{this.typeXml = value;}
		}


		/// <summary>
		/// A text id that the dictionary translates into the descriptor attribute of
		/// VersionInformation.
		/// </summary>
		public String DescriptorId
		{
			get{return this.descriptorId;}
			set{this.descriptorId = value;}
		}

        /// <summary>
        /// A file name in the gsd folder under the DTM path; null or empty skips the GSD step of
        /// the template.
        /// </summary>
        public String GsdFile
        {
            get{ return this.gsdFile;}
            set { gsdFile = value; }
        }

        public BusinfoHandler BusInfo
		{
			get{return this.busInfo;}
			set{busInfo = value;}
		}

        public ChannelHandler ChannelInfo
        {
            get {return this.channelInfo;}
        }

        public ChannelHandler VvoChannelInfo
        {
            get { return this.vvoChannelInfo; }
            set { vvoChannelInfo = value; }
        }

        public ChannelHandlerCommunication CommChannel
        {
            get { return this.commChannel; }
            set { this.commChannel= value; }
        }

		public FdtVariablesHandler VariablesHandler
		{
			get{return this.variables;}
		}

		public FdtSingleDeviceParameter SingleInstanceParameter
		{
			get{ return this.singleInstanceParameter;}
			set{ this.singleInstanceParameter = value; }
		}
	

		/// <summary>
		/// Requires SingleInstanceParameter to be set; the template is rebuilt in the new language
		/// on the next GetParameters.
		/// </summary>
		public void ChangeLanguage(TextProvider dictionary)
		{
			this.dictionary = dictionary;
			singleInstanceParameter.ChangeLanguage(dictionary);
			this.reInitialize = true;
		}


		/// <summary>
		/// Only the channel handlers are given the new data; the bus and variable handlers receive
		/// deviceData as an argument on each call, so they follow the swap.
		/// </summary>
		public void SetInstanceData (InstanceVariables newInstData)
		{
			this.deviceData = newInstData;
			if (channelInfo != null)
				this.channelInfo.SetInstanceData (newInstData);
            if (commChannel != null)
                this.commChannel.SetInstanceData(newInstData);
            if (vvoChannelInfo != null)
                this.vvoChannelInfo.SetInstanceData(newInstData);
		}


		public String GetParameters()
		{
			if (this.reInitialize)
				createNewTemplate();

			// Values are written into the cached document on every call, so the returned XML
			// always reflects the current instance data.
			getTag (parameterDom, deviceData);
			busInfo.GetParameters(parameterDom, deviceData);
			variables.GetParameters(parameterDom, deviceData, dictionary);
			
			String persStr = "persistent";
			// Persistent 0 is written as "transient"; any other value is written as "persistent".
			if (deviceData.Persistent == 0)		//Transient
				persStr = "transient";
			FdtXmlElement xmlEl = parameterDom.SelectSingleElement("x:FDT");
			xmlEl.SetAttribute("fdt:storageState", persStr);

            // DataSetState indexes this table directly: 1 gives default, 2 validModified, 3
            // allDataLoaded, 4 invalidModified and 0 an empty attribute. Values outside 0 to 4
            // throw IndexOutOfRangeException.
            String[] dataStateStr = new String[5] { "", "default", "validModified", "allDataLoaded", "invalidModified" };
			xmlEl.SetAttribute("fdt:dataSetState", dataStateStr[deviceData.DataSetState]);
            // modifiedInDevice is written only for the 1.21 frame, matching the header that
            // createNewTemplate uses.
            if(this.context.Fdt121Frame)
			    xmlEl.SetAttribute("fdt:modifiedInDevice", deviceData.ModifiedInDevice.ToString());
            return parameterDom.Document.OuterXml;
		}


		public void SetParameters (String parameterXml, ref String result, ref bool addressChanged)
		{
			bool OK = false;
			FdtXmlDocument inParameterDom = new FdtXmlDocument (parameterXml);
			// A parse error is reported through result, and neither the lock nor the data is
			// touched.
			if (inParameterDom.ParseError != "")
			{
				result = "Error in SetParameterXML: " + inParameterDom.ParseError;
				OK = false;
			}
			else			
			{
				bool editOk = false;
				String message = "";
				// Without a start-edit handler no lock can be requested, so the call stops with a
				// generic error.
				if (OnStartEdit == null)
				{
					result = "Error in SetParameter";
					return;
				}
				OnStartEdit(this, ref editOk, ref message);
				if (editOk)
				{
					
					// Both setters always run, because |= does not short-circuit, and OK is true
					// if either changed something. Example: same tag and address 3 changed to 4
					// gives false | true = true.
					OK = setTag(inParameterDom, deviceData, ref result);
					OK |= busInfo.SetParameters(inParameterDom, deviceData, ref result, ref addressChanged);

					OnEndEdit (this, OK);
				}
				else
					result = message;
			}
		}


		private void createNewTemplate()
		{
			// header
            String prefix;
            // The 1.21 frame header adds modifiedInDevice, which GetParameters then keeps up to
            // date.
            if (this.context.Fdt121Frame)
                prefix = "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" fdt:storageState=\"transient\" fdt:dataSetState=\"default\" fdt:modifiedInDevice=\"0\">\n";
            else
                prefix = "<FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" fdt:storageState=\"transient\" fdt:dataSetState=\"default\">\n";
			prefix += this.typeXml;

			// element DtmDevice
			SXmlElement dtmDevice = new SXmlElement ("DtmDevice");
			dtmDevice.AddAttribute ("fdt:tag", "");

			// element fdt:ChannelReferences
			SXmlElement channelRefsEl = new SXmlElement("fdt:ChannelReferences");
            if (this.channelInfo != null)
                this.channelInfo.AddChannelRefXmlTemplate(channelRefsEl);       
            if (this.vvoChannelInfo != null)
                this.vvoChannelInfo.AddChannelRefXmlTemplate(channelRefsEl);
            if (this.commChannel != null)
                this.commChannel.AddChannelRefXmlTemplate(channelRefsEl);
			// ChannelReferences is added only when at least one channel handler wrote content into
			// it.
			if (channelRefsEl.Length > 0)
				dtmDevice.AddElement (channelRefsEl);

			// element (BusInformation) (specific)
			String s = busInfo.GetXmlTemplate();
			// An empty bus template, or an empty topology template below, leaves that element out.
			if (s != "")
				dtmDevice.AddElement (s);
            
            if (channelInfo != null)
            {
                s = channelInfo.GetInternalTopologyXmlTemplate();
                if (s != "")
                    dtmDevice.AddElement(s);
            }
            // Variables
            dtmDevice.AddElement (variables.GetXmlTemplate());

			// The document is parsed once from the joined text; all later steps work on
			// parameterDom.
			this.parameterDom.LoadXml (prefix + dtmDevice.XML + "\n</FDT>");

            // set descriptorId
			FdtXmlElement _xmlEl = parameterDom.SelectSingleElement ("x:FDT/fdt:DtmDeviceType/fdt:VersionInformation");
			// _xmlEl keeps pointing at VersionInformation, and the GSD step below writes to its
			// parent, the DtmDeviceType element.
			_xmlEl.SetAttribute ("descriptor", this.dictionary.Text(descriptorId));
			
			// set variable labels

			variables.SetLabels (parameterDom, this.dictionary);
            // set GSD file
            if ((this.gsdFile != "") && (this.gsdFile != null))
            {
                // If the file is missing or cannot be read, deviceTypeInformation keeps "GSD File
                // missing:" plus the path, so the attribute is still written.
                String gsdFilename = Path.Combine(context.DtmPath, "gsd\\" + gsdFile);
                String deviceTypeInformation = "GSD File missing:" + gsdFilename;
                if (File.Exists(gsdFilename))
                {
                    try
                    {
                        StreamReader sr = File.OpenText(gsdFilename);
                        deviceTypeInformation = sr.ReadToEnd();
                        sr.Close();
                    }
                    catch
                    {
                        Debug.Write("GSD File missing:" + gsdFilename);
                    }
                    finally
                    {
                    }
                }
                // The DtmDeviceType element from TypeXml must already carry a
                // deviceTypeInformation attribute; deviceTypeInformationPath is optional and set
                // only when present.
                _xmlEl.Element.ParentNode.Attributes.GetNamedItem("deviceTypeInformation").Value = deviceTypeInformation;
                if (_xmlEl.Element.ParentNode.Attributes.GetNamedItem("deviceTypeInformationPath") != null) _xmlEl.Element.ParentNode.Attributes.GetNamedItem("deviceTypeInformationPath").Value = Path.Combine(context.DtmPath, "gsd\\" + gsdFile);
            }
			// This flag is cleared only after the whole template is built, so an exception above
			// leaves it set and the next GetParameters builds again.
			this.reInitialize = false;
		}


		/// <summary>
		/// Fills the fdt:tag attribute, which the template creates empty, with the DeviceTag
		/// variable.
		/// </summary>
		private void getTag (FdtXmlDocument parameterDom, InstanceVariables deviceData)
		{
			FdtXmlElement _xmlEl = parameterDom.SelectSingleElement ("x:FDT/x:DtmDevice");
			_xmlEl.SetAttribute ("fdt:tag", deviceData.GetVariable("DeviceTag").ValueStr);
		}


		/// <summary>
		/// Returns true and marks DeviceTag validModified only when the tag text differs; result is
		/// not written here.
		/// </summary>
		bool setTag (FdtXmlDocument parameterDom, InstanceVariables deviceData, ref String result)
		{
			FdtXmlElement _xmlEl = parameterDom.SelectSingleElement ("x:FDT/x:DtmDevice");
			String tagOld = deviceData.GetVariable("DeviceTag").ValueStr;
			String tagNew = _xmlEl.GetAttribute("fdt:tag");
			if (tagOld != tagNew)
			{
				deviceData.GetVariable("DeviceTag").ValueStr = tagNew;
                deviceData.GetVariable("DeviceTag").Status = InstanceVariables.InstanceDataStatusTypes.validModified;
				return true;
			}
			else
				return false;
		}		


		#region DtmSingleDeviceParameter - interface (old interface for 1.21)
		public String GetItemList()
		{
			return singleInstanceParameter.GetItemList();
		}


		public String Read (String itemSelectionList)
		{
			FdtSingleDeviceParameter.RequestType requestType = FdtSingleDeviceParameter.RequestType.read;
			DtmItemListItem[] itemArray = singleInstanceParameter.GetItemsFromRequest (itemSelectionList, ref requestType);
			InstanceVariable var;
	
			foreach (DtmItemListItem item in itemArray)
			{
				// A found item gets its current text and is flagged invalid when its status is
				// invalidModified; an unknown id is flagged on its own item and does not fail the
				// request.
				var = deviceData.GetVariable(item.Id);
				if (var != null)
				{
					item.Value = var.ValueStr;
                    if(var.Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
                        item.InvalidValue = true;
				}
				else
					item.UnknownItem = true;
			}
			return singleInstanceParameter.GetResponseXml (itemArray, requestType, "");
		}


		public String Write (String itemList)
		{
			FdtSingleDeviceParameter.RequestType requestType = FdtSingleDeviceParameter.RequestType.write;
			DtmItemListItem[] itemArray;
			bool OK = true;
			String message = "";
			InstanceVariable var;
			String oldValue;


			itemArray = singleInstanceParameter.GetItemsFromRequest (itemList, ref requestType);
			// With no start-edit handler OK stays true and writes go ahead; if the handler
			// refuses, every item is answered with NoLock.
			if (OnStartEdit != null)
				OnStartEdit (this, ref OK, ref message);
            DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
			foreach (DtmItemListItem item in itemArray)
			{
					if(!OK)
						item.NoLock = true;
					else
					{
						var = deviceData.GetVariable(item.Id);
						if (var != null)
						{
							String minValue = "", access = "", type = "";
							DtmMethodArgument argum;

							singleInstanceParameter.GetItemProperties (item.Id, ref type, ref access, ref minValue);
							// An access value of "0" marks the item read-only, so it is rejected
							// as write protected.
							if(access == "0")
							{
								item.InvalidValue = true;
								item.ErrorDescription="Write Protected";
							}
							else
							{
								oldValue = var.ValueStr;
								item.OriginalValue = oldValue;

                                // The value must first pass the item's own check and then the
                                // device family's ChangeVariable, either of which can reject it.
                                if (!this.singleInstanceParameter.CheckValue(item))
									item.InvalidValue = true;
								else
								{
                                    argum = new DtmMethodArgument(deviceData, context, dictionary,0,parameterList);
                                    if (!functions.ChangeVariable(item.Id, item.Value, argum, parameterList))
										item.InvalidValue = true;
								}
							}
							// Each known item reports the value the instance data holds after the
							// attempt, so a rejected write returns what is stored.
							item.Value =  deviceData.GetVariable(item.Id).ValueStr;
						}
						else
							item.UnknownItem = true;
				}
			}
			// OnEndEdit receives true whatever the results of the individual items were.
			if (OnEndEdit != null)
				OnEndEdit(this,true);
			return singleInstanceParameter.GetResponseXml (itemArray, requestType, "") ;
		}


		public String ErrorResponse (String itemList)
		{
			return "";
		}
		#endregion DtmSingleDeviceParameter - interface (old interface for 1.21)
	}
}
