/*
 * Declares the controls and working state of a Windows Forms view that derives from FdtControlBase
 * and implements IHostInterface, and it builds and releases the view. Field initializers run
 * first, so the view starts in the identification state with an unknown connection, an OK status
 * icon and empty strings. The constructor then creates the controls by calling
 * InitializeComponent. Dispose releases the components container and then always hands over to the
 * base class. The other parts of this partial class read and change the state fields declared
 * here.
 */
using System.Windows.Forms;
using System.Xml;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// The piece of MainView with the controls InitializeComponent creates, the view's state, its
	/// construction and release.
	/// </summary>
	public partial class MainView : FdtControlBase, IHostInterface
	{
		/// <summary>What the view is busy with; the communication callbacks and the close check follow it.</summary>
		public enum GuiStates
		{
			/// <summary>
			/// The enum values are numbered from zero in the order declared, so identification is
			/// the default for any GuiStates field, and the state field below also starts with it.
			/// </summary>
			identification,
			init_up_down_loading,
			running,
			equalCheck,
			echo_upload,
			sendingCloseRequest,
			/// <summary>
			/// The three preparingForRelease values are separate steps (uploading, downloading,
			/// stopping the service record), so code that checks one of them does not match the
			/// others.
			/// </summary>
			preparingForRelease_uploading,
			preparingForRelease_downloading,
			preparingForRelease_stopServiceRecord,
			/// <summary>
			/// Declared last, so it has the highest number of the enum.
			/// </summary>
			released
		}

		/// <summary>The function that edits against the device (online parameterisation).</summary>
		private const int fdtApplicationId_EXPERT = (int)DtmFunctions.FunctionID.fdtOnlineParameterize;

		#region controls created by InitializeComponent
		/// <summary>
		/// Only the container is disposed here; anything InitializeComponent registered in it is
		/// released with it in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ZALVAREN.EddDtmSuite.Runtime.GUI.sgHeader panelHeader;
		private StatusBarDb statusBar1;
		private System.Windows.Forms.Panel panelParameter;
		private System.Windows.Forms.Splitter splitterPage;
		private System.Windows.Forms.Panel panelPage;
		private System.Windows.Forms.Panel panelExtra;
		private System.Windows.Forms.Panel panelAction;
		private System.Windows.Forms.Button cmdApply;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdUnlock;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButtonView;
		private System.Windows.Forms.ContextMenu contextMenuView;
		private System.Windows.Forms.MenuItem menuItemViewAdditionalInfos;
		private System.Windows.Forms.MenuItem menuItemViewIdentification;
		private System.Windows.Forms.MenuItem menuItemViewEcho;
		private System.Windows.Forms.MenuItem menuItemViewDtmTrend;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarButtonUpload;
		private System.Windows.Forms.ToolBarButton toolBarButtonUploadSep;
		private System.Windows.Forms.ToolBarButton toolBarButtonPrint;
		private System.Windows.Forms.ToolBarButton toolBarButtonPrintMet;
		private System.Windows.Forms.ContextMenu contextMenuPrint;
		private System.Windows.Forms.MenuItem menuItemPrintParam;
		private System.Windows.Forms.MenuItem menuItemPrintSil;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButtonOptions;
		private System.Windows.Forms.ContextMenu contextMenuOptions;
		private System.Windows.Forms.MenuItem menuItemServiceLogin;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem menuExport;
		private System.Windows.Forms.MenuItem menuImport;
		private System.Windows.Forms.MenuItem menuItemSepServiceRec;
		private System.Windows.Forms.MenuItem menuItemServiceRecord;
		private System.Windows.Forms.MenuItem menuItemSepLoadAll;
		private System.Windows.Forms.MenuItem menuItemLoadAll;
		private System.Windows.Forms.MenuItem menuItemSepChangeAddress;
		private System.Windows.Forms.MenuItem menuItemChangeAddress;
		private System.Windows.Forms.ToolBarButton toolBarButton8;
		private System.Windows.Forms.ToolBarButton toolBarButtonLan;
		private System.Windows.Forms.ContextMenu contextMenuLan;
		private System.Windows.Forms.ToolBarButton toolBarButtonSepSvr1;
		private System.Windows.Forms.ToolBarButton toolBarButtonSvrStart;
		private System.Windows.Forms.ToolBarButton toolBarButtonSvrEnd;
		private System.Windows.Forms.ToolBarButton toolBarButtonSvrPause;
		private System.Windows.Forms.ToolBarButton toolBarButtonSepSvr2;
		private System.Windows.Forms.ToolBarButton toolBarButtonHelp;
		private System.Windows.Forms.ContextMenu contextMenuHelp;
		private System.Windows.Forms.MenuItem menuItemHelpInfo;
		private System.Windows.Forms.MenuItem menuHelpThemes;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItemWebDeviceInfo;
		private System.Windows.Forms.MenuItem menuItemSoftwareService;
		private System.Windows.Forms.ImageList imageListToolbar;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Panel panelLeft;
		private TreeViewDb treeView1;
		private System.Windows.Forms.ImageList imageListTree;
		private System.Windows.Forms.Panel panelSilLock;
		private System.Windows.Forms.PictureBox pictureSilLock;
		private System.Windows.Forms.PictureBox pictureSilUnlocked;
		private System.Windows.Forms.Panel panelInfo;
		private System.Windows.Forms.Label disSerNumber;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel labelSnr;
		private System.Windows.Forms.Label disVersion;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel labelVersion;
		private System.Windows.Forms.Label disDeviceStatus;
		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.TruncLabel lblDeviceStatus;
		private System.Windows.Forms.ImageList imageListStatus;
		private System.Windows.Forms.Panel panelAssistent;
		private System.Windows.Forms.OpenFileDialog openFile;
		private System.Windows.Forms.SaveFileDialog saveFile;
		private System.Windows.Forms.Panel panelCommunication;
		private System.Windows.Forms.Label labelPanelCommunicationInfo;
		private ProgressIndictor.ProgressIndicator progressIndicatorCommunication;
		private System.Windows.Forms.Button buttonCancelCommAction;
		private System.Windows.Forms.Panel panelNoCommunication;
		private System.Windows.Forms.Button cmdCloseNoCommunication;
		private System.Windows.Forms.Label labelNoCommunication;
		private System.Windows.Forms.Panel panelNonSynchronized;
		private System.Windows.Forms.Label labelNonSynchronized;
		private ServiceRecordingControl panelServiceRecording;
		private System.Windows.Forms.ImageList imageListLanguage;
		/// <summary>
		/// It is created by a field initializer rather than by InitializeComponent, so it already
		/// exists when the constructor body starts.
		/// </summary>
		private HelpProvider hp = new HelpProvider();
		private ZALVAREN.EddDtmSuite.Runtime.GUI.Util.compactMsValDisplay mvDisplay;
		private IAssistentContainer assistent;
		#endregion

		#region state
		/// <summary>
		/// A new view always starts here; it is never left unset, because the field has an
		/// initializer.
		/// </summary>
		private GuiStates state = GuiStates.identification;
		/// <summary>
		/// Starts as unknown rather than as a connected or disconnected value, so nothing is
		/// assumed about the link before it has been determined.
		/// </summary>
		private FdtControlBase.ConnectionStates connectionState = FdtControlBase.ConnectionStates.unknown;
		/// <summary>
		/// devData and instanceData are two separate InstanceVariables objects, both built with the
		/// same argument, so changing one does not change the other.
		/// </summary>
		private InstanceVariables devData = new InstanceVariables(true);
		private InstanceVariables instanceData = new InstanceVariables(true);
		private Parameters paramList;
		private Transactions transactionsList;
		private Pages pgs;
		private Treenodes tree;
		private Page currentPage;
		private DtmFunctions functions;
		private Control pageControl;
		/// <summary>
		/// Each of the page, echo and trend controls has a matching old field, so the view can hold
		/// a previous control next to the current one.
		/// </summary>
		private Control oldPageControl;
		private UserControl echoPageControl;
		private UserControl oldEchoPageControl;
		private UserControl trendPageControl;
		private UserControl oldTrendPageControl;
		private XmlElement mvList;
		private DynamicValueManager dynValues;
		private EchoManager echoManager;
		/// <summary>
		/// Three distinct EchoManager references, each null until assigned, so code using one
		/// cannot assume the others are set.
		/// </summary>
		private EchoManager echoManagerStorage;
		private EchoManager echoManagerComparison;
		private DtmTrendManager dtmTrendManager;
		private DeviceTrendManager devTrendManager;
		private JobRequestData pendingCommJob;
		/// <summary>
		/// Starts at ok, so no warning icon is implied before any status has been read.
		/// </summary>
		private DtmMethodsBase.StatusIconId namurStatusId = DtmMethodsBase.StatusIconId.ok;
		private bool mvDisplayVisible;
		private bool lockedByDuplicateGui;
		private bool panelCommunicationVisible;
		/// <summary>
		/// Both start true, unlike the other flags, which default to false.
		/// </summary>
		private bool treeNodeEventEnabled = true;
		private bool synchronizeBeforeClose;
		private bool showNavigationArea = true;
		private bool isCommunicationDTM;
		private int iSplitterPositionBottom;
		private int iSplitterPositionPageBottom;
		/// <summary>
		/// These strings start empty rather than null, so they can be compared or concatenated
		/// before anything is assigned.
		/// </summary>
		private string lastPageUpload = "";
		private string guiStartInfo = "";
		private string lastCommError = "";
		private string exportFileName = "";
		#endregion

		/// <summary>
		/// Field initializers have already run when this body starts, so InitializeComponent can
		/// rely on hp, devData and instanceData existing.
		/// </summary>
		public MainView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// When disposing is false (the finalizer path), the managed components are skipped,
		/// because they may already have been finalized. The base call runs in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The null check covers a view whose components container was never assigned.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
