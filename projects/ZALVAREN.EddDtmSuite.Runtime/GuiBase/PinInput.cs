/*
 * Collects a four-digit PIN in a user control, checks it as it is typed and again on OK, then
 * raises PinInputAction with the PIN and hides itself. Initialize must run before the control is
 * used. It stores the text provider and context that the OK handler needs for its error boxes,
 * loads the localized texts and shows the current PIN. sgPin_ValueChanged enables OK only for four
 * characters that parse to 0 through 9999, while Cancel just hides the control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;

namespace GuiBase
{
	public class PinInput : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Backing delegate for PinInputAction. It stays null until a handler is added, so
        /// btOk_Click checks it before invoking.
        /// </summary>
        private PinInputActionDelegate pinInputActionHandler;

        public delegate void PinInputActionDelegate(string pin);

        public event PinInputActionDelegate PinInputAction
        {
            // Synchronized accessors lock the instance while handlers are combined or removed.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.pinInputActionHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.pinInputActionHandler -= value;
            }
        }

		private System.ComponentModel.Container components = null;

        private TextProvider dictionary = null;
        /// <summary>
        /// Null until Initialize runs. btOk_Click reaches FdtExclamationBox through it, so
        /// Initialize has to come before any OK click on invalid input.
        /// </summary>
        DtmContext context = null;

        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Panel panel1;
        private ZALVAREN.EddDtmSuite.sgControls.sgTextBox sgPin;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Label lblNote;


		public PinInput()
		{
			InitializeComponent ();
		}


        public void Initialize(TextProvider dictionary, DtmContext context, int actualPin)
        {
            this.dictionary = dictionary;
            this.context = context;

            // show text depending on chosen language
            lblNote.Text = dictionary.Text("dev1_sId_120206_104115");
            labelInfo.Text = dictionary.Text("dev1_sId_140211_091741");
            sgPin.Label = dictionary.Text("4337");
            btCancel.Text = dictionary.Text("12");
            btOk.Text = dictionary.Text("5");

            // The "0000" format pads to four digits (42 becomes "0042"), so a valid stored PIN
            // passes the four-character check in sgPin_ValueChanged.
            sgPin.CurrentValue = actualPin.ToString("0000");
        }

		/// <summary>
		/// Reinigen der verwendeten Ressourcen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) 
					components.Dispose();
			}
			// Runs after the designer components are disposed, so the control and its child
			// controls are released last.
			base.Dispose( disposing );
		}


		#region Vom Komponenten-Designer erzeugter Code

		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.sgPin = new ZALVAREN.EddDtmSuite.sgControls.sgTextBox();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblNote = new System.Windows.Forms.Label();
            this.labelInfo = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // sgPin
            // 
            this.sgPin.CurrentUnit = "";
            this.sgPin.CurrentValue = "0000";
            this.sgPin.EditSize = ZALVAREN.EddDtmSuite.sgControls.EditSize.Small;
            this.sgPin.Format = ZALVAREN.EddDtmSuite.sgControls.Format.Integer;
            this.sgPin.FormatInfo = 4;
            this.sgPin.HelpLink = null;
            this.sgPin.Indent = ZALVAREN.EddDtmSuite.sgControls.Indent.Normal;
            this.sgPin.Label = "Aktuelle PIN";
            this.sgPin.Location = new System.Drawing.Point(32, 128);
            this.sgPin.MeasValueStatus = ZALVAREN.EddDtmSuite.sgControls.MeasValueStatusSymbol.NoSymbol;
            this.sgPin.MeasValueStatusSymbolInfo = "";
            this.sgPin.Name = "sgPin";
            this.sgPin.Readonly = false;
            this.sgPin.Size = new System.Drawing.Size(240, 24);
            this.sgPin.State = ZALVAREN.EddDtmSuite.sgControls.State.Normal;
            this.sgPin.TabIndex = 0;
            this.sgPin.ToolTip = null;
            this.sgPin.ToolTipStatus = null;
            this.sgPin.ValueForeColor = System.Drawing.SystemColors.ControlText;
            this.sgPin.ValueChanged += new System.EventHandler(this.sgPin_ValueChanged);
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(136, 168);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(80, 24);
            this.btOk.TabIndex = 2;
            this.btOk.Text = "Ok";
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(232, 168);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(80, 24);
            this.btCancel.TabIndex = 3;
            this.btCancel.Text = "Abbrechen";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.lblNote);
            this.panel1.Controls.Add(this.labelInfo);
            this.panel1.Controls.Add(this.btOk);
            this.panel1.Controls.Add(this.btCancel);
            this.panel1.Controls.Add(this.sgPin);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(328, 208);
            this.panel1.TabIndex = 4;
            // 
            // lblNote
            // 
            this.lblNote.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblNote.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblNote.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblNote.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblNote.Location = new System.Drawing.Point(0, 0);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(326, 16);
            this.lblNote.TabIndex = 5;
            this.lblNote.Text = "Gerätebedienung sperren";
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(8, 32);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(312, 80);
            this.labelInfo.TabIndex = 4;
            this.labelInfo.Text = "Zum Sperren der Bedienung mit der aktuellen PIN betätigen Sie die Taste \"OK\".";
            // 
            // PinInput
            // 
            this.Controls.Add(this.panel1);
            this.Name = "PinInput";
            this.Size = new System.Drawing.Size(328, 208);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        private void btOk_Click(object sender, System.EventArgs e)
        {
            // OK checks the value again because the button's enabled state is only updated when
            // ValueChanged fires.
            if (sgPin.CurrentValue == "")
            {
                // An empty field is reported before parsing. int.Parse would throw on "", and this
                // path shows the message without entering the try block.
                context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("dev2_sId_29") + " (0000 ... 9999)");
            }
            else
            {
                int pin;
                try
                {
                    pin = int.Parse(sgPin.CurrentValue);
                }
                catch
                {
                    context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("dev2_sId_29") + " (0000 ... 9999)");
                    return;
                }
                // A value that parses can still be out of range. For example, "-5" and "10000"
                // both parse, and this check rejects them.
                if (pin < 0 || pin > 9999)
                {
                    context.SpecificFunctionContext.FdtExclamationBox(dictionary.Text("dev2_sId_29") + " (0000 ... 9999)");
                }
                else
                {
                    // pin.ToString() drops leading zeros, so an entry of "0042" reaches handlers
                    // as "42".
                    if (pinInputActionHandler != null)
                        pinInputActionHandler(pin.ToString());
                    // The panel hides itself after a valid PIN even when no handler is attached.
                    // Cancel hides it without raising the event.
                    Visible = false;
                }
            }
        }

        private void btCancel_Click(object sender, System.EventArgs e)
        {
            Visible = false;
        }

        private void sgPin_ValueChanged(object sender, System.EventArgs e)
        {
            // Length is checked before parsing. "123" and "12345" would parse but are rejected.
            // Leading zeros count, so "0042" is valid.
            if (sgPin.CurrentValue.Length != 4)
            {
                // Each rejection path both marks the field invalid and disables OK, so the field
                // state and the button always change together.
                sgPin.State = State.InvalidModified;
                btOk.Enabled = false;
                return;
            }
            int pin;
            try
            {
                pin = int.Parse(sgPin.CurrentValue);
            }
            catch
            {
                sgPin.State = State.InvalidModified;
                btOk.Enabled = false;
                return;
            }
            // Four characters with a sign, such as "-123", still parse; the range check rejects
            // them.
            if (pin < 0 || pin > 9999)
            {
                sgPin.State = State.InvalidModified;
                btOk.Enabled = false;
                return;
            }
            // Only input that passes all three checks reaches this point. It clears any earlier
            // invalid state and lets OK be clicked.
            sgPin.State = State.Normal;
            btOk.Enabled = true;
        }


	}
}
