using System.Xml;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime {
    /// <summary>
    /// Stellt eine konkrete Ausbaustufe der HART-Implementierung dar
    /// </summary>
    public abstract class ChannelHandler {
	    
        /// <summary>
        /// Handlers receive success and name by reference; SetChannelParameter reads success
        /// afterwards to decide whether to continue.
        /// </summary>
        public event StartVariableEditEventDelegate OnStartEdit;
		public event EndVariableEditEventDelegate OnEndEdit;
        
        /// <summary>
        /// Gerätedaten aus CatalogService.interface.GetDeviceType.
        /// </summary>
        protected Runtime.DeviceDescription.VvoDeviceTypeInfo typeInfo;

        /// <summary>
        /// DtmContext.
        /// </summary>
        protected DtmContext context;
		
		/// <summary>
        /// Versionsinformationen.
        /// </summary>
        protected string versionInformation;

        /// <summary>
        /// Gerätevariablen.
        /// </summary>
        protected InstanceVariables deviceData;

        /// <summary>
        /// Wörterbuch.
        /// </summary>
        protected TextProvider dictionary;

        /// <summary>
        /// Gerätetreiberschnittstelle über den Protocolskanal.
        /// </summary>
        protected NetCommWrapper s;

        /// <summary>
        /// Derived channel types supply their own channel reference and topology XML.
        /// </summary>
        public abstract void AddChannelRefXmlTemplate(SXmlElement el);
        public abstract string GetInternalTopologyXmlTemplate();
        
        
        /// <summary>
        /// Legt neue Kanäle an.
        /// </summary>
        /// <param name="channels">Collection der anzulegenden Kanäle.</param>
        /// <param name="boCallback">liefert Deviceapi.</param>
        public abstract void CreateFdtChannels(ChannelCollection channels, VVO.EddDtmSuite.Runtime.IDtmBo boCallback);

        /// <summary>
        /// Konstructor.
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="context">DtmContext</param>
        /// <param name="devData">instanzabhängige Gerätevariablen.</param>
        /// <param name="dictionary">Wortbibliothek</param>
        public ChannelHandler(Runtime.DeviceDescription.VvoDeviceTypeInfo typeInfo, DtmContext context, InstanceVariables devData, TextProvider dictionary) {
            // No argument is checked for null; SetChannelParameter later dereferences deviceData.
            this.typeInfo = typeInfo;
            this.context = context;
            this.deviceData = devData;
            this.dictionary = dictionary;
        }
        
        /// <summary>
        /// Instanzdaten übergeben.
        /// </summary>
        /// <param name="newInstData">instanzabhängige Gerätevariablen.</param>
        public void SetInstanceData(InstanceVariables newInstData) {
            // Replaces the variables used by later SetChannelParameter calls; edits already
            // applied stay in the previous instance.
            deviceData = newInstData;
        }

        /// <summary>
        /// Kanal-Schnitstelle übergeben.
        /// </summary>
        /// <param name="commServer">Kanal-Schnittstelle</param>
        public void SetCommServer(NetCommWrapper commServer) {
            // Stored only; this class does not use it itself.
            s = commServer;
        }


        /// <summary>
        /// Parameter aktualisieren.
        /// </summary>
        /// <param name="channelIndex">Index des zu aktualisierenden Kanals.</param>
        /// <param name="protocolId">Kommunikationsprotokoll.</param>
        /// <param name="XmlDocument">Kanalparameter.</param>
        /// <param name="success">if = true - Update erfolgreich.</param>
        protected void SetChannelParameter(int channelIndex, string protocolId, string XmlDocument, ref bool success) {
            // success starts false so every early return (parse error, no start-edit handler,
            // refused start) reports failure to the caller.
            success = false;
            string name = "";
            bool variableChanged = false;
            FdtXmlDocument doc = new FdtXmlDocument(XmlDocument);
            if (doc.ParseError != "")
                return;
            // With no start-edit subscriber nothing is changed and success stays false; the
            // handler must set success to true to allow the update.
            if(OnStartEdit!=null)
                OnStartEdit(this, ref success, ref name);
            else
				return;
			
            // If the start-edit handler refused, OnEndEdit is not raised either, so start and end
            // notifications stay paired only for accepted edits.
            if (!success)
                return;
            // A document without an FDTChannel element still counts as success and raises
            // OnEndEdit with variableChanged false.
            FdtXmlElement xmlChannel = doc.SelectSingleElement("x:FDT/x:FDTChannel");
            if (xmlChannel != null) {
                // Assumes ChannelTag is an InstanceVariableArray with an entry at channelIndex;
                // another variable type or an out-of-range index throws after OnStartEdit has
                // already been raised.
                InstanceVariable tag = ((deviceData.GetVariable("ChannelTag") as InstanceVariableArray).Variables[channelIndex]);
                // Only a differing value is written and marked Changed, so resending the same tag
                // leaves the status untouched and variableChanged false.
                if ( xmlChannel.GetAttribute("fdt:tag") != tag.ValueStr) {
                    tag.ValueStr = xmlChannel.GetAttribute("fdt:tag");
                    tag.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    variableChanged = true;
                }
 
                // The variable name is spelled "Assignement" while the XML attribute is
                // "protectedByChannelAssignment"; both must match their sources exactly.
                tag = ((deviceData.GetVariable("ProtectedByChannelAssignement") as InstanceVariableArray).Variables[channelIndex]);
                if ( xmlChannel.GetAttribute("protectedByChannelAssignment") != tag.ValueStr) {
                    tag.ValueStr = xmlChannel.GetAttribute("protectedByChannelAssignment");
                    tag.Status = InstanceVariables.InstanceDataStatusTypes.validModified;
                    variableChanged = true;
                }

            }
            // Reached only after a successful start-edit, so subscribers see a matching end for
            // each accepted start.
            if(OnEndEdit!=null)
                OnEndEdit(this,variableChanged);
        }

        /// <summary>
        /// Zurücksetzten und freigabe der bisher hergestellten Kommunikationsverbindungen.
        /// </summary>
        /// <param name="channels"></param>
        public virtual void ReleaseChannels(ChannelCollection channels) {
        }

        /// <summary>
        /// Markiert den Anfang der Manipulation der Gerätedaten.
        /// </summary>
        public void StartEdit() {
            // The result of the start-edit handler is discarded here, so callers cannot tell
            // whether editing was allowed.
            if (OnStartEdit != null) {
                bool success = false;
                string name = "";
                OnStartEdit(this, ref success, ref name);
            }
        }

        /// <summary>
        /// Markiert das Ende der Manipulation der Gerätedaten.
        /// </summary>
        /// <param name="variableChanged"></param>
        public void EndEdit(bool variableChanged) {

            if (OnEndEdit != null)
                OnEndEdit(this, variableChanged);

        }


        /// <summary>
        /// Versionsinformationen.
        /// </summary>
        public string VersionInformation
        {
            get { return versionInformation; }
            set { versionInformation = value; }
        }

    }

}
