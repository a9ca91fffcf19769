/*
 * Hosts a step-by-step assistant as a WinForms control, showing one page control at a time inside
 * panelEdit with back, forward and cancel buttons driven by an AssiNavigator. Initialize copies
 * the device data, runs addInitialization, wires the navigator and loads the first page. Every
 * page swap goes through loadPage, which releases the old page and hooks the new page's events
 * back into this control; OnStepChanged then refreshes button texts and enabled states. A page may
 * start an asynchronous action instead of letting a click take effect, and the control then
 * records the direction and finishes the step in assiInterface_OnAsyncActionFinished. Action
 * requests and communication jobs from pages or the navigator are passed on to the host through
 * the OnAction, UpdateOnlineDataAction and OnStartCommJob events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class Assistent2BaseControl : System.Windows.Forms.UserControl, IAssistentContainer, IHostInterface
	{
		public delegate void OnAssistentFinishedEvent(object sender, bool dataChanged, object resultData, AssiNavigator.DownloadRequestMode downloadRequest);
		public event Assistent2BaseControl.OnAssistentFinishedEvent OnAssistentFinished;
		
		public delegate void OnActionEvent(object sender, string requestId, string requestData, ref string resultData);
		public event Assistent2BaseControl.OnActionEvent OnAction;
		public delegate void UpdateOnlineDataActionEvent(object sender, string requestId, string requestData, ref string resultData);
		public event Assistent2BaseControl.UpdateOnlineDataActionEvent UpdateOnlineDataAction;
		
		public delegate void OnStartCommJobEvent(object sender, JobRequestData rd, ref string resultData);
		public event Assistent2BaseControl.OnStartCommJobEvent OnStartCommJob;
		
		protected AssistentPageBase assiInterface;
		protected IPageInterface parameterPage;
		/// <summary>
		/// Set when a page has started an asynchronous action; assiInterface_OnAsyncActionFinished
		/// ignores completions unless this is true.
		/// </summary>
		protected bool waitingForAsyncAction;
		/// <summary>
		/// Step to finish once the asynchronous action completes: -1 back, 0 cancel, 1 forward or
		/// finish.
		/// </summary>
		protected int asyncActionDirection;
      protected DtmContext context;
		protected Parameters paramList;
		private Pages pageList;
		protected TextProvider dictionary;
		protected InstanceVariables deviceData;
		/// <summary>
		/// Second deep copy made in Initialize, handed out unchanged by GetOnlineDeviceData.
		/// </summary>
		protected InstanceVariables originalDeviceData;
		protected string assistentType;
		protected ViewSettings viewSettings;
		protected AssiNavigator navigator;
      /// <summary>
      /// Non-empty only while an old-style page (not an AssistentPageBase) is shown; OnStepChanged
      /// uses it to look the page up again.
      /// </summary>
      private string pageId;
	   private int blockNo;
	   /// <summary>
	   /// Last dynamicValues result received, replayed into each newly loaded page at the end of
	   /// loadPage.
	   /// </summary>
	   private CommServiceResult lastDynamicValues;
      private int fdtAppId;

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Panel panelAction;
		private System.Windows.Forms.Button cmdBack;
		private System.Windows.Forms.Button cmdFwd;
		protected System.Windows.Forms.Panel panelEdit;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Panel panelHeader;
		private System.Windows.Forms.PictureBox pictureBox2;
		protected System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.ToolBar toolBarPage;
      private System.Windows.Forms.ToolTip toolTip1;
      private System.Windows.Forms.PictureBox pictureBox1;
		   
		public Assistent2BaseControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			assiInterface = null;
			parameterPage = null;
			pageId = "";
         asyncActionDirection = 1;
		   lastDynamicValues = null;
         fdtAppId = 0;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         this.components = new System.ComponentModel.Container();
         System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Assistent2BaseControl));
         this.pictureBox1 = new System.Windows.Forms.PictureBox();
         this.panelAction = new System.Windows.Forms.Panel();
         this.cmdCancel = new System.Windows.Forms.Button();
         this.cmdFwd = new System.Windows.Forms.Button();
         this.cmdBack = new System.Windows.Forms.Button();
         this.panelEdit = new System.Windows.Forms.Panel();
         this.imageList1 = new System.Windows.Forms.ImageList(this.components);
         this.toolBarPage = new System.Windows.Forms.ToolBar();
         this.panelHeader = new System.Windows.Forms.Panel();
         this.pictureBox2 = new System.Windows.Forms.PictureBox();
         this.lblHeader = new System.Windows.Forms.Label();
         this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
         this.panelAction.SuspendLayout();
         this.panelHeader.SuspendLayout();
         this.SuspendLayout();
         // 
         // pictureBox1
         // 
         this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.pictureBox1.Location = new System.Drawing.Point(0, 0);
         this.pictureBox1.Name = "pictureBox1";
         this.pictureBox1.Size = new System.Drawing.Size(648, 392);
         this.pictureBox1.TabIndex = 0;
         this.pictureBox1.TabStop = false;
         // 
         // panelAction
         // 
         this.panelAction.BackColor = System.Drawing.SystemColors.Control;
         this.panelAction.Controls.Add(this.cmdCancel);
         this.panelAction.Controls.Add(this.cmdFwd);
         this.panelAction.Controls.Add(this.cmdBack);
         this.panelAction.Dock = System.Windows.Forms.DockStyle.Bottom;
         this.panelAction.Location = new System.Drawing.Point(0, 352);
         this.panelAction.Name = "panelAction";
         this.panelAction.Size = new System.Drawing.Size(648, 40);
         this.panelAction.TabIndex = 3;
         // 
         // cmdCancel
         // 
         this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
         this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.cmdCancel.Location = new System.Drawing.Point(424, 8);
         this.cmdCancel.Name = "cmdCancel";
         this.cmdCancel.Size = new System.Drawing.Size(88, 24);
         this.cmdCancel.TabIndex = 2;
         this.cmdCancel.Text = "Abbrechen";
         this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
         // 
         // cmdFwd
         // 
         this.cmdFwd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cmdFwd.BackColor = System.Drawing.SystemColors.Control;
         this.cmdFwd.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.cmdFwd.Location = new System.Drawing.Point(520, 8);
         this.cmdFwd.Name = "cmdFwd";
         this.cmdFwd.Size = new System.Drawing.Size(96, 24);
         this.cmdFwd.TabIndex = 1;
         this.cmdFwd.Text = "Weiter >";
         this.cmdFwd.Click += new System.EventHandler(this.cmdFwd_Click);
         // 
         // cmdBack
         // 
         this.cmdBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.cmdBack.BackColor = System.Drawing.SystemColors.Control;
         this.cmdBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.cmdBack.Location = new System.Drawing.Point(328, 8);
         this.cmdBack.Name = "cmdBack";
         this.cmdBack.Size = new System.Drawing.Size(88, 24);
         this.cmdBack.TabIndex = 3;
         this.cmdBack.Text = "< Zurück";
         this.cmdBack.Click += new System.EventHandler(this.cmdBack_Click);
         // 
         // panelEdit
         // 
         this.panelEdit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this.panelEdit.Dock = System.Windows.Forms.DockStyle.Fill;
         this.panelEdit.Location = new System.Drawing.Point(0, 66);
         this.panelEdit.Name = "panelEdit";
         this.panelEdit.Size = new System.Drawing.Size(648, 286);
         this.panelEdit.TabIndex = 0;
         // 
         // imageList1
         // 
         this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
         this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
         // 
         // toolBarPage
         // 
         this.toolBarPage.ButtonSize = new System.Drawing.Size(39, 22);
         this.toolBarPage.DropDownArrows = true;
         this.toolBarPage.Location = new System.Drawing.Point(0, 0);
         this.toolBarPage.Name = "toolBarPage";
         this.toolBarPage.ShowToolTips = true;
         this.toolBarPage.Size = new System.Drawing.Size(648, 28);
         this.toolBarPage.TabIndex = 6;
         // 
         // panelHeader
         // 
         this.panelHeader.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
         this.panelHeader.Controls.Add(this.pictureBox2);
         this.panelHeader.Controls.Add(this.lblHeader);
         this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
         this.panelHeader.Location = new System.Drawing.Point(0, 28);
         this.panelHeader.Name = "panelHeader";
         this.panelHeader.Size = new System.Drawing.Size(648, 38);
         this.panelHeader.TabIndex = 7;
         // 
         // pictureBox2
         // 
         this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
         this.pictureBox2.Location = new System.Drawing.Point(616, 8);
         this.pictureBox2.Name = "pictureBox2";
         this.pictureBox2.Size = new System.Drawing.Size(16, 16);
         this.pictureBox2.TabIndex = 2;
         this.pictureBox2.TabStop = false;
         // 
         // lblHeader
         // 
         this.lblHeader.AutoSize = true;
         this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.lblHeader.Location = new System.Drawing.Point(16, 8);
         this.lblHeader.Name = "lblHeader";
         this.lblHeader.Size = new System.Drawing.Size(49, 18);
         this.lblHeader.TabIndex = 1;
         this.lblHeader.Text = "Header";
         // 
         // Assistent2BaseControl
         // 
         this.Controls.Add(this.panelEdit);
         this.Controls.Add(this.panelHeader);
         this.Controls.Add(this.toolBarPage);
         this.Controls.Add(this.panelAction);
         this.Controls.Add(this.pictureBox1);
         this.Name = "Assistent2BaseControl";
         this.Size = new System.Drawing.Size(648, 392);
         this.Resize += new System.EventHandler(this.AssistentBaseControl_Resize);
         this.panelAction.ResumeLayout(false);
         this.panelHeader.ResumeLayout(false);
         this.ResumeLayout(false);

      }


      #endregion

		/// <summary>
		/// When the page starts an asynchronous "back" action, the step back waits for
		/// assiInterface_OnAsyncActionFinished, and Forward is disabled meanwhile so no second step
		/// can start.
		/// </summary>
		private void cmdBack_Click(object sender, System.EventArgs e)
		{
			bool doStep=true;
			if(parameterPage.StartAsynchronousAction("back"))
			{
				waitingForAsyncAction = true;
				asyncActionDirection = -1;
				cmdFwd.Enabled = false;
				doStep = false;
			}
			if(doStep)
			{
				navigator.PrevStep();
				loadPage();
				OnStepChanged();
			}
		}

		private void cmdFwd_Click(object sender, System.EventArgs e)
		{
			// On the last step the button finishes the assistant; OnApply must accept the page
			// first, and a page that starts an asynchronous action defers OnAssistentFinished
			// until it completes.
			if(navigator.CurrentStepInfo.LastStep)
			{
				if(parameterPage.OnApply())
				{
					if(parameterPage.StartAsynchronousAction())
					{
						waitingForAsyncAction = true;
						asyncActionDirection = 1;
						cmdFwd.Enabled = false;
						cmdCancel.Enabled = !navigator.BlockStepCancel;
					}
					else if(OnAssistentFinished != null)
						OnAssistentFinished(this, this.getDataChanged(), this.getResult(), navigator.DownloadRequest);
				}
			}
			else
			{
				if(parameterPage.OnApply())
				{
					bool doStep=true;
					if(parameterPage.StartAsynchronousAction())
					{
						waitingForAsyncAction = true;
						asyncActionDirection = 1;
						cmdFwd.Enabled = false;
						doStep = false;
					}
					if(doStep)
					{
						// The navigator's block number applies unless the current step names its
						// own, which is parsed as an integer.
						int bl = navigator.BlockNo;
						if(navigator.CurrentStep.BlockNo!="")
							bl = Int32.Parse(navigator.CurrentStep.BlockNo);
	
						// Only a non-zero result from NextStep reloads the page; on zero the
						// current page stays shown.
						if(navigator.NextStep(new DtmMethodArgument(deviceData, context, dictionary,  bl, paramList)) != 0)
						{
							loadPage();
							OnStepChanged();
						}
					}
				}
			}

		}

		/// <summary>
		/// Cancel reports no changes, a null result and no download, either now or after the page's
		/// asynchronous "cancel" action succeeds.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			bool doStep=true;
			if(parameterPage.StartAsynchronousAction("cancel"))
			{
				waitingForAsyncAction = true;
				asyncActionDirection = 0;
				cmdFwd.Enabled = false;
				doStep = false;
			}
			if(doStep && OnAssistentFinished != null)
				OnAssistentFinished(this, false, null, AssiNavigator.DownloadRequestMode.no);
		}

		/// <summary>
		/// Swaps in the navigator's current page control and sets it up, then updates the header
		/// and size; the caller runs OnStepChanged afterwards.
		/// </summary>
		private void loadPage()
		{
			if(parameterPage != null)
			{
				panelEdit.Controls.Remove((Control)parameterPage);
				parameterPage.Release();
			}

			parameterPage = navigator.getPageControl();
			System.Windows.Forms.Control ctlPage = parameterPage as System.Windows.Forms.Control;

			// The page stays hidden until resizePanel has given it its final size.
			ctlPage.Visible = false; // prevent ugly paint effects hiding the header

			panelEdit.Controls.Add(ctlPage);
			ctlPage.Dock = System.Windows.Forms.DockStyle.None;
			ctlPage.Name = "page";
			blockNo = navigator.BlockNo;
			if(navigator.CurrentStep.BlockNo!="")
				blockNo = Int32.Parse(navigator.CurrentStep.BlockNo);

			assiInterface = parameterPage as AssistentPageBase;
			// Subscribed for every page type, since the buttons rely on it to finish deferred
			// steps.
			parameterPage.OnAsyncActionFinished += new AssistentPageBase.OnAsyncActionFinishedEvent(assiInterface_OnAsyncActionFinished);
			if(assiInterface != null)
			{
				assiInterface.OnAction += new OnActionEvent(assiInterface_OnAction);
				assiInterface.UpdateOnlineDataAction += new UpdateOnlineDataActionEvent(assiInterface_UpdateOnlineDataAction);
				assiInterface.OnDataChanged += new EventHandler(assiInterface_OnDataChanged);
				assiInterface.OnStartCommJob += new OnStartCommJobEvent(assiInterface_OnStartCommJob);
            // New-style pages get their data through InitPage; pageId is cleared so OnStepChanged
            // skips the page-based download check.
            assiInterface.InitPage(new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList), viewSettings,
               navigator.CurrentStep, navigator);
            pageId = "";
			}
			else // normal old style page
			{
				pageId = navigator.CurrentStep.PageName;
				if (this.pageId != "")
				{
					Page tmpPage  = pageList.getPageByName(pageId);
					if(tmpPage != null)
					{
						parameterPage.InitPage(context, paramList, tmpPage, this, deviceData, viewSettings, blockNo, dictionary);
						// Outside synchronized mode, with communication possible, the page's
						// parameters are fetched through a blocking uploadGuiNonSync job; its
						// reply arrives later in callbackMessage.
						if(!context.SynchronizedModeActive && context.CommunicationPossible) 
						{
							P3Functions f = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
							string paramList = f.ParameterListForPage(tmpPage.Name, this.pageList, deviceData, this.paramList, true);
							if(paramList != "")
							{
								// Starts as "0", so the error text is also shown when no host
								// handles OnStartCommJob.
								string result = "0";
								JobRequestData rd = new JobRequestData();
								rd.JobType = CommJob.JobTypes.uploadGuiNonSync;
								rd.SpecificData = paramList;
								rd.HideProgress = false;
								rd.SendFdtOnProgress = false;
								rd.BlockingGui = true;
								if(this.OnStartCommJob != null) 
									this.OnStartCommJob(this, rd, ref result);
								if(result == "0")
									this.context.SpecificFunctionContext.OnError(this.dictionary.Text("27023")); 
							}
						}
					}
					else
					{
                  System.Diagnostics.Debug.Assert(false, "Assistent2BaseControl: unknown Page", pageId);
					}
				}
			}

			// Header shows the assistant's label followed by the step number text, e.g. step 3
			// passes "3" to text "6185".
			string lbl = dictionary.Text(navigator.LabelId)+": "+dictionary.Text("6185", navigator.CurrentStepInfo.No.ToString());
			this.lblHeader.Text = lbl;

			resizePanel();
			ctlPage.Visible = true;
         if(this.lastDynamicValues != null && this.parameterPage != null)
            this.parameterPage.ServiceCallback("ServiceCallback", lastDynamicValues);
		}

		/// <summary>
		/// Hook for subclasses: the object reported on finish, here the working copy of the device
		/// data.
		/// </summary>
		protected virtual object getResult()
		{
			return deviceData;
		}

		/// <summary>
		/// Hook for subclasses: the changed flag reported on finish, here always true.
		/// </summary>
		protected virtual bool getDataChanged()
		{
			return true;
		}

		/// <summary>
		/// Must be called once before the control is used; the two Serialize/DeSerialize round
		/// trips give the assistant its own copies of the device data.
		/// </summary>
		public bool Initialize(DtmContext context, Parameters paramList, InstanceVariables DevData, InstanceVariables OriginalDevData, ViewSettings viewSettings, int blockNo, TextProvider dictionary, string assistentType,
                             Pages pageList, int fdtAppId)
		{
         this.context = context;
			this.dictionary = dictionary;
			this.deviceData = InstanceVariables.DeSerialize(DevData.Serialize());
			this.originalDeviceData = InstanceVariables.DeSerialize(OriginalDevData.Serialize());
			this.viewSettings = viewSettings;
			this.assistentType = assistentType;
			this.paramList = paramList;
			this.pageList = pageList;
         this.fdtAppId = fdtAppId;
			bool result = this.addInitialization(blockNo);  // must be done before loadPage!
			// navigator is used right after addInitialization, so it has to be set by then.
			this.panelHeader.BackColor = this.viewSettings.TreeColor;
			navigator.OnAction += new OnActionEvent(navigator_OnAction);
			loadPage();
			OnStepChanged();
			return result;
		}

		/// <summary>
		/// Public entry for host messages; see callbackMessage.
		/// </summary>
		public string CallbackMessage(string messageType, object messageData)
		{
			return this.callbackMessage(messageType, messageData);
		}

		protected virtual bool addInitialization(int blockNo)
		{
			return true;
		}


		/// <summary>
		/// Reloading the page and refreshing the buttons rebuilds all texts from the new
		/// dictionary.
		/// </summary>
		public void OnLanguageChanged(TextProvider dictionary)
		{
			this.dictionary = dictionary;
			this.loadPage();
			OnStepChanged();
		}

      /// <summary>
      /// Reloads the page so the new context, e.g. communication now possible, decides whether an
      /// upload is started.
      /// </summary>
      public virtual void OnOnlineStateChanged(DtmContext context)
      {
         this.context = context;
         this.loadPage();
         OnStepChanged();
      }

		/// <summary>
		/// New-style pages get every message; for old-style pages only CommServiceResult messages
		/// are handled, and any other message simply returns "1".
		/// </summary>
		protected string callbackMessage(string messageType, object messageData)
		{
			if(assiInterface != null)
				return assiInterface.CallbackMessage(messageType, messageData);

			if(messageData is CommServiceResult)
			{
				CommServiceResult cr = messageData as CommServiceResult;
				// Dynamic values are cached so a page loaded later can be given them at once.
				if(cr.JobType==CommJob.JobTypes.dynamicValues.ToString())
				{
					this.lastDynamicValues = cr;
					return this.parameterPage.ServiceCallback(messageType, messageData as CommServiceResult);
				}
				if(cr.JobType==CommJob.JobTypes.uploadGuiNonSync.ToString())
				{
					// A successful page upload merges the uploaded parameters into the working
					// device data and tells the page to refresh; a failed upload is ignored here.
					if(cr.Success == 1)
					{
						CsrPageUpload cs = cr.SpecificData as CsrPageUpload;
						InstanceVariables iv = InstanceVariables.DeSerialize(cs.ParameterXml);

						this.deviceData.Merge(iv, true, true, false, true);
						this.parameterPage.OnParameterChanged();
					}
				}
				else
					return this.parameterPage.ServiceCallback(messageType, messageData as CommServiceResult);
			}
			return "1";
		}
		private void AssistentBaseControl_Resize(object sender, System.EventArgs e)
		{
			Control ctlPage = (Control) sender;
			resizePanel();
		}

		/// <summary>
		/// The page fills panelEdit's client area but never shrinks below its MinimalSize; e.g.
		/// client 600x280 with minimal 500x300 gives 600x300 and turns on scrolling.
		/// </summary>
		protected void resizePanel()
		{
			Control ctlPage = parameterPage as Control;
			if(ctlPage != null)
			{
				System.Drawing.Size pgsize = parameterPage.MinimalSize;
				bool bScroll = false;
				if(panelEdit.ClientSize.Height >= pgsize.Height)
					ctlPage.Height = panelEdit.ClientSize.Height;
				else
				{
					bScroll = true;
					ctlPage.Height = pgsize.Height;
				}
				if(panelEdit.ClientSize.Width >= pgsize.Width)
					ctlPage.Width  = panelEdit.ClientSize.Width;
				else
				{
					bScroll = true;
					ctlPage.Width = pgsize.Width;
				}
				panelEdit.AutoScroll = bScroll;
			}
		}

		/// <summary>
		/// Refreshes button texts and states from the navigator after any step change, data change
		/// or parameter change.
		/// </summary>
		public void OnStepChanged()
		{
         if(navigator.CurrentStepInfo.LastStep)
         {
            // On the last step a tooltip is shown on the finish button only when a download is
            // requested and communication is possible.
            if(navigator.DownloadRequest != AssiNavigator.DownloadRequestMode.no &&
               context.CommunicationPossible) 
               toolTip1.SetToolTip(this.cmdFwd, this.dictionary.Text("jdoe_sId_488"));
            else
               toolTip1.SetToolTip(this.cmdFwd, "");
            cmdFwd.Text = dictionary.Text("6186");
         }
         else
         {
            toolTip1.SetToolTip(this.cmdFwd, "");
            cmdFwd.Text = dictionary.Text("5350")+" >";
         }
			cmdFwd.Enabled = !navigator.BlockStepForward;
			// Back is enabled only after the first step.
			cmdBack.Enabled = navigator.CurrentStepInfo.No > 1 && !navigator.BlockStepBack;
			this.cmdBack.Text = "< "+dictionary.Text("5349");
			this.cmdCancel.Text = dictionary.Text("12");
			cmdCancel.Enabled = !navigator.BlockStepCancel;

			// For old-style pages the page's changed status decides Forward alone, replacing the
			// BlockStepForward result: a pending download disables it, otherwise it is enabled,
			// also when the page is not found.
			if(this.pageId!="")
			{
				bool dataChanged = false; bool download=false;
				DtmMethodsBase func = DtmMethodsBase.GetFunctionsByNamespace(this.context.FunctionNameSpace);
				Page page = pageList.getPageByName(this.pageId);
				if(page != null)
					func.GetChangedStatusForPage(ref dataChanged, ref download, page, 
						this.deviceData, this.context, this.paramList, this.blockNo);
				cmdFwd.Enabled = ! download;
      	}
		}

		/// <summary>
		/// Base minimum size; subclasses may override.
		/// </summary>
		public virtual System.Drawing.Size MinimalSize
		{
			get
			{
				return new Size(10,10);
			}
		}

		/// <summary>
		/// Forwards a page's action request to the host with this control as sender.
		/// </summary>
		private void assiInterface_OnAction(object sender, string requestId, string requestData, ref string resultData)
		{
			if(OnAction != null)
				OnAction(this, requestId, requestData, ref resultData);
		}
		private void assiInterface_UpdateOnlineDataAction(object sender, string requestId, string requestData, ref string resultData)
		{
			string result = "";
			// The request goes to UpdateOnlineDataAction, or to OnAction when that has no subscriber.
			// A non-empty result is deserialized and merged into deviceData, and resultData is left untouched.
			if(UpdateOnlineDataAction != null)
				UpdateOnlineDataAction(this, requestId, requestData, ref result);
			else if(OnAction != null)
				OnAction(this, requestId, requestData, ref result);
			if(result == null || result == "")
				return;
			InstanceVariables iv = InstanceVariables.DeSerialize(result);

			deviceData.Merge(iv);
		}

		/// <summary>
		/// Page data changes may alter the download state, so the buttons are refreshed.
		/// </summary>
		private void assiInterface_OnDataChanged(object sender, EventArgs e)
		{
			OnStepChanged();
   	}

		private void navigator_OnAction(object sender, string requestId, string requestData, ref string resultData)
		{
			if(OnAction != null)
				OnAction(this, requestId, requestData, ref resultData);
		}
		/// <summary>
		/// Unlike the other forwarders, the page's own sender is passed on.
		/// </summary>
		private void assiInterface_OnStartCommJob(object sender, JobRequestData rd, ref string resultData)
		{
			if(OnStartCommJob != null)
				OnStartCommJob(sender, rd, ref resultData);
		}

		/// <summary>
		/// The flag is cleared before acting, so a repeated or unexpected completion has no effect.
		/// </summary>
		private void assiInterface_OnAsyncActionFinished(object sender, bool success) 
		{
			if(!waitingForAsyncAction)
				return;
			waitingForAsyncAction = false;

			if(success)
			{
				// Direction 0 means the deferred action was a cancel.
				if(asyncActionDirection == 0)  // finished with cancell?
				{
					if(OnAssistentFinished != null)
						OnAssistentFinished(this, false, null, AssiNavigator.DownloadRequestMode.no);
				}
				else if(asyncActionDirection == -1)
				{
					navigator.PrevStep();
					loadPage();
					OnStepChanged();
				}
			   else if(navigator.CurrentStepInfo.LastStep)
				{
					if(OnAssistentFinished != null)
						OnAssistentFinished(this, this.getDataChanged(), this.getResult(), navigator.DownloadRequest);
				}
				else
				{
					// Same forward step as in cmdFwd_Click, run now that the deferred action has
					// succeeded.
					int bl = navigator.BlockNo;
					if(navigator.CurrentStep.BlockNo!="")
						bl = Int32.Parse(navigator.CurrentStep.BlockNo);
	
					if(navigator.NextStep(new DtmMethodArgument(deviceData, context, dictionary,  bl, paramList)) != 0)
					{
						loadPage();
						OnStepChanged();
					}
				}
			}
			else
			{
				// On failure the current page is reloaded and the buttons re-enabled by
				// OnStepChanged, so the user can try again.
				loadPage();
				OnStepChanged();
			}
		}
      #region IAssistentContainer Members

      /// <summary>
      /// Application id given to Initialize.
      /// </summary>
      public int FdtAppId()
      {
         return this.fdtAppId;
      }
      /// <summary>
      /// Any parameter change only refreshes the buttons; treeUpdateRequired is not used.
      /// </summary>
      public void OnParameterChanged(bool treeUpdateRequired)
      {
         this.OnStepChanged();
      }
      /// <summary>
      /// Returns an empty string when no host handles OnAction.
      /// </summary>
      public string DoActions(string actionType, string actionData)
      {
         string result = "";
         if(OnAction != null) 
            OnAction(this, actionType, actionData, ref result);
         return result;
      }
      /// <summary>
      /// The block number is dropped; the call goes to DoActions.
      /// </summary>
      string IHostInterface.DoActions(string actionType, string actionData, int blockNo)
      {
         return DoActions(actionType, actionData);
      }
      public void OnMinimalSizeChanged()
      {
         this.resizePanel();
      }
      /// <summary>
      /// True unless a handler sets the result to "0"; without a handler the result stays empty, so
      /// it returns true.
      /// </summary>
      public bool StartCommJob(JobRequestData rd)
      {
         string result="";
         if(this.OnStartCommJob != null) 
            this.OnStartCommJob(this, rd, ref result);
         return result != "0";
      }
      /// <summary>
      /// Returns the copy of the original device data, not the edited working copy.
      /// </summary>
      public InstanceVariables GetOnlineDeviceData()
      {
         return originalDeviceData;
      }

      /// <summary>
      /// Always reports assistant mode to pages.
      /// </summary>
      public bool AssistantMode()
      {
          return true;
      }
      #endregion
    }
}
