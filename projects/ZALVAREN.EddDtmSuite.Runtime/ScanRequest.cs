/*
 * Waits for the result of a bus scan started elsewhere and passes it on to whoever asked for it.
 * The constructor subscribes to the communication server's scan events and creates a progress
 * manager. Progress events advance a cyclic progress bar until a result arrives. A result topic is
 * accepted only if it matches the Fdt121 flag and whether busCategory is HART, so callers must set
 * these public fields before the result arrives. An accepted result is routed by the prefix of
 * invokeId; then OnFinished is raised and the handler unsubscribes.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;

using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace ZALVAREN.EddDtmSuite.Runtime
{
    public class ScanRequest
    {
        public delegate void FinishDelegate();

        /// <summary>
        /// Its prefix selects how a scan result is delivered, and the text after the prefix is
        /// passed to the receiver.
        /// </summary>
        private string invokeId;

        private DtmContext context;
        private NetCommWrapper commServer;
        private ProgressManager progress;
        private VvoCommWrapper.CommChannelClass channel;
        private ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary;

        public bool Fdt121;

        public string busCategory;
        public string busType;
        public bool HardwareScan;
        public string addressRange;

        private bool finished;
        private int progressPercent;
        public event System.EventHandler OnFinished;

        public ScanRequest(string invokeId, NetCommWrapper commServer, DtmContext context,
            VvoCommWrapper.CommChannelClass channel, ZALVAREN.EddDtmSuite.Runtime.Text.TextProvider dictionary)
        {
            this.commServer = commServer;
            this.context = context;
            this.invokeId = invokeId;
            this.channel = channel;
            this.dictionary = dictionary;

            this.addressRange = "";
            Fdt121 = false;
            busCategory = "";
            busType = "";
            HardwareScan = false;

            finished = false;
            progressPercent = 0;
            commServer.OnScanEvent += new NetCommWrapper.OnScanEventsDelegate(commServer_OnScanEvent);
            progress = new ProgressManager(context.SpecificFunctionContext.FdtContainer, context.DtmSystemTag);
        }

        private void commServer_OnScanEvent(object sender, string topic, string responseData)
        {
            bool ev = false;

        // Each result topic is accepted in only one combination of protocol flag and HART or
        // non-HART bus category; "scanlist" and unknown topics never end the scan.
        switch (topic)
        {
            case "hart":
                if ((!Fdt121) && (busCategory == FdtConst.CatId_HART)) ev = true;
                break;

            case "hart121":
                if ((Fdt121) && (busCategory == FdtConst.CatId_HART)) ev = true;
                break;

            case "vvo":
                if ((!Fdt121) && (busCategory != FdtConst.CatId_HART)) ev = true;
                break;

            case "vvo121":
                if ((Fdt121) && (busCategory != FdtConst.CatId_HART)) ev = true;
                break;

            case "scanlist":
                ev = false;
                break;

            case "progress":
                if (!finished)
                {
                    // Progress increments accumulate and wrap to 5 on reaching 100; for example,
                    // 90 plus 15 gives 105, which shows as 5, so the bar keeps cycling until a
                    // result arrives.
                    progressPercent += int.Parse(responseData);
                    if (progressPercent >= 100) progressPercent = 5; // Cyclic progress (not direct done) only for User Interface
                    progress.NewProgress(new ProgressInfo(CommJob.JobTypes.scanFdt, dictionary.Text("6140"),
                        progressPercent, true), true);
                }
                break;
        }//switch topic

            if (ev)
            {
                // Setting finished stops later progress events from overwriting the 100 percent
                // shown here.
                finished = true;
                progress.NewProgress(new ProgressInfo(CommJob.JobTypes.scanFdt, dictionary.Text("6140"), 100, false), true);

                if (invokeId.StartsWith("ScanAddByInvokedFunction:") || invokeId.StartsWith("ScanAddByUserControl") )
                {
                    channel.EvalScanResponseAddChildren(responseData);
					
                    //SpecificFunction
                    if (invokeId.StartsWith("ScanAddByInvokedFunction:"))
                    {
                        // For example, "ScanAddByInvokedFunction:Foo" passes "Foo" to
                        // OnInvokedFunctionFinished.
                        string functionName = invokeId.Substring("ScanAddByInvokedFunction:".Length);
                        try
                        {
                            context.SpecificFunctionContext.DtmEvents.OnInvokedFunctionFinished(functionName, true);
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("+DtmBo ->DtmEvents.OnInvokedFunctionFinished Error:" + ex.Message);
                        }
                    }
                }
                else if (invokeId.StartsWith("ScanByChannel:"))
                {
                    string channelInvokeId = invokeId.Substring("ScanByChannel:".Length);
                    if (Fdt121)
                    {
                        // For Fdt121, the bus category is written into the ScanIdentifications
                        // element before the XML goes to the container, which must implement
                        // IDtmScanEvents; otherwise nothing is delivered.
                        FdtXmlDocument sid = new FdtXmlDocument(responseData);
                        FdtXmlElement fidId = sid.SelectSingleElement("FDT/DevScanId:ScanIdentifications");
                        fidId.SetAttribute("fdt:busCategory", busCategory);

                        try // Reason for using scanner event: logical layer situated in DTM.
                        {
                            object anyDtmObject = context.SpecificFunctionContext.FdtContainer;
                            Jigfdt.Fdt100.IDtmScanEvents generalDtmScannerEvent = anyDtmObject as Jigfdt.Fdt100.IDtmScanEvents;
                            if (generalDtmScannerEvent != null) generalDtmScannerEvent.OnScanResponse(channelInvokeId, sid.Document.OuterXml);
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("+MainView ->DtmEvents.OnScanResponse Error:" + ex.Message);
                        }
                    }
                    else
                    {
                        try
                        {
                            context.SpecificFunctionContext.DtmEvents.OnScanResponse(channelInvokeId, responseData);
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("+MainView ->DtmEvents.OnScanResponse Error:" + ex.Message);
                        }
                    }
                }

                // Exceptions from the receivers above are only logged, so OnFinished is still
                // raised and the handler is still removed.
                if (OnFinished != null) OnFinished(this, new EventArgs());
                // Unsubscribing ensures one request handles at most one result, even if further
                // scan events arrive.
                commServer.OnScanEvent -= commServer_OnScanEvent;
            }

        }//commServer_OnScanEvent
    }//ScanRequest
}
