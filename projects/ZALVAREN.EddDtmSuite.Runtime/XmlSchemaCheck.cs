/*
 * Does a quick structural check of FDT XML documents, not a full schema validation. For each kind
 * of document, a public method pairs a schema file name with an element path and calls the private
 * CheckXmlSchema. CheckXmlSchema requires that path to exist, requires an x:FDT root element, and
 * requires that root's xmlns attribute to contain the schema name as a substring. The string
 * overloads parse the text into an FdtXmlDocument first, and the document overloads reuse an
 * already loaded one.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class XmlSchemaCheck
    {
        /// <summary>
        /// LoadXml is called outside any try, so unparsable text throws to the caller instead of
        /// giving false.
        /// </summary>
        private static bool CheckXmlSchema(string sXmlDocument, string sSchemaName, string sElement)
        {
            FdtXmlDocument doc = new FdtXmlDocument();
            doc.LoadXml(sXmlDocument);
            return CheckXmlSchema(doc, sSchemaName, sElement);
        }

        private static bool CheckXmlSchema(FdtXmlDocument doc, string sSchemaName, string sElement)
        {
            // Starts as true and is cleared by any failed check; both lookups still run after the
            // first one fails.
            bool foundSchema = true;

            try
            {
                FdtXmlElement elem = doc.SelectSingleElement(sElement);
                if (elem == null)
                    foundSchema = false;
                elem = doc.SelectSingleElement("x:FDT");
                if (elem == null)
                    foundSchema = false;
                else
                {
                    string fdt = elem.GetAttribute("xmlns");
                    // A plain substring test: for example, an xmlns attribute ending in
                    // "DTMInitSchema.xml" passes the init check wherever that name appears in the
                    // attribute value.
                    int pos = fdt.IndexOf(sSchemaName);
                    if (-1 == pos)
                        foundSchema = false;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("XmlSchemaCheck Exception: " + ex.Message);
                // Any exception during the lookups counts as the schema not being found.
                foundSchema = false;
            }
            return foundSchema;
        }

        /// <summary>
        /// Schema file names that are looked for inside the root element's xmlns attribute.
        /// </summary>
        private static string schemaDTMInit = "DTMInitSchema.xml";
        private static string schemaDTMOperation = "FDTOperationPhaseSchema.xml";
        private static string schemaDTMFunctionCall = "DTMFunctionCallSchema.xml";
        private static string schemaDTMFunctions = "DTMFunctionsSchema.xml";
        private static string schemaDTMParameter = "DTMParameterSchema.xml";
        private static string schemaDTMUserInformation = "FDTUserInformationSchema.xml";
        private static string schemaDTMFDTInformation = "DTMInformationSchema.xml";
        private static string schemaDTMSystemGuiLabel = "DTMSystemGuiLabelSchema.xml";

        public static bool CheckXmlInitSchema(string sXmlDocument)
        {
            return CheckXmlSchema(sXmlDocument, schemaDTMInit, "x:FDT/fdt:DtmDeviceType");
        }

        public static bool CheckXmlOperationPhaseSchema(string sXmlDocument)
        {
            // The element path here is x:FDT itself, so in practice only the namespace check
            // decides this result.
            return CheckXmlSchema(sXmlDocument, schemaDTMOperation, "x:FDT");
        }

        public static bool CheckXmlFunctionCallSchema(string sXmlDocument)
        {
            return CheckXmlSchema(sXmlDocument, schemaDTMFunctionCall, "x:FDT/x:FDTFunctionCall");
        }

        public static bool CheckXmlInformationSchema(string sXmlDocument)
        {
            return CheckXmlSchema(sXmlDocument, schemaDTMFDTInformation, "x:FDT/x:DtmInfo/x:DtmDeviceTypes/fdt:DtmDeviceType");

        }

        public static bool CheckXmlFunctionsSchema(string sXmlDocument)
        {
            return CheckXmlSchema(sXmlDocument, schemaDTMFunctions, "x:FDT/x:Functions");

        }

        public static bool CheckXmlParameterSchema(string sXmlDocument)
        {
            return CheckXmlSchema(sXmlDocument, schemaDTMParameter, "x:FDT/x:DtmDevice");

        }

        public static bool CheckXmlBasicChannelParameterSchema(string sXmlDocument) { return CheckXmlChannelParameterSchema(sXmlDocument, "Basic"); }

        public static bool CheckXmlHARTChannelParameterSchema(string sXmlDocument) { return CheckXmlChannelParameterSchema(sXmlDocument, "HART"); }

        public static bool CheckXmlPBChannelParameterSchema(string sXmlDocument) { return CheckXmlChannelParameterSchema(sXmlDocument, "Profibus");  }

        public static bool CheckXmlChannelParameterSchema(string sXmlDocument, string sChannelType)
        {
            bool foundSchema;
            // The built name has no ".xml" suffix; for example, "HART" gives
            // "FDTHARTChannelParameterSchema", which still matches an xmlns attribute containing
            // that name followed by ".xml".
            string sSchema = "FDT" + sChannelType + "ChannelParameterSchema";
            foundSchema = CheckXmlSchema(sXmlDocument, sSchema, "x:FDT/x:FDTChannelType");
            return foundSchema;
        }
        public static bool CheckXmlUserInformationSchema(string sXmlDocument)
        {
            return CheckXmlSchema(sXmlDocument, schemaDTMUserInformation, "x:FDT/x:FDTUserInformation");

        }

        public static bool CheckXmlDTMSystemGuiLabelSchema(string sXmlDocument)
        {
            return CheckXmlSchema(sXmlDocument, schemaDTMSystemGuiLabel, "x:FDT/x:SystemGuiLabel");
        }        

        /***** Same Methods, but for already loaded XML documents *****/

        public static bool CheckXmlInitSchema(FdtXmlDocument fdtXmlDocument)
        {
            return CheckXmlSchema(fdtXmlDocument, schemaDTMInit, "x:FDT/fdt:DtmDeviceType");
        }

        public static bool CheckXmlOperationPhaseSchema(FdtXmlDocument fdtXmlDocument)
        {
            return CheckXmlSchema(fdtXmlDocument, schemaDTMOperation, "x:FDT");
        }

        public static bool CheckXmlFunctionCallSchema(FdtXmlDocument fdtXmlDocument)
        {
            return CheckXmlSchema(fdtXmlDocument, schemaDTMFunctionCall, "x:FDT/x:FDTFunctionCall");
        }

        public static bool CheckXmlInformationSchema(FdtXmlDocument fdtXmlDocument)
        {
            return CheckXmlSchema(fdtXmlDocument, schemaDTMFDTInformation, "x:FDT/x:DtmInfo/x:DtmDeviceTypes/fdt:DtmDeviceType");

        }

        public static bool CheckXmlFunctionsSchema(FdtXmlDocument fdtXmlDocument)
        {
            return CheckXmlSchema(fdtXmlDocument, schemaDTMFunctions, "x:FDT/x:Functions");

        }

        public static bool CheckXmlParameterSchema(FdtXmlDocument fdtXmlDocument)
        {
            return CheckXmlSchema(fdtXmlDocument, schemaDTMParameter, "x:FDT/x:DtmDevice");

        }

        public static bool CheckXmlBasicChannelParameterSchema(FdtXmlDocument fdtXmlDocument) { return CheckXmlChannelParameterSchema(fdtXmlDocument, "Basic"); }

        public static bool CheckXmlHARTChannelParameterSchema(FdtXmlDocument fdtXmlDocument) { return CheckXmlChannelParameterSchema(fdtXmlDocument, "HART"); }

        public static bool CheckXmlPBChannelParameterSchema(FdtXmlDocument fdtXmlDocument) { return CheckXmlChannelParameterSchema(fdtXmlDocument, "Profibus"); }

        public static bool CheckXmlChannelParameterSchema(FdtXmlDocument fdtXmlDocument, string sChannelType)
        {
            bool foundSchema;
            string sSchema = "FDT" + sChannelType + "ChannelParameterSchema";
            foundSchema = CheckXmlSchema(fdtXmlDocument, sSchema, "x:FDT/x:FDTChannelType");
            return foundSchema;
        }
        public static bool CheckXmlUserInformationSchema(FdtXmlDocument fdtXmlDocument)
        {
            return CheckXmlSchema(fdtXmlDocument, schemaDTMUserInformation, "x:FDT/x:FDTUserInformation");

        }

        /*		GetDTMChildNodes		*/
        public static bool CheckXmlGetChildNodesSchema(FdtXmlDocument fdtXmlDocument)
        {
            // The schema name is given inline here, and it goes through the same element and
            // namespace checks as the others.
            return CheckXmlSchema(fdtXmlDocument, "DTMSystemTagListSchema.xml", "x:FDT/x:DtmChildList");
        }
    }
}
