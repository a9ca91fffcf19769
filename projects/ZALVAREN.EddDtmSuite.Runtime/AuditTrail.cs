/*
 * Records device parameter changes and device functions as audit trail events for the FDT
 * container. StartSession keeps a serialized copy of the device data as a baseline. EndSession
 * takes a second copy and compares each variable's ValueStr. For every changed parameter that has
 * a label and is not dynamic, it builds AuditTrailEvent XML, reparses it to swap in label text and
 * display values, and sends it between OnStartTransaction and OnEndTransaction. The current data
 * then becomes the next baseline. AuditTrailFunctionEvent sends one upload, download or reset
 * event the same way.
 */
using System;
using System.Xml.XPath;
using System.Diagnostics;
using Jigfdt.Fdt100;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	/// <summary>
	/// Auditrail support.
	/// </summary>
	public class AuditTrail
	{
		private DtmContext context;
		private IDtmAuditTrailEvents container;
		private TextProvider dictionary;

		private InstanceVariables oldDevData;
		private InstanceVariables newDevData;

		private Parameters parList;
		private bool sessionActive;
		private bool enabled;

		public AuditTrail(DtmContext context, TextProvider dictionary, bool enabled) 
		{
			this.context = context;
			this.dictionary = dictionary;
			oldDevData = null;
			this.enabled = enabled;
			sessionActive = false;

			// The cast uses as, so a container without IDtmAuditTrailEvents leaves this null, and
			// every public method then returns without reporting anything.
			container = context.SpecificFunctionContext.FdtContainer as IDtmAuditTrailEvents;
		}

		/// <summary>
		/// EndSession returns at once while this is null, and in that case it also skips refreshing
		/// the baseline.
		/// </summary>
		public Parameters ParameterList 
		{
			get {return parList;}
			set {parList = value;}
		}

		public TextProvider Dictionary 
		{
			get {return dictionary;}
			set {dictionary = value;}
		}

		public void StartSession(InstanceVariables devData)
		{
			if (container != null && enabled) 
			{
				// The baseline is rebuilt from the serialized form rather than kept as the passed
				// reference, so EndSession compares against the values as they were at this call.
				oldDevData = InstanceVariables.DeSerialize(devData.Serialize());
				sessionActive = true;
			}
		}

		public void EndSession(InstanceVariables devData) 
		{
			int i = 0;

			// A session must have been started with an accepting container and the trail enabled;
			// otherwise nothing is sent and the baseline stays as it was.
			if (container == null || parList == null || !sessionActive || !enabled)
				return;

			try 
			{
				// Events are built only when the container accepts the transaction, and
				// OnEndTransaction is called only on that path.
				if (container.OnStartTransaction(context.DtmSystemTag)) 
				{
					newDevData = InstanceVariables.DeSerialize(devData.Serialize());

					if (oldDevData != null)
					{
						ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement root = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("FDT");
						root.AddAttribute("xmlns", "x-schema:DTMAuditTrailSchema.xml");
						root.AddAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");

						// Variables absent from the new snapshot are skipped. Values are compared
						// as strings, so "1.0" against "1" counts as a change.
						foreach(InstanceVariable devVar in oldDevData.Variables)
						{
							InstanceVariable oldVar = newDevData.GetVariable(devVar.ID);
							if (oldVar != null && devVar.ValueStr != oldVar.ValueStr)
							{
								Parameter par = parList.Items.GetItemByName(devVar.ID);
								if (par != null)
								{
									// Dynamic parameters and parameters without a LabelId are
									// never reported, even when their value changed.
									bool dynamic = (bool)par.GetPropertyValue("Dynamic", false);
									string labelId = (string)par.GetPropertyValue("LabelId", "");
									if (labelId != "" && !dynamic)
									{
										ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement xevent = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("AuditTrailEvent");
										ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement xvar = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("AuditTrailVariableEvent");
										xvar.AddAttribute("fdt:name", devVar.ID);
										ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement xsrc = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("ChangedFrom");
										ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement xdst = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("ChangedTo");
										ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement xel = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("AuditTrailVariable");
										// The display value is left empty here and filled in after
										// reparsing, from the old and new snapshots respectively.
										xel.AddAttribute("fdt:display", "");
										xsrc.AddElement(xel);
										xdst.AddElement(xel);
										xvar.AddElement(xsrc);
										xvar.AddElement(xdst);
										xevent.AddElement(xvar);
										root.AddElement(xevent);
										i++;
									}
								}
							}
						}

						// i counts the events built; with none, nothing is sent, but the
						// transaction is still ended below.
						if (i > 0)
						{
							FdtXmlDocument doc = new FdtXmlDocument(root.XML);
							string err = doc.ParseError;
							// The reparsed document lets elements be found by x-prefixed paths.
							// The fdt:name written above is still the variable ID, used to find
							// the parameter again before it is replaced with the label text.
							foreach(FdtXmlElement ev in doc.SelectSingleElement("x:FDT").SelectElements("x:AuditTrailEvent/x:AuditTrailVariableEvent"))
							{
								string name = ev.GetAttribute("fdt:name");
								Parameter par = parList.Items.GetItemByName(name);
								string labelId = (string)par.GetPropertyValue("LabelId", "");
								ev.SetAttribute("fdt:name", dictionary.Text(labelId));
								setAuditTrailVariable(par, oldDevData, ev.SelectSingleElement("x:ChangedFrom/x:AuditTrailVariable"));
								setAuditTrailVariable(par, newDevData, ev.SelectSingleElement("x:ChangedTo/x:AuditTrailVariable"));
							}
							container.OnAuditTrailEvent(context.DtmSystemTag, doc.Document.InnerXml);
						}
					}
					container.OnEndTransaction(context.DtmSystemTag);
				}
			}
			catch(Exception ex)
			{
				// An exception raised after OnStartTransaction skips OnEndTransaction and is
				// written only to debug output.
				Debug.WriteLine("EndSession Error: "+ex.Message, "AuditTrail");
			}
			// This runs after both success and exception, so each change is reported once;
			// sessionActive stays true for the next EndSession.
			oldDevData = InstanceVariables.DeSerialize(devData.Serialize());
		}

		private void setAuditTrailVariable(Parameter par, InstanceVariables devData, FdtXmlElement xvar) 
		{
			if (xvar == null || par == null || !enabled)
				return;

			// The same parameter is formatted from whichever snapshot is passed, giving the
			// ChangedFrom text from old data and the ChangedTo text from new data.
			string value = DocumentationUtil.FormattedVariableValue(par.Name, context, devData, par, dictionary, 0);
			xvar.SetAttribute("fdt:display", value);
		}

		public enum AuditTrailFunctions 
		{
			upload,
			download,
			reset
		}

		public void AuditTrailFunctionEvent(AuditTrailFunctions function) 
		{
			if (container == null || !enabled)
				return;

			string func = "";
			// Any value outside the three enum members returns without starting a transaction.
			switch(function) 
			{
				case AuditTrailFunctions.upload:
					func = "Upload"; break;
				case AuditTrailFunctions.download:
					func = "Download"; break;
				case AuditTrailFunctions.reset:
					func = "Reset"; break;

				default:
					return;
			}
			try 
			{
				if (container.OnStartTransaction(context.DtmSystemTag)) 
				{
					ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement root = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("FDT");
					root.AddAttribute("xmlns", "x-schema:DTMAuditTrailSchema.xml");
					root.AddAttribute("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");
					ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement xevent = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("AuditTrailEvent");
					ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement xfuncEvent = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.SXmlElement("AuditTrailFunctionEvent");
					xfuncEvent.AddAttribute("fdt:display", func);
					xevent.AddElement(xfuncEvent);
					root.AddElement(xevent);
					// This event is sent straight from the built XML, without the reparse that
					// EndSession uses.
					container.OnAuditTrailEvent(context.DtmSystemTag, root.XML);
					container.OnEndTransaction(context.DtmSystemTag);
				}
			}
			catch(Exception ex) 
			{
				Trace.WriteLine("AuditTrailFunctionEvent Error: "+ex.Message, "AuditTrail");
			}
		}
	}
}
