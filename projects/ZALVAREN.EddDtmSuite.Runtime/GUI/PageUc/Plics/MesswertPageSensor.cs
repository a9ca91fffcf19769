/*
 * Shows a sensor's measured values on one page: a horizontal bar graph for a percent value, a list
 * with one entry and one picture page per measured value, a red simulation label and a status
 * control with a manual refresh. AddInitialisation, through initialisationP2, asks the namespace's
 * function set for the measured-value list, keeps it in mwList and builds the list entries keyed
 * by each item's Name. ServiceCallback passes only dynamic-values results to updateValuesP2, which
 * looks up the same Names in the result XML. So mwList must be filled before the first update.
 * Language, parameter and online-state changes rerun the whole initialisation.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;


using ZalvarenSubDeviceId = ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId;
namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    /// <summary>
    /// Page for display of measurement variables.
    /// </summary>
    public class MesswertPageSensor :   SpecialPage
    {

        #region Komponenten functions
        private Controls.ExListControl.ExList exList1;
        private ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphH bargraphPercent;
        private Label lblHeader;
        private Label lblSimu;
        private UserContols.DynValuesStatusInfo dynValuesStatusInfo1;
        /// <summary>
        /// Set by initialisationP2; each item's Name is the key for its list entry, its picture
        /// page and its DynVal element in updateValuesP2.
        /// </summary>
        MvItemInfoList mwList;
        #endregion Komponenten functions

        private System.ComponentModel.IContainer components = null;

        #region Construction and change action
        /// <summary>
        /// Initialize all components in designer.
        /// </summary>
        public MesswertPageSensor()
        {
            // The header text, the simulation text and the "lin%" unit set here are defaults;
            // initialisationP2 replaces them with dictionary texts and the unit it works out.
            InitializeComponent();
        }


        /// <summary>
        /// Standard routine: dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only when disposing is true; the base class is
            // disposed in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Construction and change action


        #region Component Designer generated code
        /// <summary>
        /// Routine for components
        /// </summary>
        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.exList1 = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.ExList();
            this.bargraphPercent = new ZALVAREN.EddDtmSuite.Runtime.Controls.BarGraphH.BargraphH();
            this.lblSimu = new System.Windows.Forms.Label();
            this.dynValuesStatusInfo1 = new ZALVAREN.EddDtmSuite.Runtime.GUI.UserContols.DynValuesStatusInfo();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.Location = new System.Drawing.Point(8, 8);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(70, 18);
            this.lblHeader.TabIndex = 21;
            this.lblHeader.Text = "Messwerte";
            // 
            // exList1
            // 
            this.exList1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.exList1.ListWidth = 300;
            this.exList1.Location = new System.Drawing.Point(16, 112);
            this.exList1.Name = "exList1";
            this.exList1.ShowPageLeft = false;
            this.exList1.Size = new System.Drawing.Size(432, 256);
            this.exList1.TabIndex = 22;
            // 
            // bargraphPercent
            // 
            this.bargraphPercent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.bargraphPercent.BackColor = System.Drawing.Color.White;
            this.bargraphPercent.BarGraphColor = System.Drawing.Color.Empty;
            this.bargraphPercent.CurrentValue = 0;
            this.bargraphPercent.DifferenceView = false;
            this.bargraphPercent.Location = new System.Drawing.Point(16, 40);
            this.bargraphPercent.Name = "bargraphPercent";
            this.bargraphPercent.Size = new System.Drawing.Size(432, 48);
            this.bargraphPercent.TabIndex = 28;
            this.bargraphPercent.UnitStr = "lin%";
            // 
            // lblSimu
            // 
            this.lblSimu.ForeColor = System.Drawing.Color.Red;
            this.lblSimu.Location = new System.Drawing.Point(16, 88);
            this.lblSimu.Name = "lblSimu";
            this.lblSimu.Size = new System.Drawing.Size(112, 16);
            this.lblSimu.TabIndex = 29;
            this.lblSimu.Text = "Simulation aktiv";
            this.lblSimu.Visible = false;
            // 
            // dynValuesStatusInfo1
            // 
            this.dynValuesStatusInfo1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dynValuesStatusInfo1.Location = new System.Drawing.Point(24, 152);
            this.dynValuesStatusInfo1.Name = "dynValuesStatusInfo1";
            this.dynValuesStatusInfo1.Size = new System.Drawing.Size(424, 24);
            this.dynValuesStatusInfo1.TabIndex = 30;
            this.dynValuesStatusInfo1.ManualActualize += new System.EventHandler(this.dynValuesStatusInfo1_ManualActualize);
            // 
            // MesswertPageSensor
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.dynValuesStatusInfo1);
            this.Controls.Add(this.lblSimu);
            this.Controls.Add(this.bargraphPercent);
            this.Controls.Add(this.exList1);
            this.Controls.Add(this.lblHeader);
            this.Name = "MesswertPageSensor";
            this.Size = new System.Drawing.Size(472, 376);
            this.ResumeLayout(false);

        }
        #endregion Component Designer generated code

        #region EDD method functions

        #region AddInitialisation
        /// <summary>
        /// Called first time the page is opeing up. Add initialisation have to be done.
        /// </summary>
        /// <returns>true: OK/ false: Error</returns>
        protected override bool AddInitialisation()
        {
            setHelpId(Controls);
            
            dynValuesStatusInfo1.Init(dictionary,context);
            // The status control is hidden if synchronized mode is active, if communication is not
            // possible, or if the host's FdtAppId is 1; otherwise it is shown.
            if (context.SynchronizedModeActive || context.CommunicationPossible == false || host.FdtAppId() == 1)
                dynValuesStatusInfo1.Visible = false;
            else dynValuesStatusInfo1.Visible = true;

            ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);

            // initialisationP2 sets MinimalSize to the list's minimal bottom; the lines below then
            // add 24 pixels so the status control fits under the list.
            initialisationP2();

            // for defining minimal length for propertysheet-dialog
            Size dsize = MinimalSize;
            // Example: with exList1.Top 112 and MinimalHeight 200, the minimal height becomes 336,
            // and the status control's Top on the next lines is also 336.
            dsize.Height = exList1.Top + exList1.MinimalHeight+24;
            MinimalSize = dsize;
            dynValuesStatusInfo1.Top = exList1.Top + exList1.MinimalHeight + 24;

            return true;
        }
        private void initialisationP2()
        {
            // The function set depends on context.FunctionNameSpace; arg bundles the device data,
            // context and dictionary for every call made below.
            DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument arg = new DtmMethodArgument(devData, context, dictionary, 0);
            // This overrides the designer width of 300.
            exList1.ListWidth = 340;
            ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.MesswertSensorListItem mi = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.MesswertSensorListItem();
            // The result is cast directly, so anything other than an MvItemInfoList throws an
            // InvalidCastException here.
            mwList = (MvItemInfoList)functions.InvokeFunction("MeasValueWindowList", arg, "");

            // fix for at200 level or difference with simu/ese
            bargraphPercent.DifferenceView = functions.IsDifferenceMeasurement( arg );
            
            // The bar colour comes from the view settings.
            bargraphPercent.BarGraphColor = viewSettings.MeasValueBarGraphColor;
            bargraphPercent.Refresh();
            

            // The list is cleared first because this method runs again on language, parameter and
            // online-state changes; without this, entries would be added twice.
            exList1.ClearItems();
            for (int i = 0; i < mwList.Items.Count; i++)
            {
                mi = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.MesswertSensorListItem();
                // The entry is registered under the item's Name, which updateValuesP2 later passes
                // to GetListItem.
                exList1.AddItem(mi, mwList.Items[i].Name);
                mi.LabelText = mwList.Items[i].Label;
                // "---" stays shown until the first dynamic values arrive.
                mi.CurrentValue = "---";
                mi.Unit = "";
                // add pages also
                Controls.ExListControl.Page.MesswertPagePicture pg = new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.MesswertPagePicture();
                exList1.AddPage(pg, mwList.Items[i].Name);
                // The picture file is resolved against the DTM path; Path.Combine returns the
                // second part unchanged if it is already rooted.
                pg.ShowPicture(System.IO.Path.Combine(context.DtmPath, mwList.Items[i].PictureFile));
            }
            exList1.ShowItems();
            exList1.SelectItem(0);


            System.Drawing.Size sz = MinimalSize;
            sz.Height = exList1.Top + exList1.MinimalHeight;
            MinimalSize = sz;

            // The bar stays hidden until updateValuesP2 receives a usable percent value.
            bargraphPercent.Visible = false; // till first update

            // measure value specific unit string for percent value
            ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
            // Unit choice: son measurement with ApplicationType 2 gives "Q%" when
            // LinearisationTypeSel is 3 or 10, otherwise "lin%". barDif gives "%". Every other
            // case gives "lin%".
            if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.son
                && devData.Variables["ApplicationType"].ValueInt == 2)
                if (arg.Variables.GetVariable("LinearisationTypeSel").ValueInt == 3 ||
                    arg.Variables.GetVariable("LinearisationTypeSel").ValueInt == 10)
                    bargraphPercent.UnitStr = "Q%";
                else bargraphPercent.UnitStr = "lin%";
            else if (subDeviceId.MeasType == ZalvarenSubDeviceId.MeasuringTypes.barDif)
                bargraphPercent.UnitStr = "%";
            else bargraphPercent.UnitStr = "lin%";

            // Both labels take their texts from the dictionary by key, so rerunning after a
            // language change updates them.
            lblHeader.Text = dictionary.Text("2001");
            lblSimu.Text = dictionary.Text("27118");
        }
        #endregion AddInitialisation

        #region UpdateValues
        /// <summary>
        /// Updates the displayed measured values from the dynamic values of a service result.
        /// </summary>
        /// <param name="messageType">Message type</param>
        /// <param name="messageData">Comm service result</param>
        private void updateValuesP2(string messageType, CommServiceResult messageData)
        {
            System.Xml.XmlElement dynVal;
            // The dynamic-values result is an XML element whose DynVal children are matched by
            // their name attribute.
            dynVal = (messageData.SpecificData as CsrDynValues).GetDynValues();

            bargraphPercent.Visible = true;
            double measValueP = 0.0;
            string measValueStrP = "---";

            // for multisensor PICS fix: linear percent 3 ist function index of dyn values
            ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
            System.Xml.XmlElement measValueNode;
            // On platform "P3" with a cap sensor, the percent value comes from a different DynVal
            // than the usual "LinPercent".
            if (context.Plattform == "P3" && subDeviceId.MeasType == ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.ZalvarenSubDeviceId.MeasuringTypes.cap)
                measValueNode = dynVal.SelectSingleNode("DynVal[@name=\"Level_ProportionalValueAndLinValues_Value2\"]") as System.Xml.XmlElement;
            else measValueNode = dynVal.SelectSingleNode("DynVal[@name=\"LinPercent\"]") as System.Xml.XmlElement;
            // If the node is missing, the value stays 0.0 and the text stays "---", so the bar is
            // hidden below.
            if (measValueNode != null)
            {
                measValueP = DtmMethodsBase.DoubleParse(measValueNode.GetAttribute("valueStr"));
                measValueStrP = measValueNode.GetAttribute("valueStrFm");
            }
            // The bar is shown only when the formatted text is not "---"; a node whose valueStrFm
            // is "---" hides it as well.
            if (measValueStrP != "---")
                bargraphPercent.CurrentValue = measValueP;
            else bargraphPercent.Visible = false;

            Controls.ExListControl.List.MesswertSensorListItem mi;
            System.Xml.XmlElement valueEle;
            // For each measured value: a status of "1" shows "?" with no unit, a missing element
            // shows "---", and otherwise the formatted value and its unit are shown.
            for (int n=0; n < mwList.Items.Count; n++)
            {
                mi = exList1.GetListItem(mwList.Items[n].Name) as Controls.ExListControl.List.MesswertSensorListItem;
                valueEle = dynVal.SelectSingleNode("DynVal[@name=\"" + mwList.Items[n].Name + "\"]") as System.Xml.XmlElement;
                if (valueEle != null)
                    if (valueEle.GetAttribute("status") == 1.ToString())
                    {
                        mi.CurrentValue = "?";
                        mi.Unit = "";
                    }
                    else
                    {
                        mi.CurrentValue = valueEle.GetAttribute("valueStrFm");
                        mi.Unit = valueEle.GetAttribute("unitStr");
                    }
                else
                {
                    mi.CurrentValue = "---";
                    mi.Unit = "";
                }

            }

            // Any simulation value other than "0" shows the simulation label.
            string strSimu = dynVal.Attributes.GetNamedItem("simulation").Value;
            if (strSimu != "0") lblSimu.Visible = true;
            else lblSimu.Visible = false;


            // for status kind message
            long ticks = long.Parse( dynVal.GetAttribute("time") );
            // The "time" attribute holds a tick count, which becomes the DateTime given to the
            // status control.
            dynValuesStatusInfo1.Update(new DateTime(ticks));
        }
        #endregion UpdateValues

        #region Release
        /// <summary>
        /// This routine is called last to do a releasing of the page.
        /// enthält Speicher frei gebende MethodenArgument, die überlagert werden.
        /// </summary>
        public override void Release()
        {
            // The status control is prepared for release before the base page releases itself.
            dynValuesStatusInfo1.PrepareToRelease();
            base.Release();

        }
        #endregion Release

        #endregion EDD method functions

        #region virtual overridable methods
        /// <summary>
        /// this is necessary to change the synchronized mode back
        /// </summary>
        /// <param name="commJob">Communication-job-id</param>
        public override void OnCommunicationActive(int commJob)
        {
            // Passes the communication job id to the status control.
            dynValuesStatusInfo1.Communication(commJob);
        }
        protected override void onViewSettingsChanged()
        {
            base.onViewSettingsChanged();
        }
        #endregion virtual overridable methods


        #region Event management

        /// <summary>
        /// Call back routine for updates. Is called by communication module.
        /// The write back callbacks control only the emergency-stop job.
        /// The life cycle of the child have to be survey by the parent.
        /// </summary>
        /// <param name="messageType">message type</param>
        /// <param name="messageData">comm service result</param>
        /// <returns>remindID 1= is ready message (is handled by calling site), -1 = unknown </returns>
        public override string ServiceCallback(string messageType, CommServiceResult messageData)
        {
            // Jobs other than dynamic values are only acknowledged with the ready result and leave
            // the display unchanged; the job type is compared by the enum's name.
            if(messageData.JobType != CommJob.JobTypes.dynamicValues.ToString())
                return ((int)CallBackResult.EM_ReadyResult).ToString();

            ZalvarenSubDeviceId subDeviceId = new ZalvarenSubDeviceId(devData.Variables["SubDeviceType"].ValueStr);
            // Both paths return the same ready result; only dynamic-values jobs update the
            // display.
            updateValuesP2( messageType, messageData);

            return ((int)CallBackResult.EM_ReadyResult).ToString();
        }

        /// <summary>
        /// Reacts on changing of the language. Text informations will be done new
        /// </summary>
        /// <param name="dictionary">Language-Dictionary</param>
        public override void OnLanguageChanged(TextProvider dictionary)
        {
            base.OnLanguageChanged(dictionary);
            // The full initialisation runs again, which rebuilds the list and reloads all
            // dictionary texts in the new language.
            AddInitialisation();
        }

        /// <summary>
        /// Reacts on changing of the parater handling. Data will be readed new from device.
        /// </summary>
        public override void OnParameterChanged()
        {
            // Rebuilds the list and unit from the current parameters; values show "---" until the
            // next update arrives.
            AddInitialisation();
        }

        /// <summary>
        /// Reacts on changing online state. Data will be readed new from device.
        /// </summary>
        public override void OnOnlineStateChanged()
        {
            // Reinitialising also recomputes whether the status control is visible, since that
            // depends on whether communication is possible.
            AddInitialisation();
        }

        #endregion Event management

        private void dynValuesStatusInfo1_ManualActualize(object sender, EventArgs e)
        {
            // A manual refresh starts a dynamic-values job; its result comes back through
            // ServiceCallback.
            StartCommJob(JobRequestData.CreateJobRequestDataDynValues());
        }

    }
}
