/*
 * Builds a parameter-editing page from a page definition. For each page element it creates a
 * matching input control (dropdown, text box, checkbox, button, label or note), stacks the visible
 * ones vertically and keeps them in step with the device's instance variables. AddInitialisation
 * creates the controls, and updateFields refreshes their values, units, enabled state, visibility
 * and status frames. editFields_OnChanged writes user edits back through the namespace's method
 * set and then refreshes. Buttons dispatch named actions in actionFunction; many of these ask for
 * confirmation and hand the work to DoActions, and job results come back through ServiceCallback.
 * The ignoreChangeEvents flag stays true while code writes into controls, so those writes are not
 * handled as user edits.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.Xml;
using ZALVAREN.EddDtmSuite.sgControls;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All
{
	/// <summary>
	/// Zusammenfassung für genericPage.
	/// </summary>
	public class genericPage : specialPagePict
	{
        /// <summary>
        /// Capacity of the editFields array. AddInitialisation fills slots 0..MaxFields-1 in order,
        /// and nothing grows the array, so a page definition yields at most this many controls.
        /// </summary>
        public const int MaxFields = 100;

		private Container components = null;
		/// <summary>
		/// Created controls in creation order. Slots 0..nextFieldIdx-1 are filled and the rest stay
		/// null, which lets the resize handler stop at the first null slot.
		/// </summary>
		private sgBaseControl[]			editFields;
		/// <summary>
		/// Count of filled slots in editFields and the next free index. Every loop over the fields
		/// runs only up to this value.
		/// </summary>
		private int						nextFieldIdx;
		private int						marginLeft;
		private int						marginRight;
		private int						marginTop;
		private int						space;
		private Page					page;
        /// <summary>
        /// While true, ValueChanged and Click events from the controls are dropped by
        /// editFields_OnChanged. It is set during construction and while updateFields writes
        /// values, so programmatic updates do not come back as user edits.
        /// </summary>
        bool                            ignoreChangeEvents;
        /// <summary>
        /// Last dynamic-value XML received through ServiceCallback. It is null until the first such
        /// job arrives; until then dynamic text boxes show placeholders and the offset-calculation
        /// actions do nothing.
        /// </summary>
        private XmlElement              dynInfo;
        /// <summary>
        /// Set from the page's Enabled property in AddInitialisation. When true, updateFields
        /// disables every input control regardless of its own conditions.
        /// </summary>
        private bool                    pageDisabled;
        /// <summary>
        /// Becomes true once any text box bound to a Dynamic parameter is created. It gates the
        /// calls to updateFieldsDynamic from updateFields and ServiceCallback.
        /// </summary>
        private bool                    bOnlineDataRequired;
        /// <summary>
        /// Text boxes bound to Dynamic parameters. Their value, unit, label and state come from
        /// dynInfo rather than from instance variables.
        /// </summary>
        private ArrayList               alOnlineDataSgTextBox;



		public genericPage() : base()
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();

            context     = new DtmContext();

			this.editFields		= new sgBaseControl[MaxFields];
			this.marginLeft		= SpecialPage.FieldsMarginLeft;
			this.marginTop		= SpecialPage.FieldsMarginTop;
			this.marginRight	= SpecialPage.FieldsMarginRight;
			this.space			= SpecialPage.FieldsSpace;
			// Events stay ignored until AddInitialisation has created the controls and filled
			// them.
			this.ignoreChangeEvents	= true;
            locked              = false;

            this.bOnlineDataRequired = false;
            this.alOnlineDataSgTextBox = new ArrayList ();
        }



		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on the Dispose() path; when disposing is false
			// the call goes straight to the base.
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
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.pnlHd.SuspendLayout ();
            this.panelPict.SuspendLayout();
            this.SuspendLayout();
            this.panelParameter.Name = "panelParameter";
            this.panelParameter.Size = new System.Drawing.Size (432, 124);
            this.pnlHd.Name = "pnlHd";
            this.pnlHd.Size = new System.Drawing.Size (432, 24);
            this.lblHdInfo.Name = "lblHdInfo";
            this.lblHd.Name = "lblHd";
            this.panelPict.Name = "panelPict";
            this.panelPict.Size = new System.Drawing.Size (432, 200);
            this.pictureHeader.Name = "pictureHeader";
            this.pictureHeader.Size = new System.Drawing.Size (368, 200);
            this.Name = "genericPage";
            this.Size = new System.Drawing.Size (432, 348);
            this.Resize += new EventHandler (this.genericPage_Resize);
            this.pnlHd.ResumeLayout(false);
            this.panelPict.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

		/// <summary>
		/// Shows the picture tied to the element whose control just received focus. The control's
		/// Tag holds the element ID assigned in AddInitialisation, which is used to look up the
		/// element.
		/// </summary>
		private void editFields_OnSelected (object sender, System.EventArgs e)
		{
            PageElement ctl = page.getFieldById(((sgBaseControl)sender).Tag.ToString());

			if (ctl != null)
				showPicture(ctl.ID);
		}



		/// <summary>
		/// Keeps every control's width in step with the parameter panel. The panel width is clamped
		/// between minimalSize.Width and SpecialPage.FieldsMaxWidth, and both margins are
		/// subtracted. For example, a 600 wide panel with a cap of 500 and margins of 10 and 10
		/// gives fields 480 wide.
		/// </summary>
		private void genericPage_Resize(object sender, System.EventArgs e)
		{
            // The handler is subscribed in InitializeComponent, which sets the size before the
            // constructor creates editFields. A resize can therefore arrive while the array is
            // still null.
            if (this.editFields != null)
            {
                // Groesse des inneren Rahmens geaendert (Scrollbar...)
                // ==> Innere Rahmen anpassen
                int w = this.panelParameter.Width;
                if (w < minimalSize.Width)
                    w = minimalSize.Width;
                if (w > SpecialPage.FieldsMaxWidth)
                    w = SpecialPage.FieldsMaxWidth;

                for (int i = 0; i < this.editFields.Length; i++)
                {
                    // Slots are filled contiguously from 0, so the first null marks the end of the
                    // created fields.
                    if (this.editFields[i] == null) return;

                    this.editFields[i].Width = w - this.marginLeft - this.marginRight;
                }
            }
		}


		/// <summary>
		/// Callback von einem sgBeschreibungsfeld etc (bzw. von der Messeinrichtung)
		/// Abgreifen der aktuellen Werten und Setzen in Modulvariable
		/// </summary>
        private void editFields_OnChanged (object sender, System.EventArgs e)
		{
            // Writes a user edit back to the device variables according to the element type, runs
            // the element's PostEditAction, refreshes all fields and the picture, and notifies the
            // base class. The helper set is chosen by the context's FunctionNameSpace. Arg carries
            // the page data, block number and parameter list, with Cause set to postEdit, and is
            // passed to every ChangeVariable call.
            InstanceVariables.BlockTypes BlockType;
            DtmMethodsBase funct = DtmMethodsBase.GetFunctionsByNamespace (context.FunctionNameSpace);
            DtmMethodArgument Arg = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);
            Arg.Cause = DtmMethodArgument.MethodCause.postEdit;


            // Changes raised while updateFields or initialisation write into the controls end
            // here.
            if (!ignoreChangeEvents)
            {
                PageElement edf;


                sgBaseControl ctl = (sgBaseControl)sender;
                edf = page.getFieldById( ctl.Tag.ToString() );

                // A control whose Tag matches no page element is ignored.
                if (edf == null) return;

                // Blocktype in Abhaengigkeit vom Parametertyp
                Parameter param = paramList.Items.GetItemByName(edf.ID);
                // Block type comes from the parameter's BlockType property. "none" is used both as
                // the property default and when no parameter matches the element ID.
                if (param != null)
                    BlockType = InstanceVariables.StringToBlockTypes ((string)param.GetPropertyValue("BlockType", null, null, null, "", 0, "none"));
                else
                    BlockType = InstanceVariables.StringToBlockTypes("none");

                switch (edf.Type)
                {
                    // The dropdown's selected value ID is written as a decimal string. Afterwards
                    // the element's PostEditAction runs, or the default is returned when it has
                    // none.
                    case PageElement.InputFieldType.ListBox: // Auswahlliste
                        funct.ChangeVariable (edf.ID, BlockType.ToString(), blockNo, ((sgDropdownList)ctl).CurrentValueId.ToString(), Arg, paramList );
                        resolveFunction (edf.PropertyList.GetItemByName ("PostEditAction"), devData, true );
                        break;

                    case PageElement.InputFieldType.CheckBox:      // Ja/Nein
                        // A checked box writes "1" and an unchecked one "0".
                        string s = "0";
                        if (((sgCheckbox)ctl).CurrentValue) s = "1"; else s = "0";
                        funct.ChangeVariable (edf.ID, BlockType.ToString(), blockNo, s, Arg, paramList);
                        resolveFunction (edf.PropertyList.GetItemByName ("PostEditAction"), devData, true);
                        break;

                    case PageElement.InputFieldType.TextBox:       // Freitext
                        // The result of the format check travels with the value into
                        // ChangeVariable, so the call receives the text together with whether it
                        // passed the check.
                        bool bInputCorrect = ((sgTextBox)ctl).ValidateInputFormat();
                        // Scaling Factor
                        ElementPropertyConst ecScalingFactor;
                        // TextBox controls are only created when a parameter matches, so param is
                        // set here. With a ScalingFactor constant, the shown value is divided by
                        // the factor before it is stored: a shown 250 with factor 10 stores 25.
                        ecScalingFactor = param.PropertyList.GetItemByName("ScalingFactor") as ElementPropertyConst;
                        if (ecScalingFactor != null)
                        {
                            double dScaleFactorConst = DtmMethodsBase.DoubleParse (ecScalingFactor.ConstValue);
                            double dScaleFactorControl = DtmMethodsBase.DoubleParse (((sgTextBox)ctl).CurrentValue) / dScaleFactorConst;
                            funct.ChangeVariable(edf.ID, BlockType.ToString(), blockNo, dScaleFactorControl.ToString(), Arg, paramList, bInputCorrect);
                        }
                        else                        
                            funct.ChangeVariable(edf.ID, BlockType.ToString(), blockNo, ((sgTextBox)ctl).CurrentValue, Arg, paramList, bInputCorrect);
                        resolveFunction (edf.PropertyList.GetItemByName ("PostEditAction"), devData, true);
                        break;

                    // Buttons run their bound function through actionFunction instead.
                    // PostEditAction is not evaluated for them.
                    case PageElement.InputFieldType.Button:        // Button, PostEditAction ignoriert!!!
                        actionFunction(edf.Function, devData, true);
                        break;

                    case PageElement.InputFieldType.Label:
                        break;

                    case PageElement.InputFieldType.Note:
                        break;
                }

                // After the write, all fields are refreshed and the edited element is passed in.
                // This keeps that element's text box showing the user's text instead of
                // reformatting it from the variable.
                if (page != null && devData != null)
                {
                    updateFields(edf);
                    showPicture(edf.ID);
                    // Button clicks do not raise the parameter-changed notification here; their
                    // actions trigger their own follow-up.
                    if (edf.Type != PageElement.InputFieldType.Button)
                    {
                        // When TreeUpdateRequired evaluates to "1" the base is asked for a tree
                        // update. Any other value, or a missing property, passes false.
                        bool bTreeUpdateRequired = false;
                        ElementProperty er = edf.PropertyList.GetItemByName("TreeUpdateRequired");
                        if (er != null)
                            bTreeUpdateRequired = (string)er.GetValue(context, devData, dictionary, BlockType.ToString(), blockNo, paramList) == "1";

                        base.OnParameterChanged(bTreeUpdateRequired);
                    }
                }
            }
		}
        





		/// <summary>
		/// Builds the page from the definition pg. It clears old controls, sets the header texts
		/// and picture, runs the page PreEditAction, and creates one control per usable element. It
		/// then fills the values through updateFields and sizes the page. ServiceCallback calls it
		/// again after a reset job, so it must also work on a page that already holds controls.
		/// </summary>
		protected override bool AddInitialisation()
		{
			// page keeps the definition so the event handlers and updateFields can look up
			// elements by ID.
			this.page	= pg;

            SetHeader (dictionary.Text (pg.HeaderId), dictionary.Text (pg.HeaderInfoId, this.blockNo.ToString()));

			// clearFields relies on the old nextFieldIdx, so it must run before the index is reset
			// below.
			this.clearFields();

			this.ignoreChangeEvents	= true;
			this.nextFieldIdx		= 0;
            PageElement edf;

			int vpos				= marginTop;

            // The picture area is shown when the page names a picture or a picture generator;
            // empty strings for both hide it.
            if (pg.PictureId != "" || pg.PictureGenerator != "")
                this.showPictureArea = true;
            else
                this.showPictureArea = false;

            // Bild zu kompilieren + einstellen
            initPicture (pg);

            // Page-wide help keyword, empty when absent. When set, it replaces the per-page
            // default topic for every field.
            string helpLink         = (string) pg.GetPropertyValue ( "HelpLink", context, devData, dictionary, "", 0, "" );

            // Header + HeaderInfo zuweisen - falls nicht vorhanden zunaechst aus Device Description auslesen
            // muss nachher erneut kommen, falls Text zum Bild vorhanden
            ElementProperty prop = pg.PropertyList.GetItemByName("Header");
            // Header text precedence is an evaluated Header property first, then dictionary text
            // for HeaderId with the block number as argument, then the literal Header. HeaderInfo
            // below follows the same order.
            if (prop != null)
                this.lblHd.Text = (string)prop.GetValue(context, devData, dictionary, "", blockNo, paramList);
            else if (pg.HeaderId != "")
                this.lblHd.Text = dictionary.Text(pg.HeaderId, blockNo.ToString());
            else
                this.lblHd.Text = pg.Header;

            prop = pg.PropertyList.GetItemByName("HeaderInfo");
            if (prop != null)
                this.lblHdInfo.Text = (string)prop.GetValue(context, devData, dictionary, "", blockNo, paramList);
            else if (pg.HeaderInfoId != "")
                this.lblHdInfo.Text = dictionary.Text(pg.HeaderInfoId, blockNo.ToString());
            else
                this.lblHdInfo.Text = pg.HeaderInfo;

            // A non-empty info text is trimmed and bracketed, so " Tank 1 " is shown as "(Tank
            // 1)".
            if (this.lblHdInfo.Text != "")
                this.lblHdInfo.Text = "("+this.lblHdInfo.Text.Trim()+")";

            // Without an Enabled property, pageDisabled keeps its current value. With one,
            // pageDisabled becomes true exactly when the property evaluates to false.
            prop = pg.PropertyList.GetItemByName("Enabled");
            if (prop != null)
            {
                this.pageDisabled = false;
                if (!(bool)prop.GetValue(context, devData, dictionary, "", blockNo, paramList)) 
                    pageDisabled = true;
            }
            
            // The page's PreEditAction runs once, before any control is created.
            ElementPropertyMethod preEditAction = pg.PropertyList.GetItemByName("PreEditAction") as ElementPropertyMethod;
            if (preEditAction != null)
                actionFunction(preEditAction.Function, this.devData, 0);

            for ( int i = 0; i < pg.PageElements.Count; i++ )
			{
                if (pg.PageElements[i] != null)
                {
				    sgBaseControl	newField = null;

                    edf     = pg.PageElements[i];

                    // zugehoerige Parameter
                    Parameter param = paramList.Items.GetItemByName(edf.ID);

                    // Zuweisung Bezeichnung
					String label;
                    // A LabelId is looked up in the dictionary; otherwise the literal Label is
                    // used.
                    if (edf.LabelId != "")
                        label = dictionary.Text (edf.LabelId);
                    else
                        label = edf.Label;
                    
                    switch(edf.Type)
					{
                        // Dropdowns, text boxes and checkboxes are created only when a parameter
                        // matches, while buttons, labels and notes need none. Every control's Tag
                        // holds the element ID, which the handlers use to find the element again.
                        case PageElement.InputFieldType.ListBox: // Auswahlliste
                            if (param != null)
                            {
							    sgDropdownList ddl = new sgDropdownList();
                                ddl.ValueChanged += new System.EventHandler(this.editFields_OnChanged);
							    ddl.EditSize	= (EditSize)edf.EditSize;
							    ddl.Sorted		= edf.Sorted;
							    ddl.Label		= label;
							    newField		= ddl;
							    newField.Tag	= edf.ID;
                            }
						    break;

                        case PageElement.InputFieldType.TextBox:       // Freitext
                            if (param != null)
                            {
                                sgTextBox tb = new sgTextBox();
                                tb.ValueChanged += new System.EventHandler(this.editFields_OnChanged);
                                tb.EditSize	= (EditSize)edf.EditSize;
							    
                                // Anpassung bei Format mit Einheit ft
                                if (tb.Format == sgControls.Format.Exp && tb.CurrentUnit == "ft")
							        tb.Format	= sgControls.Format.Float;

							    newField    = tb;
							    newField.Tag = edf.ID;
                                // bei Dynamic == true erfolgt Initialisierung und Update in updateFields

                                if ((bool)param.GetPropertyValue("Dynamic", false))
                                {
                                    bOnlineDataRequired = true;
                                    alOnlineDataSgTextBox.Add (tb);
                                }                                
                            }
                            break;

                        case PageElement.InputFieldType.Button:        // Button, PostEditAction ignoriert!!!
							sgButton button = new sgButton();
                            button.ButtonText =	label;
							button.Click += new System.EventHandler(this.editFields_OnChanged);
							newField		= button;
							newField.Tag	= edf.ID;
						    break;

                        case PageElement.InputFieldType.CheckBox:      // Ja/Nein
                            if (param != null)
                            {
                                sgCheckbox cb = new sgCheckbox();
							    newField		= cb;
							    cb.ValueChanged += new System.EventHandler(this.editFields_OnChanged);
							    newField.Tag	= edf.ID;
                            }
						    break;

                        case PageElement.InputFieldType.Label:
                            sgLabel lb = new sgLabel();
							newField		= lb;
							newField.Tag	= edf.ID;
                            break;

                        case PageElement.InputFieldType.Note:
                            sgNote lb2 = new sgNote();
							newField		= lb2;
							newField.Tag	= edf.ID;
                            break;
					}
								
					if (newField != null)
					{
                        // Visibility is the element's Visible result (default true). When a
                        // parameter exists, this is AND-ed with the parameter's Visible result.
                        bool fieldVisible	= (bool)this.resolveFunction(edf.PropertyList.GetItemByName("Visible"), devData, true);

                        // zugeordnetes Parameter/Variable testen
                        String tooltip = "";

                        if (param != null)
                        {
                            fieldVisible &= (bool)resolveFunction (param.PropertyList.GetItemByName("Visible"), devData, true);
                            InstanceVariables.BlockTypes blockType = InstanceVariables.StringToBlockTypes ((string) param.GetPropertyValue ("BlockType", null, null, null, "", 0, "none") );


                            // zugeordnetes Parameter-Tooltip lesen - geht vor
                            // Nur ausnutzbar bei Hilfe im Text oder separatem Fenster, Hilfe im Picture ist nicht moeglich
                            String param_tooltip = (string) param.GetPropertyValue ("TooltipId", context, devData, dictionary, blockType.ToString(), blockNo, edf.TooltipId);
                            if (param_tooltip != "")
                                tooltip = dictionary.Text (param_tooltip);
                        }

						newField.Visible		= fieldVisible;

                        // Einrueckung
                        newField.Indent         = (sgControls.Indent) edf.Indent;

						// nextFieldIdx is incremented while the slot is taken. After the first
						// control it is 1, so that control's TabIndex becomes 2 and its name
						// "editField1".
						this.editFields[nextFieldIdx++]	= newField;
						this.panelParameter.Controls.Add(newField);

						// Each control is placed at the current vertical position. Its width uses
						// the same clamp as the resize handler, and its height is the fixed field
						// height.
						newField.Location		= new System.Drawing.Point (marginLeft, vpos);
                        int w = this.panelParameter.Width;
                        if (w < minimalSize.Width)
                            w = minimalSize.Width;
                        if (w > SpecialPage.FieldsMaxWidth)
                            w = SpecialPage.FieldsMaxWidth;

						newField.Size			= new System.Drawing.Size(w - marginLeft - marginRight, SpecialPage.FieldsHeight);
                        newField.TabIndex		= 1 + nextFieldIdx;
                        newField.Enter       	+= new EventHandler(this.editFields_OnSelected);
						newField.Name			= "editField"+nextFieldIdx;
                        
                        newField.ToolTip        = tooltip;
						
						// A parameter HelpLink replaces the element's; both get ".html" appended.
						if (edf.HelpLink != "")
							newField.HelpLink = edf.HelpLink+".html";

                        if (param != null)
                        {
                            String param_helpLink = (string) param.GetPropertyValue ( "HelpLink", "" );			// Hilfe-Link nur ausnutzbar bei separatem Hilfefenster, nicht integriert
                            if (param_helpLink != "")
 							    newField.HelpLink = param_helpLink+".html";
                        }
						newField.HelpEvent      += new sgBaseControl.HelpEventDelegate (this.doHelp);
						newField.Anchor			= AnchorStyles.Top | AnchorStyles.Left;
                        

						// Only visible controls advance vpos, so a hidden control shares its
						// position with the next one. updateFields repeats this stacking whenever
						// visibility changes.
						if (fieldVisible)
							vpos = newField.Top + newField.Height + space;


                        // The help keyword per field is the page HelpLink if set, an empty keyword
                        // when the page uses NoHelp, and otherwise the page name plus ".html". In
                        // all three cases, showing help follows PrivateDialogEnabled.
                        hp.SetHelpNavigator (newField, System.Windows.Forms.HelpNavigator.Topic);

                        if (helpLink != "")
                        {
                            hp.SetHelpKeyword (newField, helpLink);
                            hp.SetShowHelp (newField, context.PrivateDialogEnabled);
                        }
                        else
                        {
                            if (pg.OnlineHelpMode == Page.HelpMode.NoHelp)
                            {
                                hp.SetHelpKeyword (newField, "");
                                hp.SetShowHelp (newField, context.PrivateDialogEnabled);
                            }
                            else
                            {
                                hp.SetHelpKeyword (newField, pg.Name + ".html");
                                hp.SetShowHelp ( newField, context.PrivateDialogEnabled );
                            }
                        }
                    }
				}

				this.ignoreChangeEvents = false;
			}

			// updateFields fills values, units, enabled states and status frames. Passing null
			// means no field is exempt from the value refresh.
			this.updateFields (null);

			showPicture("");

            // Minimal height is the final vpos plus the header panel, plus the picture height when
            // an image is loaded. updateFields recomputes this from the picture panel height and
            // raises OnMinimalSizeChanged when it changes.
            if (pictureHeader.Image != null)
                minimalSize.Height = vpos + pnlHd.Height + pictureHeader.Height;
            else
                minimalSize.Height = vpos + pnlHd.Height;

            return true;
        }



        /// <summary>
        /// Erweiterung
        /// Wird aufgerufen von base.OnParameterChanged()
        /// 
        /// hier: kein TreeUpdate erforderlich, dadurch
        /// kein neuaufbau der Maske, sonst problem mit
        /// PostEditAction-Calls, die zus. FieldsUpdate ausloesen
        /// </summary>
        public override void OnParameterChanged()
        {
            int i;
            PageElement edf;

            // Refreshes all fields once if at least one created control maps to a page element
            // with a non-empty ID, then passes the notification to the base. The loop stops at the
            // first match, so updateFields runs at most once here.
            for (i = 0; i < nextFieldIdx; i++)
                if (editFields[i] != null)
                {
                    PageElement pet = page.getFieldById (editFields[i].Tag.ToString());
                    edf = pet;
                    if (pet != null && edf.ID != null && edf.ID != "")
                    {
                        updateFields(null);
                        break;
                    }
                }

            base.OnParameterChanged();
        }    



        private void clearFields()
		{
			// Detaches the created controls from the panel and empties their slots. nextFieldIdx
			// is left unchanged for the caller to reset.
			for (int i = 0; i < this.nextFieldIdx; i++)
				if (this.editFields[i] != null)
				{
					this.panelParameter.Controls.Remove(this.editFields[i]);
					this.editFields[i]	= null;
				}
        }
 



		private void updateFields(PageElement currentEdf)
		{
		    PageElement edf;
            // Re-evaluates every created field against the current device data: position, label,
            // visibility, enabled state, value, unit, format and status frame. currentEdf names
            // the element just edited; its text box value is not overwritten. The method ends by
            // resizing the page and refreshing the dynamic text boxes.
            int vpos	            = marginTop;

			// Events are suppressed while controls are written and re-enabled near the end, before
			// the dynamic refresh.
			this.ignoreChangeEvents	= true;
            
            bool enabled            = true;

            // Starts as -1 cast to the enum and is reset for each field. Only non-dynamic
            // parameters set a real block type, so the lookups for other fields use this starting
            // value.
            InstanceVariables.BlockTypes	BlockType = (InstanceVariables.BlockTypes) (-1);

            // check for all added InputFields
            int		swVersion	    = 0;
            DtmMethodsBase funct = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            // The firmware version feeds CheckVersion for each parameter; 0 is used when the
            // variable is missing.
            InstanceVariable firmwareVersion = devData.GetVariable("FirmwareVersion");
            if (firmwareVersion != null)
                swVersion = firmwareVersion.ValueInt;

            for (int i = 0; i < this.nextFieldIdx; i++)
			{
                enabled             = true;
                BlockType           = (InstanceVariables.BlockTypes) (-1);

				if (this.editFields[i] == null)
					continue;
                
                // Page-Element-Bezeichnung
                edf 	            = page.getFieldById ( this.editFields[i].Tag.ToString() );
			    if (edf == null)
                    continue;

                // zugeordnetes vordefiniertes Parameter 
				Parameter param		= paramList.Items.GetItemByName(edf.ID);

				// Fields are re-stacked from the top margin on every refresh, so a change in
				// visibility closes or opens gaps.
				this.editFields[i].Location		= new System.Drawing.Point (marginLeft, vpos);
                bool fieldVisible	= (bool)resolveFunction(edf.PropertyList.GetItemByName("Visible"), devData, true);
                // Element-level Enabled, default true. The input cases below recompute it and
                // combine it with the parameter's conditions.
                enabled	= (bool) resolveFunction(edf.PropertyList.GetItemByName("Enabled"), devData, true);	// Page-spezifische Bedingungen und Parameter-Bedingungen gelten eigentlich beides

                // Label text precedence is an evaluated Label property, then dictionary text for
                // LabelId, then the literal Label. Labels take visibility and enabled state
                // directly.
                if (edf.Type == PageElement.InputFieldType.Label)  // besondere Behandlung Label
                {
                    ElementProperty prop = edf.PropertyList.GetItemByName("Label");
                    if (prop != null)            
                        this.editFields[i].Label = (string)prop.GetValue(context, devData, dictionary, BlockType.ToString(), blockNo, paramList);
                    else
                    {
                        // variables Label
                        string    labelId = edf.LabelId;
                        if (labelId != "")
                            this.editFields[i].Label = dictionary.Text(labelId);
                        else
                            this.editFields[i].Label = edf.Label;
                    }

                    this.editFields[i].Visible	= fieldVisible;
                    this.editFields[i].Enabled	= enabled;
                }
                if (edf.Type == PageElement.InputFieldType.Note)  // besondere Behandlung Note
                {
                    ElementProperty prop = edf.PropertyList.GetItemByName("Label");
                    if (prop != null)
                        this.editFields[i].Label = (string)prop.GetValue(context, devData, dictionary, BlockType.ToString(), blockNo, paramList);
                    else
                    {
                        // variables Label
                        string labelId = edf.LabelId;
                        if (labelId != "")
                            this.editFields[i].Label = dictionary.Text(labelId);
                        else
                            this.editFields[i].Label = edf.Label;
                    }

                    // variable Error-Options
                    ElementProperty prop3 = edf.PropertyList.GetItemByName("ErrorType");
                    // Any ErrorType property forces warning style, whatever it evaluates to.
                    // Without one, the element's ErrorType is used.
                    if (prop3 != null)
                        ((sgNote)this.editFields[i]).ErrorTypes = sgControls.ErrorType.Warning;
                    else
                        ((sgNote)this.editFields[i]).ErrorTypes = (sgControls.ErrorType)edf.ErrorType;
                    // variable Zahl der Zeilen
                    ElementProperty prop4 = edf.PropertyList.GetItemByName("NumLines");
                    // A note is 16 pixels high per line, so 3 lines give 48. A value of 0 gives a
                    // single line of 16.
                    if (edf.NumberOfLines != 0)
                        ((sgNote)this.editFields[i]).Height = edf.NumberOfLines * 16;
                    else
                        ((sgNote)this.editFields[i]).Height = 16;

                    this.editFields[i].Visible	= fieldVisible;
                }
                
				// Only non-dynamic parameters supply label and visibility here; dynamic ones are
				// labelled by updateFieldsDynamic.
				if (param != null && edf.Type != PageElement.InputFieldType.Button)
                {
                    if (!(bool)param.GetPropertyValue("Dynamic", false))        // nicht statische Parameter nicht aus Variable bedienen, kommen ueber Callback
                    {
                        BlockType           = InstanceVariables.StringToBlockTypes ((string) param.GetPropertyValue ("BlockType", null, null, null, "", 0, "none"));
                        String label	    = (string)param.GetPropertyValue("LabelId", context, devData, dictionary, "", blockNo, "");
                        string sLabel;
                        if (label != "")
                            sLabel = dictionary.Text(label);
                        else
                            sLabel = (string)param.GetPropertyValue("Label", context, devData, dictionary, BlockType.ToString(), blockNo, edf.Label);

                        // Check for Numeration
                        ElementPropertyConst numeration = edf.PropertyList.GetItemByName ("Numeration") as ElementPropertyConst;
                        if (numeration == null)
                        {
                            // Adaption of the behaviour for formerly non existing parameters
                            if (this.editFields[i].Label == "" || this.editFields[i].Label == null)
                                this.editFields[i].Label = sLabel;
                        }
                        else
                            this.editFields[i].Label = "(" + numeration.ConstValue + ")" + "  " + sLabel;

                        fieldVisible	   &=  (bool) resolveFunction (param.PropertyList.GetItemByName("Visible"), devData, true);
					}
                }
				// Buttons take their visibility only from their own Visible property (default
				// true), which replaces the element result computed above.
				if (edf.Type == PageElement.InputFieldType.Button) 
                {
                    ElementProperty attribute = edf.PropertyList.GetItemByName("Visible");
                    if (attribute != null)
                        fieldVisible = (bool)attribute.GetValue(context, devData, dictionary, BlockType.ToString(), blockNo, paramList);
                    else
                        fieldVisible = true;
                    this.editFields[i].Visible	= fieldVisible;
                }
                if (param != null)
                {
                    // A parameter that fails the firmware version check hides its field.
                    fieldVisible &= param.CheckVersion (swVersion);
                    this.editFields[i].Visible	= fieldVisible;
                }

				// validVar may be null. The checkbox value and the status block check for that
				// before using it.
				InstanceVariable  validVar		= devData.GetVariable (edf.ID, BlockType.ToString(), blockNo);

                // A visible parameter's PreEditAction runs before its enabled state is computed.
                if (fieldVisible && param != null)    // Aktion vor der Aenderbarkeitspruefung
                {
                    ElementPropertyMethod preEditAction = param.PropertyList.GetItemByName("PreEditAction") as ElementPropertyMethod;
                    if (preEditAction != null)
                        actionFunction(preEditAction.Function, this.devData, 0);
                }

		        switch(edf.Type)
				{
                    case PageElement.InputFieldType.ListBox: // Auswahlliste
                        if (fieldVisible)
                        {
                            // Dropdown enabled is parameter Enabled AND version check AND element
                            // Enabled, and a locked or disabled page forces false. The list is
                            // refilled on every refresh, and the current variable value is
                            // selected.
                            enabled  = (bool)param.GetPropertyValue("Enabled", context, devData, dictionary, BlockType.ToString(), blockNo, true);
                            enabled &= param.CheckVersion (swVersion);
                            enabled &= (bool)resolveFunction (edf.PropertyList.GetItemByName ("Enabled"), devData, true);
                            if (locked || this.pageDisabled)
								enabled = false;

                            populateListItems(edf, (sgDropdownList) this.editFields[i], devData.GetVariable (edf.ID, BlockType.ToString(), blockNo).ValueStr);
							this.editFields[i].Enabled = (edf.Editable) && enabled;
                        }
						break;

                    case PageElement.InputFieldType.TextBox:       // Freitext
                        // A text box without a parameter takes its format from the element and has
                        // no unit. With a parameter, enabled combines the parameter's Enabled, the
                        // version check and the element's Enabled.
                        sgTextBox tb = (sgTextBox) this.editFields[i];
                        if (param != null)
                        {
                            bool dynamic = (bool) param.GetPropertyValue("Dynamic", false);

                            enabled  = (bool)param.GetPropertyValue("Enabled", context, devData, dictionary, BlockType.ToString(), blockNo, true);
                            enabled &= param.CheckVersion (swVersion);         // Feld ausblenden sobald Version zu niedrig
                            enabled &= (bool)resolveFunction (edf.PropertyList.GetItemByName ("Enabled"), devData, true);

                            if (!dynamic)
                            {
                                DtmMethodArgument Arg = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);
                                // The unit text comes from the namespace's unit list by UnitCode
                                // (default -1). An empty result falls back to the parameter's Unit
                                // string.
                                UnitList unitList = funct.GetUnitList(Arg);

                                string newUnit = unitList.Unit((int)param.GetPropertyValue("UnitCode", context, devData, dictionary, BlockType.ToString(), blockNo, -1));
                                if (newUnit == "")
                                    newUnit = (string) param.GetPropertyValue ("Unit", context, devData, dictionary, BlockType.ToString(), blockNo, "");
                                tb.CurrentUnit = newUnit;
                            }

                            // FormatInfo and Format both default to 4 when the parameter does not
                            // define them.
                            tb.FormatInfo = (int) param.GetPropertyValue ("FormatInfo", context, devData, dictionary, BlockType.ToString(), blockNo, 4);
                            tb.Format	  = (sgControls.Format)((int) param.GetPropertyValue ("Format", context, devData, dictionary, BlockType.ToString(), blockNo, 4));

                            // value
                            if (!dynamic)
                            {
                                // Value source: a ListFunction yields a formatted value. Otherwise
                                // the variable is shown unless this element was just edited.
                                // ZeroTerminatedString 0 shows the raw string with trailing spaces
                                // trimmed, so "ABC  " becomes "ABC". Any other setting uses the
                                // formatted variable text.
                                ElementProperty ep = param.PropertyList.GetItemByName("ListFunction");
                                if (ep != null)
                                    tb.CurrentValue = DocumentationUtil.FormattedVariableValue (edf.ID, context, devData, param, dictionary, blockNo);
                                else if ((validVar != null) && edf != currentEdf)
                                {
                                    if ((int)param.GetPropertyValue("ZeroTerminatedString", context, devData, dictionary, BlockType.ToString(), blockNo, 1) == 0)
                                    {
                                        string v = devData.GetVariable(edf.ID, BlockType.ToString(), blockNo).ValueStr;
                                        tb.CurrentValue = v.TrimEnd(' ');
                                    }
                                    else
                                        tb.CurrentValue = DocumentationUtil.FormattedVariableValue (validVar, context, devData, param, dictionary, blockNo, BlockType.ToString());
                                }
                            }
                        }
                        else
                        {
                            tb.CurrentUnit = "";
                            tb.FormatInfo = edf.FormatInfo;
						    tb.Format	  = (sgControls.Format)edf.Format;
                        }

						if (locked || this.pageDisabled)
							enabled = false;

						// Non-editable elements and disabled fields become read-only. RecalcLayout
						// then lays out the box again after the format and unit changes.
						tb.Readonly			= !((edf.Editable) && enabled);
 						this.editFields[i].Enabled	= (edf.Editable) && enabled;
                        tb.RecalcLayout();
                        break;

                    case PageElement.InputFieldType.Button:        // Button
                        // Button enabled starts from its own Enabled property (default true). When
                        // a parameter matches, it is narrowed by the parameter's Enabled and the
                        // version check.
                        ElementProperty attribute = edf.PropertyList.GetItemByName("Enabled");
                        if (attribute != null)
                            enabled = (bool)attribute.GetValue(context, devData, dictionary, BlockType.ToString(), blockNo, paramList);
                        else
                            enabled = true;

                        if ( param != null )
						{
                            enabled &= (bool) param.GetPropertyValue ("Enabled", context, devData, dictionary, BlockType.ToString(), blockNo, true);
                            enabled &= param.CheckVersion (swVersion);
						}

						if (locked || this.pageDisabled)
							enabled = false;

						this.editFields[i].Enabled	= (edf.Editable) && enabled;
						break;

					case PageElement.InputFieldType.CheckBox:      // Ja/Nein
                        if ( param != null ) 
						{
                            enabled  = (bool) param.GetPropertyValue ("Enabled", context, devData, dictionary, BlockType.ToString(), blockNo, true);
                            enabled &= param.CheckVersion (swVersion);
						}

						if (locked || this.pageDisabled)
							enabled = false;

						this.editFields[i].Enabled	= (edf.Editable) && enabled;
						// The checkbox is checked only when the variable's integer value is
						// exactly 1.
						if (validVar != null)
							((sgCheckbox)this.editFields[i]).CurrentValue = ( 1 == validVar.ValueInt );

						break;

                    case PageElement.InputFieldType.Label:
                        break;

                    case PageElement.InputFieldType.Note:
                        break;
				}

				// Status frame for input fields that have both a parameter and a variable; buttons
				// are excluded. A modified, enabled, editable field is InvalidModified on a format
				// error or an invalidModified variable status, Normal in assistant mode, and
				// ValidModified otherwise. Each state comes with its own status tooltip.
				if (param != null && edf.Type != PageElement.InputFieldType.Button && validVar != null)         // Button nicht im Status beruecksichtigen
					if (validVar.Modified != 0 && enabled != false && edf.Editable)
					{
						if (!this.editFields[i].ValidateInputFormat())
						{
							this.editFields[i].State = sgControls.State.InvalidModified;
                            sgControls.sgTextBox tb = this.editFields[i] as sgControls.sgTextBox;
                            this.editFields[i].ToolTipStatus = dictionary.Text ("devA_sId_29");
                            // For integer and hex text boxes, a value longer than FormatInfo gets
                            // a length message with FormatInfo as argument. For example,
                            // FormatInfo 4 with "12345" (five characters) selects it.
                            if (tb != null)
                                if (tb.Format == sgControls.Format.Integer || tb.Format == sgControls.Format.Hex)
                                    if (tb.CurrentValue.Length > tb.FormatInfo)
                                        this.editFields[i].ToolTipStatus = dictionary.Text ("devB_sId_120411_155603", tb.FormatInfo.ToString());

						}
						else if (devData.GetVariable (edf.ID, BlockType.ToString(), blockNo).Status == InstanceVariables.InstanceDataStatusTypes.invalidModified)
						{
							this.editFields[i].State = sgControls.State.InvalidModified;
                            RangeChecker rc = new RangeChecker(context, dictionary, devData, paramList);
                            // When the variable itself is flagged invalidModified, the parameter's
                            // range text becomes the status tooltip.
                            this.editFields[i].ToolTipStatus = rc.GetRangeValueText (param, blockNo);
                        }
						else if (assistantMode)
						{
							this.editFields[i].State = sgControls.State.Normal;
							this.editFields[i].ToolTipStatus = "";
						}
						else
						{
							this.editFields[i].State = sgControls.State.ValidModified;
							this.editFields[i].ToolTipStatus = dictionary.Text ("devA_sId_30");
						}
					}
					else
					{
						// Unmodified fields show Insecure when their variable still holds default
						// data outside synchronized mode, unless NonSynchronizedViewOptions
						// evaluates to 1. All other unmodified fields show Normal.
						if (validVar.Status == InstanceVariables.InstanceDataStatusTypes.defaultData && !context.SynchronizedModeActive)
						{
							// Rahmen trotzdem nicht beruecksichtigen; falls gewuenscht
							bool	no_status = false;
							ElementProperty attribute = edf.PropertyList.GetItemByName ("NonSynchronizedViewOptions");
                            if (attribute != null && (int)attribute.GetValue (context, devData, dictionary, validVar.BlockType, validVar.BlockNo, paramList) == 1)
								no_status = true;

							this.editFields[i].State = no_status ? sgControls.State.Normal : sgControls.State.Insecure;
						}
						else
							this.editFields[i].State = sgControls.State.Normal;

						this.editFields[i].ToolTipStatus = "";
					}
				if (fieldVisible)
					vpos = this.editFields[i].Top + this.editFields[i].Height + space;
			}

			// Required height is the stacked fields plus the header, plus the picture panel when
			// an image is shown. OnMinimalSizeChanged fires only when this differs from the stored
			// height.
			int height = vpos + this.pnlHd.Height;
			if (pictureHeader.Image != null)
				height += panelPict.Height;
			if (this.minimalSize.Height != height)
			{
				this.minimalSize.Height = height;
				this.OnMinimalSizeChanged();
			}

			this.ignoreChangeEvents	= false;

            // Update Diagnose Controls
            if (bOnlineDataRequired == true)
                updateFieldsDynamic();
		}




        private void updateFieldsDynamic()
        {
            // Fills each dynamic text box from dynInfo. The label is always taken from the
            // matching entry, but unit and value only when the entry's status attribute is "3";
            // otherwise the value stays "---" with no unit. Without dynInfo, the label comes from
            // DynValLabel for the DeviceUnit variable. An empty label hides the box.
            DtmMethodsBase funct = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);
            DtmMethodArgument Arg = new DtmMethodArgument (devData, context, dictionary, 0, paramList);

            foreach (sgTextBox edfDiag in this.alOnlineDataSgTextBox)
            {           
                // Default
                string sValueText = "---";
                string sUnitText = "";
                string sLabelText = "";
                sgControls.State state = sgControls.State.Normal;
                bool bStateCheckNeededesired = false;

                // Insecure frames are shown only outside synchronized mode, and only when the
                // element's NonSynchronizedViewOptions does not evaluate to 1.
                if (!context.SynchronizedModeActive)
                {
                    // Aktion fuer Status auf Anzeigen pruefen
                    bStateCheckNeededesired = true;
                    PageElement pe = page.getFieldById(edfDiag.Tag.ToString());
                    ElementProperty attribute = pe.PropertyList.GetItemByName ("NonSynchronizedViewOptions");
                    if (attribute != null && (int)attribute.GetValue (context, devData, dictionary, "", 0, paramList) == 1)
                        bStateCheckNeededesired = false;		    
                }
                    
                // dynInfo Quelle setzen
                if (dynInfo != null)
                {
	                // XmlNode abfragen
                    XmlElement DynVal = (XmlElement)dynInfo.SelectSingleNode("DynVal[@name=\"" + (string)edfDiag.Tag + "\"]");
                
                    UnitList unitList = funct.GetUnitList(Arg);

                    // DynVal is the child whose name attribute equals the text box's Tag, the
                    // element ID. When none matches, the label stays empty and the box is hidden
                    // below.
                    if (DynVal != null)
                    {
                        // Bezeichner zuweisen
                       sLabelText = DynVal.GetAttribute("label");

                       // With status "3", the unit comes from the entry's unitCode through the
                       // unit list and the value from its valueStrFm attribute.
                       if (DynVal.GetAttribute("status") == "3")
                        {                  	
                            // Einheitentext aus UnitCode
                            sUnitText = unitList.Unit (DtmMethodsBase.IntParse (DynVal.GetAttribute("unitCode")) );

                            // Wert Text-Formatierung falls aktiv
                            sValueText = DynVal.GetAttribute("valueStrFm");
                        }
                        else
                        {
                            if (bStateCheckNeededesired)
                                state = sgControls.State.Insecure;
                       }
                    }
                }
                else
                {
                   if (bStateCheckNeededesired)
                        state = sgControls.State.Insecure;

                    // With no dynamic data received yet, the value stays "---" while the label is
                    // still resolved, so the box remains visible.
                    sLabelText = funct.DynValLabel(new DtmMethodArgument(devData, context, dictionary), (string)edfDiag.Tag, devData.GetVariable("DeviceUnit").ValueInt);
                }
                edfDiag.CurrentUnit = sUnitText;
                edfDiag.CurrentValue = sValueText;
                edfDiag.Label = sLabelText;
                edfDiag.State = state;

                // falls keine Labelinfo vorhanden Feld ausblenden
                if (sLabelText == "")
                    edfDiag.Visible = false;
            }
        }

		/// <summary>
		/// Einfuellen einer Liste von Items in das SelectionList-Feld
		/// </summary>
		/// <param name="edf">edf to operate</param>
		/// <param name="newField">Feld - falls vorhanden</param>
		/// <param name="selectedId">ausgewaehltes Item - 
        /// falls vorhanden </param>
		private void populateListItems(PageElement edf, sgDropdownList newField, string selectedId)
		{
			// Only a parameter with a ListFunction gets its items rebuilt. Otherwise the dropdown
			// keeps its items and its selection is not changed here.
			Parameter param = paramList.Items.GetItemByName(edf.ID);

			ElementPropertyMethod listfunctionBind = param.PropertyList.GetItemByName("ListFunction") as ElementPropertyMethod;

            string sBlockType = (string) param.GetPropertyValue ("BlockType", null, null, null, "", 0, "none");

            int selectedValue = -1;

            if (listfunctionBind != null)
            {
                newField.Clear();

                DtmMethodArgument arg = new DtmMethodArgument (devData, context, dictionary, blockNo, paramList);
                arg.AssistantMode = assistantMode;

                DtmMethodsBase functions = DtmMethodsBase.GetFunctionsByNamespace (context.FunctionNameSpace);
                // The bound function returns the SelectionList. A null result reports an error
                // through the context and leaves the cleared list empty.
                SelectionList selList = (SelectionList)functions.InvokeFunction (listfunctionBind.Function, arg, null);
			
			    if( selList == null )
				    context.OnError("unknown SelectionList:"+listfunctionBind.Function);
                else
                {
			        foreach (SelctionListItem i in selList.Items)
			        {
        					
				        try
				        {
					        // Item names must parse as integers to become value IDs. The first
					        // name that does not is logged and ends the loop, so later items are
					        // not added.
					        newField.Add(int.Parse(i.Name), i.Label);
					        
                            if (selectedValue == -1) // erstes gesetzt
                                selectedValue = int.Parse(i.Name);
				        }
				        catch
				        {
					        Debug.WriteLine ("invalid selection list item:"+i.Label);
					        break;
				        }
			        }
        						
			        // The selection is restored from the variable's string value, converted with
			        // DtmUtil.ToInt.
			        newField.CurrentValueId = DtmUtil.ToInt (selectedId);
                }
            }
		}





		protected override void setLock(bool locked)
		{
			// Refreshes every field; updateFields reads the locked flag when it decides each
			// control's enabled state.
			this.updateFields (null);
		}
		

		
		
		/// <summary>
		/// onViewSettingsChanged()
		/// Die Implementierung ist optional.
		/// </summary>
		protected override void onViewSettingsChanged () 
		{
			// Rebuilds the picture from the stored page definition when the view settings change.
			this.initPicture (page);
		}



		protected override bool onApply()
		{
			// Apply succeeds only when no created field is in InvalidModified state; a single
			// invalid field makes it return false.
			bool	resValue = true;

			// sind evtl. im Status noetig Aktivitaet sind ja daran zu erkennen
			for (int i = 0; i < this.nextFieldIdx; i++)
			{
				if (this.editFields[i] == null)
					continue;

				resValue &= (this.editFields[i].State != sgControls.State.InvalidModified);
			}
			return resValue;
		}



        private void actionFunction (string function, InstanceVariables DevData, object defaultReturn)
        {
            DtmMethodsBase funct;
            string sData = "";
            string resetXml = "";

            // Dispatches a named action. Most cases gather data, optionally ask a Yes/No question
            // and pass the result to DoActions. Unlisted names either start an assistant or are
            // evaluated as a method property.
            switch (function)
            {
                case "EditLintabAction":
                case "EditLintabTankAction":
                funct = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);

                // The currently assigned curve number is passed to the assistant start.
                int SelectedLintabSet = (int) funct.InvokeFunction("GetAssignedLinCurve",
                            new DtmMethodArgument(DevData, null, null, blockNo), 0);   // null, actual selected var

                DoActions ( "StartAssistent", function, SelectedLintabSet );

                break;

                case "Reset":
                funct = DtmMethodsBase.GetFunctionsByNamespace(context.FunctionNameSpace);  // default language

                // The modified flag is cleared before the selection is read. The selected value
                // picks the reset description XML; an empty XML reports an error and stops.
                DevData.GetVariable ("ResetSel").ResetModified();   // Falls zuvor schon angezeigt wurde
                resetXml = funct.ResetInformationXml (DevData.GetVariable ("ResetSel").ValueStr, context); // Aktion steht direkt in der XML
                
                if (resetXml == "")
                {
                    context.OnError ( dictionary.Text ( "devA_sId_500" ) );
                    return;
                }

                string questText = funct.ResetQuestionText(resetXml, DevData, dictionary, context);
                DialogResult res = context.SpecificFunctionContext.FdtQuestionBox(questText, MessageBoxButtons.YesNo);
                // The reset runs only when the user answers Yes.
                if ( res == DialogResult.Yes )
                    DoActions ( "Reset", resetXml );        
                                
                break;
                
                case "ResetP3":
                // P3-spezifische Funktionen                
                P3Functions funcP3 = (P3Functions) DtmMethodsBase.GetFunctionsByNamespace (context.FunctionNameSpace);

                // Reset-Typ wird von der Applikation ermittelt
                string sResetType = funcP3.GetParNameResetType ();

                // Same flow as Reset, except that the helper's GetParNameResetType supplies the
                // name of the selection variable.
                DevData.GetVariable (sResetType).ResetModified();   // Falls zuvor schon angezeigt wurde
                resetXml =  funcP3.ResetInformationXml (DevData.GetVariable (sResetType).ValueStr, context); // Aktion steht direkt in der XML
                
                if (resetXml == "")
                {
                    context.OnError ( dictionary.Text ( "devA_sId_500" ) );
                    return;
                }

                string questText1 = funcP3.ResetQuestionText(resetXml, DevData, dictionary, context);
                DialogResult response = context.SpecificFunctionContext.FdtQuestionBox(questText1, MessageBoxButtons.YesNo);
                if ( response == DialogResult.Yes )
                    DoActions ( "Reset", resetXml );        
                                
                break;

                case "ResetTotalizer1":
                case "ResetTotalizer2":
                case "ResetHartDeviceState":
                case "ResetUserMinMaxLevelDistance":
                case "ResetUserMinMaxInterfaceDistance":
                case "ResetUserMinMaxLevelReliability":
                case "ResetUserMinMaxInterfaceReliability":
                case "ResetUserMinMaxElectronicTemperature":
                case "ResetUserMinMaxSensorTemperature":
                case "ResetUserMinMaxDielectricity":
                case "ResetUserMinMaxStaticPressure":
                case "ResetUserMinMaxValuePhysical":
                // Each fixed reset name maps to a fixed reset code. Unlike the selection-based
                // resets, an empty XML here returns without a message.
                resetXml = "";
                P3Functions odi = (P3Functions) DtmMethodsBase.GetFunctionsByNamespace (context.FunctionNameSpace);
                if (function == "ResetTotalizer1")
                    resetXml = odi.ResetInformationXml ( "5008", context);
                if (function == "ResetTotalizer2")
                    resetXml = odi.ResetInformationXml ( "5009", context);
                if (function == "ResetHartDeviceState")
                    resetXml = odi.ResetInformationXml ( "8001", context);

                if (function == "ResetUserMinMaxLevelDistance")
                    resetXml = odi.ResetInformationXml ("4001", context);
                if (function == "ResetUserMinMaxInterfaceDistance")
                    resetXml = odi.ResetInformationXml ("5002", context);
                if (function == "ResetUserMinMaxLevelReliability")
                    resetXml = odi.ResetInformationXml ("5003", context);
                if (function == "ResetUserMinMaxInterfaceReliability")
                    resetXml = odi.ResetInformationXml ("5004", context);
                if (function == "ResetUserMinMaxElectronicTemperature")
                    resetXml = odi.ResetInformationXml ("5001", context);
                if (function == "ResetUserMinMaxDielectricity")
                    resetXml = odi.ResetInformationXml ("5005", context);
                if (function == "ResetUserMinMaxSensorTemperature")
                    resetXml = odi.ResetInformationXml ("5006", context);
                if (function == "ResetUserMinMaxStaticPressure")
                    resetXml = odi.ResetInformationXml ("5007", context);
                if (function == "ResetUserMinMaxValuePhysical")
                    resetXml = odi.ResetInformationXml ("4001", context);

                if (resetXml == "")
                    return;

                string questText2 = odi.ResetQuestionText(resetXml, devData, dictionary, context);
                DialogResult response2 = context.SpecificFunctionContext.FdtQuestionBox(questText2, MessageBoxButtons.YesNo);
                if ( response2 == DialogResult.Yes )
                    DoActions ( "Reset", resetXml );      

                break;
                case "Standardization":
                // The calculation result string goes to DoActions without a confirmation.
                ProTracFunctions functProTrac = new ProTracFunctions();
                sData = functProTrac.StandardizationCalculation (devData);

                DoActions ( "Standardization", sData );
                break;

                case "FalseSignalAction":
                PlicsMethods functPlics = new PlicsMethods();
                // The data is computed before the question is asked, and it is discarded when the
                // answer is No.
                sData = functPlics.FalseSignalActionStr(devData);

                string sQuest = functPlics.FalseSignalQuestionText(DevData, dictionary);
                DialogResult res2 = context.SpecificFunctionContext.FdtQuestionBox(sQuest, MessageBoxButtons.YesNo);
                if ( res2 == DialogResult.Yes )
                    DoActions ( "FalseSignal", sData, blockNo );

                break;

                case "FalseSignalActionP3":
                // These variants for other helper classes send their data without asking.
                P3PulsFlexFunctions functP3 = new P3PulsFlexFunctions();
                sData = functP3.FalseSignalActionP3(devData);

                DoActions ( "FalseSignal", sData, blockNo );

                break;

                case "FalseSignalActionFlexP3":
                P3PulsFlexFunctions functP3Flex = new P3PulsFlexFunctions();
                sData = functP3Flex.FalseSignalActionFlexP3 (devData);
                DoActions ( "FalseSignal", sData, blockNo );

                break;

                case "FalseSignalActionFmcwP3":
                P3FmcwFunctions functP3Fmcw = new P3FmcwFunctions();
                sData = functP3Fmcw.FalseSignalActionFmcwP3 (devData);
                DoActions ( "FalseSignal", sData, blockNo );

                break;

                case "StartDielectricAssistent":
                // On the platform tested here, the assistant may first require a download. After
                // OK in the info box, the full instance data is sent with DownloadAll and
                // SynchronizedMode false; any other answer cancels the assistant start. Other
                // platforms start the assistant directly.
                if (context.Plattform == "P3")
                {
                P3PulsFlexFunctions functP3Dielec = new P3PulsFlexFunctions();                
                bool bCancel = false;
                if (functP3Dielec.StartDielectricAssiDn(devData))
                {                    
                    DialogResult resAssiDn;
                    if (functP3Dielec.IsInterfaceApp (new DtmMethodArgument(devData, context, dictionary )))
                        resAssiDn = context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text ("devB_sId_120510_085429"), MessageBoxButtons.OK ); 
                    else
                        resAssiDn = context.SpecificFunctionContext.FdtQuestionBox(dictionary.Text ("DevB_sId_150123_131000"), MessageBoxButtons.OK ); 

                    if (resAssiDn == DialogResult.OK)
                    {
                        DownloadRequestInfo info = new DownloadRequestInfo();
                        info.InstanceDataXml 			= devData.Serialize();
                        info.DownloadAll=false;
                        info.SynchronizedMode=false;

                        DoActions ("Download", info.Serialize() );
                    }
                    else
                        bCancel = true;
                }

                if (!bCancel)
                    DoActions ( "StartAssistent", function );
                }
                else
                    DoActions ( "StartAssistent", function );

                break;

                case "PressureOffsetCalculation":
                // The offset calculations need dynInfo from an earlier dynamicValues callback;
                // without it nothing happens. A true result triggers OnParameterChanged(false).
                InstanceVariables OnlineDevData = GetOnlineDeviceData();
                if (this.dynInfo != null)
                {
                    if (PlicsMethods.PressureOffsetCalculation (context, OnlineDevData, devData, dynInfo))
                        OnParameterChanged(false);
                }

                break;

                case "CapacitanceOffsetCalculation":
                if (this.dynInfo != null)
                {
                    if (PlicsMethods.CapactitanceOffsetCalculation (context, devData, dynInfo))
                        OnParameterChanged(false);
                }

                break;

                case "ActivateSil":
                // SIL activation and deactivation each ask their own question, and the lock XML is
                // sent only on confirmation.
                if ( SilFunctions.SilEnableQuestion ( new DtmMethodArgument ( devData, context, dictionary ) ) )
                    DoActions ( "LockUnlock", SilFunctions.GetSilActionXml ( true ) );

                break;
                case "DeactivateSil":
                if ( SilFunctions.SilDisableQuestion ( new DtmMethodArgument ( devData, context, dictionary ) ) )
                    DoActions ( "LockUnlock", SilFunctions.GetSilActionXml ( false ) );

                break;
                case "StartComtestP3":
                DoActions ( "StartComtestP3", "" );
                
                break;
                case "StoreEchoCurve":
                DoActions ( "EchoCurveStorage", "<EchoCurveStorage selection=\"UpdateComparisonCurve\"/>" );
                
                break;
                // An empty function name is only logged.
                case "":
                Debug.WriteLine ( "nicht definierte Funktion in " + function, "Parameter Error" );
                break;

                case "BackgroundRadiation":
                case "DataCollectCountRateMin":
                case "DataCollectCountRateMax":
                case "DataCollectCountRateStandardization":
                // Data-collection actions pass their own name and the page name to DataCollect and
                // send the result as a counts request.
                ProTracFunctions proTrac = new ProTracFunctions();
                sData = proTrac.DataCollect (function, pg.Name.ToString());
                DoActions ( "GetCounts", sData );                
                
                break;
                case "NullRateAssi":
                DoActions ( "StartAssistent", "StartNullCalibrationAssistent", blockNo );
                
                break;
                case "SlaveActivation":
                {
                // After a Yes, the action name itself is passed to DoActions with empty data.
                DialogResult activateBarrier = context.SpecificFunctionContext.FdtQuestionBox ( dictionary.Text ( "devB_sId_130805_082159" ), MessageBoxButtons.YesNo );
                if ( activateBarrier == DialogResult.Yes )
                    DoActions ( function, "" );
                
                break;}
                case "SlaveDeactivation":
                {
                DialogResult deactivateBarrier = context.SpecificFunctionContext.FdtQuestionBox ( dictionary.Text ( "devB_sId_130805_082234" ), MessageBoxButtons.YesNo );
                if ( deactivateBarrier == DialogResult.Yes )
                    DoActions ( function, "" );
                
                break;}
                case "SensorTrim":
                // The modified flag is cleared, and the current SensorTrim value is sent as data.
                devData.GetVariable ( "SensorTrim" ).ResetModified();   // Falls zuvor schon angezeigt wurde
                DoActions ( "SensorTrim", devData.GetVariable ( "SensorTrim" ).ValueStr );
                break;

                case "ProbeLenCalculate":
                case "CommJobAssiDnP3":
                case "StartProofTest":
                case "OffsetCorrection":
                case "OffsetCorrectionBarP3":
                    // These actions go to DoActions under their own name with empty data.
                    DoActions ( function, "" );
                break;

                default:
                // Names of the form Start…Assistent start an assistant with the block number.
                // "StartSetupAssistentProTrac" does not end in "Assistent", so it is listed
                // explicitly. Any other name is wrapped in a method property and evaluated only
                // for its effect; the result is discarded.
                if ((function.StartsWith("Start") && function.EndsWith("Assistent"))	// Assistenten ohne direkte Action
					|| function=="StartSetupAssistentProTrac")
                    DoActions ( "StartAssistent", function, blockNo );
                else
                {
                    ElementPropertyMethod pm2 = new ElementPropertyMethod();
                    pm2.Function = function;
                    pm2.GetValue(this.context, DevData, this.dictionary, "", blockNo, this.paramList);
                }
                break;
            }
        }



		/// <summary>
		/// in      Messagetype     "CS_READ (=1)"
		/// </summary>
	public override string ServiceCallback(string messageType, CommServiceResult messageData)
	{
            // Handles the results of communication jobs by job type, and every branch, including
            // an unmatched type, returns "1". A dynamicValues result replaces dynInfo and
            // refreshes the dynamic text boxes.
            DtmMethodArgument Arg = new DtmMethodArgument(devData, context, dictionary, blockNo, paramList);

			// first check for getDynVal
			if (messageData.JobType == CommJob.JobTypes.dynamicValues.ToString ())
			{		
				// Dynamische Inhalte in der Maske steuern
				dynInfo = ( messageData.SpecificData as CsrDynValues ).GetDynValues ();

                // Update Diagnose Controls
                if (bOnlineDataRequired == true)
                    updateFieldsDynamic();

				return "1";
			}

            // Measurement results need no action on this page.
            if ( messageData.JobType == CommJob.JobTypes.dcMeasurement.ToString () )
			{		
				return "1";
            }

            // A reset rebuilds the whole page through AddInitialisation, which clears and
            // recreates all controls.
            if ( messageData.JobType == CommJob.JobTypes.reset.ToString () )
			{		
				// Liste der verfuegbaren Punkte wird neu aufgebaut
				AddInitialisation();
 				return "1";
			}

            if (messageData.JobType == CommJob.JobTypes.downloadGui.ToString())
            {
                // Success 0 shows an information message; either way the page is notified with
                // OnParameterChanged(false).
                if (messageData.Success == 0)
                    context.SpecificFunctionContext.FdtMessageBox (dictionary.Text ("devB_sId_660"), dictionary.Text ("devB_sId_460"), MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

                OnParameterChanged(false);

                return "1";
            }

            if (messageData.JobType == CommJob.JobTypes.probeLenCalculate.ToString())
            {
                
                // On failure an exclamation box is shown. Otherwise the helper stores the result,
                // and only a true return triggers the notification and a field refresh. The ER
                // calculation below follows the same pattern.
                if (messageData.Success == 0)
                {
                    context.SpecificFunctionContext.FdtExclamationBox (dictionary.Text ("devB_sId_120618_133955"));
                }
                else
                {
                    P3PulsFlexFunctions functP3Flex = new P3PulsFlexFunctions();
                    if (functP3Flex.SaveProbeFlexLength (Arg, (string)messageData.SpecificData))
                    {
                        OnParameterChanged (false);
                        updateFields (null);
                    }
                }

                return "1";
            }

            if (messageData.JobType == CommJob.JobTypes.erCalculate.ToString())
            {
                if (messageData.Success == 0)
                {
                    Arg.Context.SpecificFunctionContext.FdtExclamationBox (Arg.Dictionary.Text ("DevA_sId_141223_113418"));
                }
                else
                {
                    P3PulsFlexFunctions functP3ER = new P3PulsFlexFunctions();
                    if (functP3ER.ServiceCallbackERCalculate (Arg, (string)messageData.SpecificData))
                    {
                        OnParameterChanged (false);
                        updateFields (null);
                    }
                }

                return "1";
            }

            if (messageData.JobType == CommJob.JobTypes.silProofTest.ToString())
            {
                if (messageData.Success == 0)
                    context.SpecificFunctionContext.FdtExclamationBox (dictionary.Text ("devA_sId_248"));

                return "1";

            }

            if (messageData.JobType == CommJob.JobTypes.slaveActivation.ToString())
            {
                // A failed slave activation or offset correction result is ignored. On success the
                // helper stores the data and the page refreshes when it reports true.
                if (messageData.Success == 0)
                {
                }
                else
                {
                    P3BarFunctions functP3Bar = new P3BarFunctions();
                    if (functP3Bar.ServiceCallbackSlaveActivation(Arg, (string)messageData.SpecificData))
                    {
                        OnParameterChanged(false);
                        updateFields(null);
                    }
                }

                return "1";
            }

            if (messageData.JobType == CommJob.JobTypes.offsetCorrectionBarP3.ToString())
            {
                if (messageData.Success == 0)
                {
                }
                else
                {
                    P3BarFunctions functP3Bar = new P3BarFunctions();
                    if (functP3Bar.ServiceCallbackOffsetCorrection(Arg, (string)messageData.SpecificData))
                    {
                        OnParameterChanged(false);
                        updateFields(null);
                    }
                }

                return "1";
            }
			return "1";
		}



    // Hilfe-Aufruf
	private void doHelp(object sender, string topic)
    {
        // Opens help from the help provider's namespace, using the navigator registered for the
        // page itself and the topic supplied by the control.
        System.Windows.Forms.Help.ShowHelp(this, hp.HelpNamespace, hp.GetHelpNavigator(this), topic);
    }



    /// <summary>
    /// Erweiterung
    /// Statusaenderung falls ER-Messung gestartet wird
    /// ==> Felder in Status INVALID versetzen
    /// </summary>
    override public void OnParameterStatusChanged()
    {
        // A status change only needs the values and status frames re-evaluated, which updateFields
        // does for every field.
        updateFields( null );
    }

    #region Methoden hierher ausgelagert
        /// <summary>
		/// Function to resolve the defined attribute, based on its type
		/// </summary>
        private object resolveFunction (ElementProperty attr, InstanceVariables DevData, object defaultReturn)
        {
            // Evaluates an attribute by its exact runtime type. A missing attribute gives the
            // default, and a method property evaluates with the page block number, falling back to
            // the default on null. A reference evaluates with block 0, a constant without context,
            // and any other type yields null. Because GetType() is compared, subclasses of these
            // types do not match.
            if (attr == null)
                return defaultReturn;
            else if (attr.GetType() == typeof(ElementPropertyMethod))
            {
                ElementPropertyMethod attrM = (ElementPropertyMethod)attr;
                
                object r = attrM.GetValue(context, DevData, dictionary, "", blockNo, paramList);

                if (r == null) 
                    return defaultReturn;
                else
                    return r;
            }
            else if (attr.GetType() == typeof(ElementPropertyReference))
                return attr.GetValue(context, DevData, dictionary, "", 0, paramList);
            else if (attr.GetType() == typeof(ElementPropertyConst))
                return attr.GetValue(null, null, null, "", 0, null);
            else
                return null;
        }
        #endregion
	}
}
