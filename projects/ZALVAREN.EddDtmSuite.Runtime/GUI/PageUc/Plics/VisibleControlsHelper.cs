/*
 * Works out the labels, string tags, colors, enabled flags and visibility flags that a curve view
 * page reads back from public fields. Each settable property (device family, view mode, connection
 * state, service record state, shot loaded) stores its value and then calls SetCurves. SetCurves
 * first resets the panel, menu, tag, enabled and curve visibility fields, then fills them for the
 * current mode and device family. Setting Initializing to true suppresses that recalculation so
 * several properties can be set in a row; setting it back to false runs SetCurves once with the
 * combined state. Dictionary must be assigned for the option labels to hold text, and the caller
 * must set the public curve name strings, because SetCurves only copies them.
 */
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime;
using static ZALVAREN.EddDtmSuite.Runtime.EchoManager;
using System.Drawing;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    /// <summary>
    /// Helper class to control status and visibility of several controls
    /// </summary>
	public class VisibleControlsHelper
	{
		/// <summary>
		/// Kept only so the Dictionary setter can look up the option labels; SetCurves reads the
		/// labels cached from it, not the provider.
		/// </summary>
		private TextProvider dictionary;
        /// <summary>
        /// Tag keys for the curve selection checkboxes; a checkbox whose tag is string.Empty after
        /// SetCurves has no curve assigned in the current mode and device family.
        /// </summary>
        private static readonly string sbEchoCurveActive = "bEchoCurveActive";
        private static readonly string sbDetectionCurveActive = "bDetectionCurveActive";
        private static readonly string sbErrorCurveActive = "bErrorCurveActive";
        private static readonly string sbRawCurveActive = "bRawCurveActive";
        private static readonly string sbEchoCurveComparisonActive = "bEchoCurveComparisonActive";
        private static readonly string sbOverfillActive = "bOverfillActive";

        private static readonly string sbRawCurveVoltActive = "bRawCurveVoltActive";
        private static readonly string sbBaselineCurveActive = "bBaselineCurveActive";
        private static readonly string sbDifferenceBaselineCurveActive = "bDifferenceBaselineCurveActive";
        private static readonly string sbDetectionCurveVoltPosActive = "bDetectionCurveVoltPosActive";
        private static readonly string sbDetectionCurveVoltNegActive = "bDetectionCurveVoltNegActive";

        /// <summary>
        /// Curve colors copied into the checkBoxCurveSel*Color fields; several curves share a color
        /// (both voltage threshold curves are Brown, raw voltage and echo curve are both Red), so a
        /// color alone does not identify a curve.
        /// </summary>
        private static readonly Color cbEchoCurveActive = Color.Red;
        private static readonly Color cbDetectionCurveActiveFlex = Color.Green;
        private static readonly Color cbDetectionCurveActivePuls = Color.Black;
        private static readonly Color cbErrorCurveActive = Color.Blue;
        private static readonly Color cbRawCurveActive = Color.Green;
        private static readonly Color cbEchoCurveComparisonActive = Color.Coral;
        private static readonly Color cbOverfillActive = Color.DarkViolet;

        private static readonly Color cbRawCurveVoltActive = Color.Red;
        private static readonly Color cbBaselineCurveActive = Color.Blue;
        private static readonly Color cbDifferenceBaselineCurveActive = Color.Black;
        private static readonly Color cbDetectionCurveVoltPosActive = Color.Brown;
        private static readonly Color cbDetectionCurveVoltNegActive = Color.Brown;

        /// <summary>
        /// Tag keys for the option checkboxes Opt1 to Opt5; which slot gets which key depends on
        /// the mode and, in DTM mode, on the connection state.
        /// </summary>
        private static readonly string sbOptionsHighres = "bOptionsHighres";
        private static readonly string sbOptionsExtended = "bOptionsExtended";
        private static readonly string sbFocusAreaActive = "bFocusAreaActive";
        private static readonly string sbEchoDataTableVisible = "bEchoDataTableVisible";

        /// <summary>
        /// Outputs for the five option checkboxes; SetCurves resets the tags to empty and Enabled
        /// to true on each run but never touches Text, so a slot not written in the current mode
        /// keeps its earlier text.
        /// </summary>
        public string checkBoxCurveOpt1Text;
        public string checkBoxCurveOpt2Text;
        public string checkBoxCurveOpt3Text;
        public string checkBoxCurveOpt4Text;
        public string checkBoxCurveOpt5Text;
        public string checkBoxCurveOpt1Tag;
        public string checkBoxCurveOpt2Tag;
        public string checkBoxCurveOpt3Tag;
        public string checkBoxCurveOpt4Tag;
        public string checkBoxCurveOpt5Tag;
        public bool checkBoxCurveOpt1Enabled;
        public bool checkBoxCurveOpt2Enabled;
        public bool checkBoxCurveOpt3Enabled;
        public bool checkBoxCurveOpt4Enabled;
        public bool checkBoxCurveOpt5Enabled;

        /// <summary>
        /// Texts for the five curve selection checkboxes and the comparison checkbox; like the
        /// colors further down, SetCurves never resets them.
        /// </summary>
        public string checkBoxCurveSel1Text;
        public string checkBoxCurveSel2Text;
        public string checkBoxCurveSel3Text;
        public string checkBoxCurveSel4Text;
        public string checkBoxCurveSel5Text;
        public string checkBoxCurveSelCompText;
       
        /// <summary>
        /// Curve selection tags; they are reset to empty at the start of every SetCurves run and
        /// set again only inside the branch for the active device family.
        /// </summary>
        public string checkBoxCurveSel1Tag;
        public string checkBoxCurveSel2Tag;
        public string checkBoxCurveSel3Tag;
        public string checkBoxCurveSel4Tag;
        public string checkBoxCurveSel5Tag;
        public string checkBoxCurveSelCompTag;
        /// <summary>
        /// Option labels, filled only by the Dictionary setter; they stay null until it is
        /// assigned.
        /// </summary>
        private string sOptionsHighres;                                                                        
        private string sOptionsExtended;        
        private string sOptionsFocusArea;
        private string sOptionsEchoDataTable;
        /// <summary>
        /// Curve display names supplied by the caller; SetCurves copies them into the checkbox
        /// texts, so they must be set before the recalculation that should show them.
        /// </summary>
        public string sEchoCurveName;        
        public string sDetektionCurveName;        
        public string sFalseSignalCurveName;        
        public string sRawCurveName;        
        public string sEchoCurveComparisonName;        
        public string sOverfillName;        

        public string sBaselineCurve;
        public string sDifferenceBaselineCurve;
        public string sDetectionTresholdCurvePos;
        public string sDetectionTresholdCurveNeg;
		
		/// <summary>
		/// While true, SetCurves returns at once and every output field keeps its value.
		/// </summary>
		private bool bInitializing = false;
		/// <summary>
		/// Write-only; setting it to true or false both call SetCurves, but only the false case
		/// does any work, which gives one recalculation after a batch of property changes.
		/// </summary>
		public bool Initializing
		{
			set
			{ 
				bInitializing = value;
				SetCurves();
			}
		}
		
		/// <summary>
		/// Read only to decide whether the raw and overfill tags are set in DTM mode; a null
		/// context counts as allowed.
		/// </summary>
		private DtmContext context;
		/// <summary>
		/// Unlike the other setters, this one does not call SetCurves, so a new user role takes
		/// effect only on the next recalculation that something else triggers.
		/// </summary>
		public DtmContext Context
		{
			set { context = value; }
		}
				
		public TextProvider Dictionary
		{
			set 
			{
				this.dictionary = value;
				// The labels are fetched once for each assignment and cached; SetCurves reads the
				// cache, so new text for these ids appears only after Dictionary is assigned
				// again.
				sOptionsHighres = dictionary.Text("3420");
				sOptionsExtended = dictionary.Text("3422");
				sOptionsFocusArea = dictionary.Text("user1_sId_376");     // [Fokusbereich]
				sOptionsEchoDataTable = dictionary.Text("user2_sId_120615_105411");  // [Echoprofiltabelle]				
			}
		}
		
        /// <summary>
        /// After any of the setters below, at most one of these three device family flags is true;
        /// if none is true, SetCurves sets no curve checkboxes and fills only the options and
        /// panels.
        /// </summary>
        protected bool bIsFlex80 = false;
		protected bool bIsPulsP3 = false;
		protected bool bIsFmcwP3 = false;

        public bool IsFlex80
        {
            get 
			{
                return this.bIsFlex80;
            }
            set 
			{
                this.bIsFlex80 = value;
				// Setting one family to true clears the other two. Setting it to false leaves them
				// unchanged, because x &= !false keeps x. Example: with IsPulsP3 true, IsFlex80 =
				// true gives Flex80 true and PulsP3 false, while IsFlex80 = false leaves PulsP3
				// true.
				this.bIsPulsP3 &= !value;
				this.bIsFmcwP3 &= !value;
                SetCurves();
            }
        }

        public bool IsPulsP3
        {
            get
            {
                return this.bIsPulsP3;
            }
            set
            {
                this.bIsPulsP3 = value;
				// Same exclusion as in IsFlex80: when this flag becomes true, the other two are
				// cleared.
				this.bIsFlex80 &= !value;
				this.bIsFmcwP3 &= !value;
                SetCurves();
            }
        }

        public bool IsFmcwP3
        {
            get
            {
                return this.bIsFmcwP3;
            }
            set
            {
                this.bIsFmcwP3 = value;
				this.bIsPulsP3 &= !value;
				this.bIsFlex80 &= !value;
                SetCurves();
            }
        }

        /// <summary>
        /// Selects the branch of SetCurves; the default Other has no case of its own, so only the
        /// reset values apply.
        /// </summary>
        protected CurveViewEvents.CurveViewMode eMode = CurveViewEvents.CurveViewMode.Other;
        public CurveViewEvents.CurveViewMode Mode
        {
            get
            {
                return this.eMode;
            }
            set
            {
                this.eMode = value;
                SetCurves();
	        }
		}
		
		/// <summary>
		/// Only the DTM mode branch reads this state, to choose between the offline and the online
		/// option layout.
		/// </summary>
		protected States eState = States.offline;
        public States State
        {
            get
            {
                return this.eState;
            }
            set
            {
                this.eState = value;
                SetCurves();
            }
        }

        /// <summary>
        /// Read only in DTM mode, and only when the state is not offline.
        /// </summary>
        protected ServiceRecordStates eServiceRecordState = ServiceRecordStates.none;
        public ServiceRecordStates ServiceRecordState
        {
            get
            {
                return this.eServiceRecordState;
            }
            set
            {
                this.eServiceRecordState = value;
                SetCurves();
            }
        }
		
		/// <summary>
		/// Read only in DTM mode while offline, where it decides whether the note, info, time
		/// scroll and playback panels are shown.
		/// </summary>
		protected bool bShotLoaded = false;
        public bool ShotIsLoadedFromFile
        {
            get
            {
                return this.bShotLoaded;
            }
            set
            {
                this.bShotLoaded = value;
                SetCurves();
            }
        }
		
		/// <summary>
		/// Visibility outputs for menu items, panels and buttons; each SetCurves run first resets
		/// them all to false, and then a mode switches some of them back on.
		/// </summary>
		public bool miFileOpenVisible = false;
        public bool miFileSaveAsVisible = false;
        public bool miTimeScrollVisible = false;

        /// <summary>
        /// Curve visibility outputs; they are reset to false on each run and set true only inside a
        /// device family branch, so with no family flag set every curve stays hidden.
        /// </summary>
        public bool bEchoCurveVisible = false;
        public bool bDetectionCurveVisible = false;
        public bool bErrorCurveVisible = false;
        public bool bRawCurveVisible = false;
        public bool bEchoCurveComparisonVisible = false;
        public bool bOverfillVisible = false;

        public bool bRawCurveVoltVisible = false;
        public bool bBaselineCurveVisible = false;
        public bool bDifferenceBaselineCurveVisible = false;
        public bool bDetectionCurveVoltPosVisible = false;
        public bool bDetectionCurveVoltNegVisible = false;

		public bool panelPlayStopVisible = false;
        public bool panelBtLoadVisible = false;
        public bool panel2Visible = false;
        public bool panelProgress2Visible = false;
        public bool buttonNotizVisible = false;
        public bool buttonInfoVisible = false;

        /// <summary>
        /// These start Gray and SetCurves never resets them, so a slot not written in the current
        /// mode keeps the color from an earlier call.
        /// </summary>
        public Color checkBoxCurveSel1Color = Color.Gray;
        public Color checkBoxCurveSel2Color = Color.Gray;
        public Color checkBoxCurveSel3Color = Color.Gray;
        public Color checkBoxCurveSel4Color = Color.Gray;
        public Color checkBoxCurveSel5Color = Color.Gray;
        public Color checkBoxCurveSelCompColor = Color.Gray;

        /// <summary>
        /// Set all visiblity and status helpers related to displayed curves
        /// </summary>
        public void SetCurves()
        {
			// Returning here leaves the previous outputs intact; a fresh result is built once
			// Initializing is set back to false. The work is a reset followed by one switch on the
			// mode, with an inner choice of device family in which Puls and Fmcw share a branch.
			if(bInitializing) return;
			
				// Every panel, menu and button flag starts hidden, so each mode only has to switch
				// on what it shows.
				this.panelPlayStopVisible = false;
                this.panelBtLoadVisible = false;
                this.panel2Visible = false;
                this.panelProgress2Visible = false;
                this.miFileOpenVisible = false;
                this.miFileSaveAsVisible = false;
                this.miTimeScrollVisible = false;
                this.buttonNotizVisible = false;
                this.buttonInfoVisible = false;
			
                this.checkBoxCurveOpt1Tag = string.Empty;
                this.checkBoxCurveOpt2Tag = string.Empty;
                this.checkBoxCurveOpt3Tag = string.Empty;
                this.checkBoxCurveOpt4Tag = string.Empty;
                this.checkBoxCurveOpt5Tag = string.Empty;
			
                // All option checkboxes start enabled; only DTM mode online, with a service record
                // paused or recording, disables the first one.
                this.checkBoxCurveOpt1Enabled = true;
                this.checkBoxCurveOpt2Enabled = true;
                this.checkBoxCurveOpt3Enabled = true;
                this.checkBoxCurveOpt4Enabled = true;
                this.checkBoxCurveOpt5Enabled = true;
			
                this.checkBoxCurveSel1Tag = string.Empty;
                this.checkBoxCurveSel2Tag = string.Empty;
                this.checkBoxCurveSel3Tag = string.Empty;
                this.checkBoxCurveSel4Tag = string.Empty;
                this.checkBoxCurveSel5Tag = string.Empty;
                this.checkBoxCurveSelCompTag = string.Empty;
			
                this.bEchoCurveVisible = false;
                this.bDetectionCurveVisible = false;
                this.bErrorCurveVisible = false;
                this.bRawCurveVisible = false;
                this.bEchoCurveComparisonVisible = false;
                this.bOverfillVisible = false;
			
                this.bRawCurveVoltVisible = false;
                this.bBaselineCurveVisible = false;
                this.bDifferenceBaselineCurveVisible = false;
                this.bDetectionCurveVoltPosVisible = false;
                this.bDetectionCurveVoltNegVisible = false;
			
			// Decides whether the raw and overfill checkboxes get tags in DTM mode; without a
			// context it stays true.
			bool bShowOverfillIfEAT = true;
			if(context != null)
			{
				// True only for the two listed user kinds; for any other user, Sel4 and Sel5 get
				// no tags in DTM mode.
				bShowOverfillIfEAT = (context.DtmUser == DtmContext.DtmUsers.ServiceAndEngineeringTools) || (context.DtmUser == DtmContext.DtmUsers.DtmLoginService);
			}
			
            switch (this.eMode)
            {
                // Comparison view sets no curve selection tags, so every selection checkbox keeps
                // an empty tag; only slot 1's text and color and one curve's visibility change.
                case CurveViewEvents.CurveViewMode.DTM_Comparison:
				{
                	// Puls and Fmcw share one branch; with none of the three flags set, neither
                	// branch runs and only the option fields below change.
                	if ((this.bIsPulsP3) || (this.bIsFmcwP3))
					{						
                        this.checkBoxCurveSel1Color = cbEchoCurveActive;
                        this.checkBoxCurveSel1Text = this.sEchoCurveName;
                        this.bEchoCurveVisible = true;						
					}
					else if (this.bIsFlex80)
					{						
                        // Flex80 shows the raw voltage curve here but labels slot 1 with the echo
                        // curve name.
                        this.checkBoxCurveSel1Color = cbRawCurveVoltActive;
                        this.checkBoxCurveSel1Text = this.sEchoCurveName;
                        this.bRawCurveVoltVisible = true;
					}					
                    // Only option slots 1 and 3 are filled; slots 2, 4 and 5 keep the empty tags
                    // from the reset.
                    this.checkBoxCurveOpt1Tag = sbOptionsExtended;
                    this.checkBoxCurveOpt3Tag = sbEchoDataTableVisible;                    
					this.checkBoxCurveOpt1Text = this.sOptionsExtended;
					this.checkBoxCurveOpt3Text = this.sOptionsEchoDataTable;
                    break;
				}
                
				// Storage view uses two curve slots (the main curve and the comparison) plus the
				// file and playback controls.
				case CurveViewEvents.CurveViewMode.DTM_Storage:
				{
                	if ((this.bIsPulsP3) || (this.bIsFmcwP3))
					{						
                        this.checkBoxCurveSel1Tag = sbEchoCurveActive;
                        this.checkBoxCurveSel2Tag = sbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Color = cbEchoCurveActive;
                        this.checkBoxCurveSel2Color = cbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Text = this.sEchoCurveName;
                        this.checkBoxCurveSel2Text = this.sEchoCurveComparisonName;

                        this.bEchoCurveVisible = true;
                        this.bEchoCurveComparisonVisible = true;						
					}
					else if (this.bIsFlex80)
					{						
                        // Here Flex80 labels slot 1 with the raw curve name, unlike in the
                        // comparison view.
                        this.checkBoxCurveSel1Tag = sbRawCurveVoltActive;
                        this.checkBoxCurveSel2Tag = sbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Color = cbRawCurveVoltActive;
                        this.checkBoxCurveSel2Color = cbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Text = this.sRawCurveName;
                        this.checkBoxCurveSel2Text = this.sEchoCurveComparisonName;

                        this.bRawCurveVoltVisible = true;
                        this.bEchoCurveComparisonVisible = true;						
					}					
                    this.checkBoxCurveOpt1Tag = sbOptionsExtended;
                    this.checkBoxCurveOpt3Tag = sbEchoDataTableVisible;                    
					this.checkBoxCurveOpt1Text = this.sOptionsExtended;
					this.checkBoxCurveOpt3Text = this.sOptionsEchoDataTable;
                    // Storage mode is the only branch that shows the load panel and the Save As
                    // menu item.
                    this.panelBtLoadVisible = true;
                    this.panelPlayStopVisible = true;
                    this.panel2Visible = true;
                    this.miFileSaveAsVisible = true;
                    this.miFileOpenVisible = true;
                    break;
				}
				
                // Live DTM view uses five curve slots plus the comparison, and the connection and
                // service record state below choose the option layout and controls.
                case CurveViewEvents.CurveViewMode.DTM:
				{
                	if ((this.bIsPulsP3) || (this.bIsFmcwP3))
					{						
                        this.checkBoxCurveSel1Tag = sbEchoCurveActive;
                        this.checkBoxCurveSel2Tag = sbDetectionCurveActive;
                        this.checkBoxCurveSel3Tag = sbErrorCurveActive;
                        // Only the tags depend on the user role; colors, texts and the raw and
                        // overfill visibility flags are set either way. Example: for a user of
                        // neither listed kind, Sel4 and Sel5 get text and color but keep empty
                        // tags, while bRawCurveVisible and bOverfillVisible are true.
                        if (bShowOverfillIfEAT)
                        {
                            this.checkBoxCurveSel4Tag = sbRawCurveActive;
                            this.checkBoxCurveSel5Tag = sbOverfillActive;
                        }
                        this.checkBoxCurveSelCompTag = sbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Color = cbEchoCurveActive;
                        this.checkBoxCurveSel2Color = cbDetectionCurveActivePuls;
                        this.checkBoxCurveSel3Color = cbErrorCurveActive;
                        this.checkBoxCurveSel4Color = cbRawCurveActive;
                        this.checkBoxCurveSel5Color = cbOverfillActive;
                        this.checkBoxCurveSelCompColor = cbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Text = this.sEchoCurveName;
                        this.checkBoxCurveSel2Text = this.sDetektionCurveName;
                        this.checkBoxCurveSel3Text = this.sFalseSignalCurveName;
                        this.checkBoxCurveSel4Text = this.sRawCurveName;
                        this.checkBoxCurveSel5Text = this.sOverfillName;
                        this.checkBoxCurveSelCompText = this.sEchoCurveComparisonName;

                        this.bEchoCurveVisible = true;
                        this.bDetectionCurveVisible = true;
                        this.bErrorCurveVisible = true;
                        this.bRawCurveVisible = true;
                        this.bEchoCurveComparisonVisible = true;
                        this.bOverfillVisible  = true;
					}
					else if (this.bIsFlex80)
					{						
                        // Flex80 uses the voltage, baseline and threshold curves instead; slot 1
                        // still shows the echo curve name as its text.
                        this.checkBoxCurveSel1Tag = sbRawCurveVoltActive;
                        this.checkBoxCurveSel2Tag = sbBaselineCurveActive;
                        this.checkBoxCurveSel3Tag = sbDifferenceBaselineCurveActive;
                        this.checkBoxCurveSel4Tag = sbDetectionCurveVoltPosActive;
                        this.checkBoxCurveSel5Tag = sbDetectionCurveVoltNegActive;
                        this.checkBoxCurveSelCompTag = sbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Color = cbRawCurveVoltActive;
                        this.checkBoxCurveSel2Color = cbBaselineCurveActive;
                        this.checkBoxCurveSel3Color = cbDifferenceBaselineCurveActive;
                        this.checkBoxCurveSel4Color = cbDetectionCurveVoltPosActive;
                        this.checkBoxCurveSel5Color = cbDetectionCurveVoltNegActive;
                        this.checkBoxCurveSelCompColor = cbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Text = this.sEchoCurveName;
                        this.checkBoxCurveSel2Text = this.sBaselineCurve;
                        this.checkBoxCurveSel3Text = this.sDifferenceBaselineCurve;
                        this.checkBoxCurveSel4Text = this.sDetectionTresholdCurvePos;
                        this.checkBoxCurveSel5Text = this.sDetectionTresholdCurveNeg;
                        this.checkBoxCurveSelCompText = this.sEchoCurveComparisonName;
						
                        // For Flex80, only the voltage-based curves and the comparison turn on;
                        // the echo, detection, error, raw and overfill flags stay false.
                        this.bRawCurveVoltVisible = true;
                        this.bDetectionCurveVoltPosVisible = true;
                        this.bDetectionCurveVoltNegVisible = true;
                        this.bDifferenceBaselineCurveVisible = true;
                        this.bBaselineCurveVisible = true;
                        this.bEchoCurveComparisonVisible = true;
					}					

                    // Offline, the options fill slots 1, 3 and 4 with no Highres entry; online,
                    // they fill slots 1, 2, 4 and 5 with Highres first.
                    if (this.eState == States.offline)
					{
						this.checkBoxCurveOpt1Tag = sbOptionsExtended;
						this.checkBoxCurveOpt3Tag = sbFocusAreaActive;
						this.checkBoxCurveOpt4Tag = sbEchoDataTableVisible;
						this.checkBoxCurveOpt1Text = this.sOptionsExtended;
						this.checkBoxCurveOpt3Text = this.sOptionsFocusArea;
						this.checkBoxCurveOpt4Text = this.sOptionsEchoDataTable;
						
						// File Open is offered only offline; the note, info, time scroll and
						// playback controls follow whether a shot was loaded from a file.
						this.miFileOpenVisible = true;
						this.buttonNotizVisible = this.bShotLoaded;
                        this.buttonInfoVisible = this.bShotLoaded;
						this.miTimeScrollVisible = this.bShotLoaded;
						this.panel2Visible = this.bShotLoaded;
						this.panelPlayStopVisible = this.bShotLoaded;
						
					}
					else
					{
						this.checkBoxCurveOpt1Tag = sbOptionsHighres;
						this.checkBoxCurveOpt2Tag = sbOptionsExtended;
						this.checkBoxCurveOpt4Tag = sbFocusAreaActive;
						this.checkBoxCurveOpt5Tag = sbEchoDataTableVisible;
						this.checkBoxCurveOpt1Text = this.sOptionsHighres;
						this.checkBoxCurveOpt2Text = this.sOptionsExtended;
						this.checkBoxCurveOpt4Text = this.sOptionsFocusArea;
						this.checkBoxCurveOpt5Text = this.sOptionsEchoDataTable;
						
						// Pause shows the playback panels and the time scroll, while record and
						// any other state show the progress panel instead. Pause and record both
						// disable option slot 1 (the Highres checkbox); any other state leaves it
						// enabled.
						if (this.eServiceRecordState == ServiceRecordStates.pause)
						{							
                            this.checkBoxCurveOpt1Enabled = false;
                            this.panel2Visible = true;
                            this.panelPlayStopVisible = true;
                            this.miTimeScrollVisible = true;
                        }
						else if (this.eServiceRecordState == ServiceRecordStates.record)
						{
                            this.checkBoxCurveOpt1Enabled = false;
							this.panelProgress2Visible = true;
							this.miTimeScrollVisible = false;
						}
						else
						{
							this.panelProgress2Visible = true;
							this.miTimeScrollVisible = false;
						}
					}
                    break;
				}
				
                // Multi viewer uses the same curve slots as DTM mode but skips the user role
                // check, so for Puls and Fmcw the raw and overfill tags are set regardless of the
                // context.
                case CurveViewEvents.CurveViewMode.MultiViewer:
				{
                	if ((this.bIsPulsP3) || (this.bIsFmcwP3))
					{						
                        this.checkBoxCurveSel1Tag = sbEchoCurveActive;
                        this.checkBoxCurveSel2Tag = sbDetectionCurveActive;
                        this.checkBoxCurveSel3Tag = sbErrorCurveActive;
                        this.checkBoxCurveSel4Tag = sbRawCurveActive;
                        this.checkBoxCurveSel5Tag = sbOverfillActive;
                        this.checkBoxCurveSelCompTag = sbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Color = cbEchoCurveActive;
                        this.checkBoxCurveSel2Color = cbDetectionCurveActivePuls;
                        this.checkBoxCurveSel3Color = cbErrorCurveActive;
                        this.checkBoxCurveSel4Color = cbRawCurveActive;
                        this.checkBoxCurveSel5Color = cbOverfillActive;
                        this.checkBoxCurveSelCompColor = cbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Text = this.sEchoCurveName;
                        this.checkBoxCurveSel2Text = this.sDetektionCurveName;
                        this.checkBoxCurveSel3Text = this.sFalseSignalCurveName;
                        this.checkBoxCurveSel4Text = this.sRawCurveName;
                        this.checkBoxCurveSel5Text = this.sOverfillName;
                        this.checkBoxCurveSelCompText = this.sEchoCurveComparisonName;

                        this.bEchoCurveVisible = true;
                        this.bDetectionCurveVisible = true;
                        this.bErrorCurveVisible = true;
                        this.bRawCurveVisible = true;
                        this.bEchoCurveComparisonVisible = true;
                        this.bOverfillVisible  = true;
					}
					else if (this.bIsFlex80)
					{						
                        this.checkBoxCurveSel1Tag = sbRawCurveVoltActive;
                        this.checkBoxCurveSel2Tag = sbBaselineCurveActive;
                        this.checkBoxCurveSel3Tag = sbDifferenceBaselineCurveActive;
                        this.checkBoxCurveSel4Tag = sbDetectionCurveVoltPosActive;
                        this.checkBoxCurveSel5Tag = sbDetectionCurveVoltNegActive;
                        this.checkBoxCurveSelCompTag = sbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Color = cbRawCurveVoltActive;
                        this.checkBoxCurveSel2Color = cbBaselineCurveActive;
                        this.checkBoxCurveSel3Color = cbDifferenceBaselineCurveActive;
                        this.checkBoxCurveSel4Color = cbDetectionCurveVoltPosActive;
                        this.checkBoxCurveSel5Color = cbDetectionCurveVoltNegActive;
                        this.checkBoxCurveSelCompColor = cbEchoCurveComparisonActive;

                        this.checkBoxCurveSel1Text = this.sEchoCurveName;
                        this.checkBoxCurveSel2Text = this.sBaselineCurve;
                        this.checkBoxCurveSel3Text = this.sDifferenceBaselineCurve;
                        this.checkBoxCurveSel4Text = this.sDetectionTresholdCurvePos;
                        this.checkBoxCurveSel5Text = this.sDetectionTresholdCurveNeg;
                        this.checkBoxCurveSelCompText = this.sEchoCurveComparisonName;
						
                        this.bRawCurveVoltVisible = true;
                        this.bDetectionCurveVoltPosVisible = true;
                        this.bDetectionCurveVoltNegVisible = true;
                        this.bDifferenceBaselineCurveVisible = true;
                        this.bBaselineCurveVisible = true;
                        this.bEchoCurveComparisonVisible = true;
					}					
					
					
					// The option layout is fixed here and does not depend on the state: extended
					// in slot 1, focus area in slot 3.
					this.checkBoxCurveOpt1Tag = sbOptionsExtended;
					this.checkBoxCurveOpt3Tag = sbFocusAreaActive;					
					this.checkBoxCurveOpt1Text = this.sOptionsExtended;
					this.checkBoxCurveOpt3Text = this.sOptionsFocusArea;
					
					// Playback, note and info controls are shown unconditionally in this mode,
					// while File Open stays hidden.
					this.miFileOpenVisible = false;
					this.miTimeScrollVisible = true;
					this.panel2Visible = true;
					this.panelPlayStopVisible = true;
					this.buttonNotizVisible = true;
                    this.buttonInfoVisible = true;
                    break;
				}
				
                // For this combined flag value no outputs are set, so everything keeps the reset
                // values, and texts and colors keep their earlier ones.
                case CurveViewEvents.CurveViewMode.DTM | CurveViewEvents.CurveViewMode.MultiViewer:
				{
                    break;
				}
			}
		}
	}
}
