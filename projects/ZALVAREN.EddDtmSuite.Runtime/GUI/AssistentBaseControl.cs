/*
 * Hosts an assistant control in a frame with a header, an edit panel and Back, Cancel and Forward
 * buttons. Button clicks become calls on the hosted IAssistentControl or raise the finished event.
 * Initialize must run first: it stores the context and text provider and lets a subclass set up
 * assiInterface through addInitialization. Only when that succeeds does it subscribe to step
 * changes. Every step change, language change or online-state change reruns
 * assiInterface_OnStepChanged, which relabels and enables the buttons and rewrites the header.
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
	public class AssistentBaseControl : System.Windows.Forms.UserControl, IAssistentContainer
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// This is null after construction. While it stays null, Back, Forward and the step-change
		/// handler return at once.
		/// </summary>
		protected IAssistentControl assiInterface;
		private System.Windows.Forms.Panel panelAction;
		private System.Windows.Forms.Button cmdBack;
		private System.Windows.Forms.Button cmdFwd;
		private System.Windows.Forms.Panel panelHeader;
		protected System.Windows.Forms.Label lblHeader;
		protected System.Windows.Forms.Panel panelEdit;
		private System.Windows.Forms.Button cmdCancel;
		protected DtmContext context = null;
		protected TextProvider dictionary = null;
		protected InstanceVariables deviceData = null;
		protected int blockNo = 0;
		protected string assistentType;
		protected ViewSettings viewSettings;

		private System.Windows.Forms.ToolTip toolTip1;
		private Assistent2BaseControl.OnAssistentFinishedEvent onAssistentFinished;
		/// <summary>
		/// Raised by Forward on the last step and by Cancel, with a success flag, a result and a
		/// download mode.
		/// </summary>
		public event Assistent2BaseControl.OnAssistentFinishedEvent OnAssistentFinished { add { onAssistentFinished=(Assistent2BaseControl.OnAssistentFinishedEvent)System.Delegate.Combine(onAssistentFinished, value); } remove { onAssistentFinished=(Assistent2BaseControl.OnAssistentFinishedEvent)System.Delegate.Remove(onAssistentFinished, value); } }
		private Assistent2BaseControl.OnActionEvent onAction;
		public event Assistent2BaseControl.OnActionEvent OnAction { add { onAction=(Assistent2BaseControl.OnActionEvent)System.Delegate.Combine(onAction, value); } remove { onAction=(Assistent2BaseControl.OnActionEvent)System.Delegate.Remove(onAction, value); } }
		private Assistent2BaseControl.OnStartCommJobEvent onStartCommJob;
		public event Assistent2BaseControl.OnStartCommJobEvent OnStartCommJob { add { onStartCommJob=(Assistent2BaseControl.OnStartCommJobEvent)System.Delegate.Combine(onStartCommJob, value); } remove { onStartCommJob=(Assistent2BaseControl.OnStartCommJobEvent)System.Delegate.Remove(onStartCommJob, value); } }
		private System.Windows.Forms.PictureBox pictureBox1;

		public AssistentBaseControl()
		{
			InitializeComponent();
			assiInterface=null;
		}
		
		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panelAction = new System.Windows.Forms.Panel();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdFwd = new System.Windows.Forms.Button();
			this.cmdBack = new System.Windows.Forms.Button();
			this.panelHeader = new System.Windows.Forms.Panel();
			this.lblHeader = new System.Windows.Forms.Label();
			this.panelEdit = new System.Windows.Forms.Panel();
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
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
			this.cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdCancel.Location = new System.Drawing.Point(424, 8);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(88, 24);
			this.cmdCancel.TabIndex = 4;
			this.cmdCancel.Text = "Abbrechen";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdFwd
			// 
			this.cmdFwd.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.cmdFwd.BackColor = System.Drawing.SystemColors.Control;
			this.cmdFwd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdFwd.Location = new System.Drawing.Point(520, 8);
			this.cmdFwd.Name = "cmdFwd";
			this.cmdFwd.Size = new System.Drawing.Size(96, 24);
			this.cmdFwd.TabIndex = 3;
			this.cmdFwd.Text = "Weiter >";
			this.cmdFwd.Click += new System.EventHandler(this.cmdFwd_Click);
			// 
			// cmdBack
			// 
			this.cmdBack.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.cmdBack.BackColor = System.Drawing.SystemColors.Control;
			this.cmdBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cmdBack.Location = new System.Drawing.Point(328, 8);
			this.cmdBack.Name = "cmdBack";
			this.cmdBack.Size = new System.Drawing.Size(88, 24);
			this.cmdBack.TabIndex = 2;
			this.cmdBack.Text = "< Zurück";
			this.cmdBack.Click += new System.EventHandler(this.cmdBack_Click);
			// 
			// panelHeader
			// 
			this.panelHeader.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.panelHeader.Controls.Add(this.lblHeader);
			this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelHeader.Location = new System.Drawing.Point(0, 0);
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(648, 48);
			this.panelHeader.TabIndex = 4;
			// 
			// lblHeader
			// 
			this.lblHeader.AutoSize = true;
			this.lblHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHeader.Location = new System.Drawing.Point(8, 16);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(49, 18);
			this.lblHeader.TabIndex = 0;
			this.lblHeader.Text = "Header";
			// 
			// panelEdit
			// 
			this.panelEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelEdit.Location = new System.Drawing.Point(0, 48);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(648, 304);
			this.panelEdit.TabIndex = 5;
			// 
			// AssistentBaseControl
			// 
			this.Controls.Add(this.panelEdit);
			this.Controls.Add(this.panelHeader);
			this.Controls.Add(this.panelAction);
			this.Controls.Add(this.pictureBox1);
			this.Name = "AssistentBaseControl";
			this.Size = new System.Drawing.Size(648, 392);
			this.Resize += new System.EventHandler(this.AssistentBaseControl_Resize);
			this.panelAction.ResumeLayout(false);
			this.panelHeader.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion	
		//===================================================
		private void cmdBack_Click(object sender, System.EventArgs e)
		{
			if (assiInterface==null) return;
			assiInterface.PrevStep();
		}

		/// <summary>
		/// On the last step, Forward finishes with success, the getResult value and download mode
		/// yes; otherwise it asks the assistant to advance.
		/// </summary>
		private void cmdFwd_Click(object sender, System.EventArgs e)
		{
			if (assiInterface==null)  return;
			if(assiInterface.CurrentStepInfo.LastStep)
			{
				if(onAssistentFinished!=null)
					onAssistentFinished(this,true,getResult(),AssiNavigator.DownloadRequestMode.yes);
			}
			else
				assiInterface.NextStep();
		}

		/// <summary>
		/// Cancel reports failure, no result and download mode no, and it works even when no
		/// assistant is set.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			if(onAssistentFinished!=null)
				onAssistentFinished(this,false,null,AssiNavigator.DownloadRequestMode.no);
		}

		//===============================================================
		protected virtual object getResult()
		{
			return "";
		}

		/// <summary>
		/// The step-change handler reads context and dictionary, so it depends on this method
		/// having run. If addInitialization fails, no subscription is made, but colours and button
		/// texts are still set.
		/// </summary>
		public bool Initialize(DtmContext context, Parameters paramList, InstanceVariables DevData, 
			InstanceVariables OriginalDevData, ViewSettings viewSettings, int blockNo, TextProvider dictionary, string assistentType, Pages pageList,int fdtAppId)
		{
			this.context = context;
			this.dictionary = dictionary;
			// deviceData is the object rebuilt from DevData's serialized form, not the caller's
			// instance.
			deviceData = InstanceVariables.DeSerialize(DevData.Serialize());
			this.blockNo = blockNo;
			this.viewSettings		= viewSettings;
			this.assistentType				= assistentType;
			
			bool b = addInitialization();
			if(b)
			{
				assiInterface.OnStepChanged += new System.EventHandler(assiInterface_OnStepChanged);
				// Called once directly so that the buttons and header match the first step.
				assiInterface_OnStepChanged(this, new EventArgs());
			}

			// Farben setzen
			this.panelHeader.BackColor	= viewSettings.TreeColor;
			// Text setzen			
			cmdBack.Text = "< " + dictionary.Text("5349");
			cmdCancel.Text = dictionary.Text("12");
			cmdFwd.Text = dictionary.Text("5350") + " >";
			return b;
		}

		public virtual void OnLanguageChanged(TextProvider dictionary)
		{
			this.dictionary = dictionary;
			cmdCancel.Text = dictionary.Text("12");
			cmdBack.Text = "< " + dictionary.Text("5349");
			cmdFwd.Text = dictionary.Text("5350") + " >";
			// The handler reruns because the last-step label and the header text also come from
			// the dictionary.
			assiInterface_OnStepChanged(null,null);
		}

		public virtual void OnOnlineStateChanged(DtmContext context)
		{
			this.context = context;
			// The handler reruns because the last-step tooltip depends on
			// context.CommunicationPossible.
			assiInterface_OnStepChanged(null,null);
		}

		public string CallbackMessage(string messageType, object messageData)
		{
			return callbackMessage(messageType, messageData);
		}

		//==============================================================
		protected virtual bool addInitialization()
		{
			// A subclass that returns true must have assigned assiInterface, because Initialize
			// subscribes to it right afterwards.
			return true;
		}

		// muss überschrieben werden
		protected virtual string callbackMessage(string messageType, object messageData)
		{
			return "";
		}
		
		// Panel an die Größe des Assistenten anpassen
		private void AssistentBaseControl_Resize(object sender, System.EventArgs e)
		{
			Control c=(Control)sender;
			resizePanel();
		}

		/// <summary>
		/// Each dimension of the hosted control follows panelEdit's client size but never goes
		/// below MinimumSize, and scrolling turns on if either dimension is held at the minimum.
		/// Example: a 600x300 client area with a 500x350 minimum gives 600x350 with AutoScroll on.
		/// </summary>
		protected void resizePanel()
		{
			Control assistsent=(assiInterface as Control);
			if(assistsent!=null)
			{
				Size minSize=assiInterface.MinimumSize;
				bool setAutoScroll=false;
				if(panelEdit.ClientSize.Height>=minSize.Height)
					assistsent.Height=panelEdit.ClientSize.Height;
				else
				{
					setAutoScroll=true;
					assistsent.Height=minSize.Height;
				}

				if(panelEdit.ClientSize.Width>=minSize.Width)
					assistsent.Width=panelEdit.ClientSize.Width;
				else
				{
					setAutoScroll=true;
					assistsent.Width=minSize.Width;
				}

				panelEdit.AutoScroll=setAutoScroll;
			}
		}

		// bei Änderung des zuständigen Assistenten wird dieser Event aufgerufen, an dieser Stelle können die Navigationsbuttons angepasst werden
		public void assiInterface_OnStepChanged(object sender, EventArgs e)
		{
			// sender and e are never read, so callers pass null.
			if (assiInterface==null)  return;
			if(assiInterface.CurrentStepInfo.LastStep)
			{
				if(context.CommunicationPossible)
					toolTip1.SetToolTip(this.cmdFwd, dictionary.Text("user_sId_488"));
				else
					toolTip1.SetToolTip(this.cmdFwd, "");
				cmdFwd.Text=dictionary.Text("6186");	// Fertigstellen
			}
			else
			{
				cmdFwd.Text=dictionary.Text("5350")+" >";	// Weiter >
				toolTip1.SetToolTip(this.cmdFwd, "");
				// Checked after the generic label is set, so an unnamed step replaces it with OK.
				if (assiInterface.CurrentStepInfo.Name=="") // nur falls keine Buttons erscheinen sollen
					cmdFwd.Text="OK"; 
			}
			//--------------
			// wenn noch keine eingaben gemacht wurden dann kein weiter
			cmdBack.Enabled = (assiInterface.CurrentStepInfo.No>1);
			// Back depends on the step's own No, not the navigator's index, and Forward stays
			// disabled while the step reports invalid data.
			cmdFwd.Enabled = assiInterface.CurrentStepInfo.DataValid;
			string s=dictionary.Text("107450000") + " - " + dictionary.Text("6185", assiInterface.CurrentStepInfo.No.ToString());
			lblHeader.Text=s;
		}

		public virtual Size MinimalSize
		{
			get
			{
				// This is a fixed value, separate from the hosted control's MinimumSize that
				// resizePanel uses.
				return new Size(10, 10);
			}
		}
	}
}
