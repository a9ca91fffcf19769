/*
 * Builds and refreshes the DTM main view's display: the page area, the optional echo-curve or
 * trend panel, the header and status bar, the language menu and the localized texts. Navigation
 * and page definitions are read from XML per device type into `tree` and `pgs`, and `showPage`
 * later looks up pages from them. Device data comes from the frame as offline or online data and
 * is merged into `devData`, which the header, status bar, pages and `sendDeviceDataToBo` all
 * share. `showPage` swaps the page control, places the extra curve panel, sets help keywords and
 * lock mode, and in app id 12 starts an upload and a dynamic-value request for the new page.
 * `removePage` undoes the per-page registrations that `showPage` makes.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting.Contexts;
using System.Windows.Forms;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.All;
using ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Variables;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls {
    /// <summary>
    /// Dies ist die GUI für den DTM. Für diese Klasse gilt der OBSERVER Pattern, um zu beobachten ob sich Ausgangsdaten
    /// für den DTM-Datenbaustein geändert haben.
    /// </summary>
    public partial class MainView : FdtControlBase, IHostInterface {

        /// <summary>
        /// Looks up the page definition by name, then replaces the current page control with a new
        /// one, all inside a FormFreezer. Each return path after the freeze unfreezes it. The order
        /// of steps matters: the page must be in `panelPage` and sized before `InitPage`, and lock
        /// mode and help must be set before the statemachine part uploads and requests dynamic
        /// values.
        /// </summary>
        private void showPage ( treeNodeInfo pageInfo ) {
            Page p = pgs.getPageByName( pageInfo.PageName );
            if ( p == null ) { Debug.Assert( false, "Page not found:", pageInfo.PageName ); return; }
            FormFreezer _ff = new FormFreezer( this, true );
            // The block number passed to `InitPage` and the HelpLink evaluation is only taken from
            // the tree node for block nodes; every other page uses 0.
            int blockNo = 0;
            if ( pageInfo.IsBlock ) { blockNo = pageInfo.BlockNo; }

            // The control kept in `oldPageControl` by the previous call is disposed here. The
            // control being replaced now is only released and detached by `removePage`, and it is
            // disposed on the following call.
            if ( oldPageControl != null ) {
                oldPageControl.Dispose( );
                oldPageControl = null;
            }
            oldPageControl = pageControl;

            removePage( );

            Debug.WriteLine( "showPage:" + pageInfo.PageName );
            pageControl = (Control)GetPageControl( pageInfo.PageName );
            if ( pageControl == null ) { _ff.Unfreeze( true ); return; }

            // We store a reference to the user control in the variable 'pageControl':
            IPageInterface pageInterface = (IPageInterface)pageControl;

            panelPage.Controls.Add( pageControl );

            // The control stays hidden until `InitPage` has succeeded and the branches below have
            // decided whether it is shown at all.
            pageControl.Visible = false;
            pageControl.Location = new Point( 0, 0 );
            pageControl.Size = panelPage.ClientSize;

            currentPage = p;

            // These two flags are saved so they can be put back at the end. The store and status
            // pages below clear them, and the curve helpers may change them while the page is set
            // up.
            Boolean bShowEchoCurve = viewSettings.ShowEchoCurve;
            Boolean bShowDtmTrend = viewSettings.ShowDtmTrend;

            // These three pages always run without the extra echo or trend panel. Clearing the
            // flags also makes every flag test further down act as if no curve were shown.
            if ( pageInfo.PageName == "StoreEchoCurve" || pageInfo.PageName == "EchoCurveStorageStatusP3" || pageInfo.PageName == "DeviceTrendStatusP3" ) {
                HideEchoCurve( );
                HideTrendCurve( );
                viewSettings.ShowEchoCurve = false;
                viewSettings.ShowDtmTrend = false;
            }
            else {
                if ( viewSettings.ShowEchoCurve == false ) {
                    if ( echoPageControl != null ) { HideEchoCurve( ); }
                }
                if ( viewSettings.ShowEchoCurve == true && echoPageControl == null ) { ShowEchoCurve( ); }

                if ( viewSettings.ShowDtmTrend == false ) {
                    if ( trendPageControl != null ) { HideTrendCurve( ); }
                }
                if ( viewSettings.ShowDtmTrend == true && trendPageControl == null ) { ShowTrendCurve( ); }
            }


            // If InitPage fails, the control is released, detached and both references are nulled.
            // The null `pageInterface` later skips the ServiceCallback, and the help lines skip
            // the missing control.
            if ( !pageInterface.InitPage( context, paramList, p, this, devData, viewSettings, blockNo, dictionary ) ) {
                Debug.WriteLine( "showPage: -InitPage FALSE" );
                pageInterface.Release( );
                panelPage.Controls.Remove( pageControl );
                pageControl = null;
                pageInterface = null;
            }
            else if ( pageControl is TrendPage && pageInfo.PageName == "DTMTrend" ) {
                pageInterface.Lock = isLockedPage( currentPage );
                if ( viewSettings.ShowDtmTrend ) {
                    panelPage.Visible = false;
                    splitterPage.Visible = false;
                    panelExtra.Dock = DockStyle.Fill;
                    removePage( );
                }
                else {
                    ( pageControl as TrendPage ).InitializeTrendData( dtmTrendManager );
                    panelPage.Visible = true;
                    if ( panelExtra.Visible ) { splitterPage.Visible = true; }
                    panelExtra.Dock = DockStyle.Top;
                    pageControl.Enabled = !isLockedPage( currentPage );
                    pageControl.Visible = true;
                }
                resizeParameterPanel( );
            }
            else {
                pageInterface.Lock = isLockedPage( currentPage );
                // The handler added here is removed again in `removePage`, so each echo data page
                // has exactly one subscription while it is shown.
                if ( pageControl is EchoDataPage && viewSettings.ShowDtmTrend == false ) {
                    ( pageControl as EchoDataPage ).InitializeEchoData( echoManager );
                    ( pageControl as EchoDataPage ).SelectedEchoDataIdNo += echoDataPage_SelectedEchoDataIdNo;
                    if ( viewSettings.ShowEchoCurve == false ) ShowEchoCurve( );
                }
                // The false-signal pages only take over the echo curve when neither extra curve is
                // shown. Their own picture area is turned off, the echo manager switches to the
                // false-signal curve, and the echo curve appears in the extra panel instead.
                if ( pageInfo.PageName == "StoersignalausblendungActionP3" || 
                     pageInfo.PageName == "StoersignalausblendungActionFlexP3" ||
                     pageInfo.PageName == "StoersignalausblendungActionFmcw" ||
                     pageInfo.PageName == "Stoersignalausblendung" ) {
                    if ( viewSettings.ShowDtmTrend == false && viewSettings.ShowEchoCurve == false ) {
                        ( pageControl as genericPage ).ShowPictureArea = false;
                        echoManager.ShowFalseSignalCurve( );
                        ShowEchoCurve( );
                    }
                }
                if ( pageControl is stoersignalEditPage && viewSettings.ShowDtmTrend == false && viewSettings.ShowEchoCurve == false ) {
                    ( pageControl as stoersignalEditPage ).ShowPictureArea = false;
                    echoManager.ShowFalseSignalCurve( );
                    ShowEchoCurve( );
                }

                if ( pageInfo.PageName == "GeraeteTrend" || pageInfo.PageName == "DeviceTrend" ) {
                    ( pageControl as TrendPage ).InitializeTrendData( devTrendManager );
                }

                // An echo page draws the curve itself, so the extra echo panel is hidden. The page
                // receives the stored bottom splitter position, which `removePage` reads back
                // through `getSplitterPositionFromPage`.
                if ( pageControl is echoPage ) {
                    HideEchoCurve( );
                    ( pageControl as echoPage ).InitializeEchoData( echoManager );
                    ( pageControl as echoPage ).SplitPositionBottom = iSplitterPositionBottom;
                }

                // The storage and comparison pages follow the same pattern, each with its own echo
                // manager instance.
                if ( pageControl is EchoCurveStoragePageP3 ) {
                    ( pageControl as EchoCurveStoragePageP3 ).InitializeEchoData( echoManagerStorage );
                    ( pageControl as EchoCurveStoragePageP3 ).SplitPositionBottom = iSplitterPositionBottom;
                    HideEchoCurve( );
                }
                if ( pageControl is ComparisonCurvePageP3 ) {
                    ( pageControl as ComparisonCurvePageP3 ).InitializeEchoData( echoManagerComparison );
                    ( pageControl as ComparisonCurvePageP3 ).SplitPositionBottom = iSplitterPositionBottom;
                    HideEchoCurve( );
                }

                panelPage.Visible = true;
                if ( panelExtra.Visible ) { splitterPage.Visible = true; }
                panelExtra.Dock = DockStyle.Top;

                // A locked page is still shown, but disabled as a whole. Its interface `Lock` was
                // set from the same check above.
                pageControl.Enabled = !isLockedPage( currentPage );
                pageControl.Visible = true;
                resizeParameterPanel( );
            }

            // Puts back the flags saved at the start, so page-specific switching does not change
            // the stored view settings.
            if ( bShowEchoCurve != viewSettings.ShowEchoCurve ) viewSettings.ShowEchoCurve = bShowEchoCurve;
            if ( bShowDtmTrend != viewSettings.ShowDtmTrend ) viewSettings.ShowDtmTrend = bShowDtmTrend;

            // A HelpLink property on the page is evaluated against the current device data and
            // block number, and its value becomes the help keyword. Without it the keyword is the
            // page name plus ".html", e.g. a page named "Setup" gives "Setup.html". Pages in
            // global help mode get an empty keyword.
            hp.SetHelpNavigator( treeView1, HelpNavigator.Topic );
            DeviceDescription.ElementProperty helpLinkProp = p.PropertyList.GetItemByName( "HelpLink" );
            if ( helpLinkProp != null ) {
                String hL = helpLinkProp.GetValue( context, devData, dictionary, "", blockNo, paramList ).ToString( );
                hp.SetHelpKeyword( treeView1, hL );
                if ( pageControl != null ) hp.SetHelpKeyword( pageControl, hL );
                if ( echoPageControl != null ) hp.SetHelpKeyword( echoPageControl, hL );
                if ( trendPageControl != null ) hp.SetHelpKeyword( trendPageControl, hL );
            }
            else {
                String hL = p.Name + ".html";
                if ( p.OnlineHelpMode == Page.HelpMode.GlobalHelp ) { hL = ""; }
                hp.SetHelpKeyword( treeView1, hL );
                if ( pageControl != null ) hp.SetHelpKeyword( pageControl, hL );
                if ( echoPageControl != null ) hp.SetHelpKeyword( echoPageControl, hL );
                if ( trendPageControl != null ) hp.SetHelpKeyword( trendPageControl, hL );
            }
            // Without a private dialog, help is switched off for the tree and for every control
            // that is shown.
            if ( !context.PrivateDialogEnabled ) {
                hp.SetShowHelp( treeView1, false );
                if ( pageControl != null ) hp.SetShowHelp( pageControl, false );
                if ( echoPageControl != null ) hp.SetShowHelp( echoPageControl, false );
                if ( trendPageControl != null ) hp.SetShowHelp( trendPageControl, false );
            }

            setLockMode( );
            _ff.Unfreeze( true );

            #region ---Statemachine---
            // The new page at once receives the last dynamic values, so it does not stay empty
            // until the next cycle.
            if ( pageInterface != null && dynValues.LastDynamicValues != null )
                pageInterface.ServiceCallback( "ServiceCallback", dynValues.LastDynamicValues );

            // The upload only starts when the page differs from the last uploaded one, outside
            // synchronized mode, with communication possible, in app id 12 and in the running
            // state. `lastPageUpload` then blocks a second upload when the same page is shown
            // again.
            if ( context.SynchronizedModeActive == false && currentPage.Name != lastPageUpload ) {
                if ( context.CommunicationPossible && this.fdtAppId == 12 && state == GuiStates.running ) {
                    startUpload( currentPage.Name );
                    lastPageUpload = currentPage.Name;
                    // Dyn-Variablen der Seite anfordern:
                    P3Functions _funct = (P3Functions)DtmMethodsBase.GetFunctionsByNamespace( context.FunctionNameSpace );
                    String[] vL = _funct.DynVariablesListForPage( currentPage.Name, new DtmMethodArgument( devData, context, dictionary, 0, paramList ), dynValues.SimulationActive, dtmTrendManager.RecordOn );
                    // The page's dynamic variables are registered under the page name;
                    // `removePage` removes them under the same name. A request job is only started
                    // when the combined request XML is not empty.
                    dynValues.Add( currentPage.Name, vL );
                    if ( dynValues.GetRequestDataXml( ) != "" ) {
                        startCommJob( JobRequestData.CreateJobRequestDataDynValues( dynValues.GetRequestDataXml( ) ) );
                    }
                }
            }
            #endregion
        }

       

        /// <summary>
        /// Releases the current page control and detaches it from `panelPage`. Before that it
        /// removes the page's dynamic-value registration and echo event handler and saves its
        /// splitter position. The `pageControl` field itself is not cleared here.
        /// </summary>
        private void removePage ( ) {
            if ( pageControl != null ) {

                if ( currentPage != null )
                    dynValues.Remove( currentPage.Name );

                if ( pageControl is EchoDataPage ) ( pageControl as EchoDataPage ).SelectedEchoDataIdNo -= echoDataPage_SelectedEchoDataIdNo;
                getSplitterPositionFromPage( );
                IPageInterface PageInterface = (IPageInterface)pageControl;
                PageInterface.Release( );
                panelPage.Controls.Remove( pageControl );
            }
        }

        /// <summary>
        /// Each control fills its panel unless the panel is smaller than the control's minimal size
        /// on an axis. In that case the control keeps its minimal size on that axis and the panel
        /// scrolls. Example: a 400x300 panel with a 500x200 minimum gives a 500x300 control and
        /// AutoScroll true.
        /// </summary>
        private void resizeParameterPanel ( ) {
            if ( pageControl != null ) {
                IPageInterface pageInterface = (IPageInterface)pageControl;
                Boolean bPanelAutoScroll = false;
                if ( panelPage.ClientSize.Height >= pageInterface.MinimalSize.Height ) {
                    pageControl.Height = panelPage.ClientSize.Height;
                }
                else {
                    bPanelAutoScroll = true;
                    pageControl.Height = pageInterface.MinimalSize.Height;
                }
                if ( panelPage.ClientSize.Width >= pageInterface.MinimalSize.Width ) {
                    pageControl.Width = panelPage.ClientSize.Width;
                }
                else {
                    bPanelAutoScroll = true;
                    pageControl.Width = pageInterface.MinimalSize.Width;
                }
                pageControl.Refresh( );
                panelPage.AutoScroll = bPanelAutoScroll;
            }
            IPageInterface extraInterface = null;
            UserControl extraControl = null;
            if ( echoPageControl != null ) {
                extraInterface = (IPageInterface)echoPageControl;
                extraControl = echoPageControl;
            }
            // When both extra controls exist, the trend control is the one that gets sized,
            // because it is checked second.
            if ( trendPageControl != null ) {
                extraInterface = (IPageInterface)trendPageControl;
                extraControl = trendPageControl;
            }
            if ( extraInterface != null ) {
                Boolean bPanelAutoScroll = false;
                if ( panelExtra.ClientSize.Height >= extraInterface.MinimalSize.Height ) {
                    extraControl.Height = panelExtra.ClientSize.Height;
                }
                else {
                    bPanelAutoScroll = true;
                    extraControl.Height = extraInterface.MinimalSize.Height;
                }
                if ( panelExtra.ClientSize.Width >= extraInterface.MinimalSize.Width ) {
                    extraControl.Width = panelExtra.ClientSize.Width;
                }
                else {
                    bPanelAutoScroll = true;
                    extraControl.Width = extraInterface.MinimalSize.Width;
                }
                extraControl.Refresh( );
                panelExtra.AutoScroll = bPanelAutoScroll;
            }
            // The splitter keeps the bottom part at a fixed height. For example, a 600-pixel
            // parameter panel with `iSplitterPositionPageBottom` 200 gives split position 400. It
            // is only set when it differs.
            if ( splitterPage.Visible ) {
                if ( panelParameter.Height > 10 && // in smallscreenmode splitter positioning will fail
                     splitterPage.SplitPosition != panelParameter.Height - iSplitterPositionPageBottom ) {
                    splitterPage.SplitPosition = panelParameter.Height - iSplitterPositionPageBottom;
                }
            }
            // The no-communication panel covers the whole view below the header. Its height is
            // clamped at 0 when the view is shorter than the header.
            if ( panelNoCommunication.Visible ) {
                panelNoCommunication.Location = new Point( 0, panelHeader.Height );
                Int32 h = Height - panelHeader.Height;
                if ( h < 0 ) h = 0;
                panelNoCommunication.Size = new Size( Width, h );
            }
        }

        /// <summary>
        /// Reads the navigation tree and the page definitions from
        /// `&lt;DtmPath&gt;\xml\Navigation_&lt;id&gt;.xml` and `Pages_&lt;id&gt;.xml`. `showPage`
        /// depends on `pgs` being loaded first. A missing file makes the StreamReader constructor
        /// throw.
        /// </summary>
        private void loadTreeData ( string deviceTypeId ) {
            /* Navigation laden */
            TextReader tr = new StreamReader( context.DtmPath + "\\xml\\Navigation_" + deviceTypeId + ".xml" );
            XmlSerializer ser = new XmlSerializer( typeof( Treenodes ) );
            tree = (Treenodes)ser.Deserialize( tr );
            tr.Close( );

            /* Seiten laden */
            tr = new StreamReader( context.DtmPath + "\\xml\\Pages_" + deviceTypeId + ".xml" );
            ser = new XmlSerializer( typeof( Pages ) );
            pgs = (Pages)ser.Deserialize( tr );
            tr.Close( );
        }

        protected virtual void loadDeviceData ( ) {
            // The offline data is always deserialized into `instanceData`, even for app ids 6 and
            // 9, where `devData` is merged from a separate online request.
            String offlineData = dtmCore.SendPrivateMessage( "GetOfflineData", "" );
            instanceData = InstanceVariables.DeSerialize( offlineData );

            switch ( fdtAppId ) {
                case 6:
                case 9:
                    String onlineData = dtmCore.SendPrivateMessage( "GetOnlineData", "" );
                    InstanceVariables onlInstVar = InstanceVariables.DeSerialize( onlineData );
                    // For application ids 6 and 9 the device data is merged from online data, for
                    // 1, 5, 12, 15, 17, 23 and 29 from offline data; any other id leaves devData
                    // unchanged.
                    devData.Merge( onlInstVar );
                    // After a merge, the provisional state marks the device data as completely
                    // loaded.
                    devData.ProvDataSetState = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                    break;
                case 1:
                case 5:
                case 12:
                case 15:
                case 17:
                case 23:
                case 29:
                    devData.Merge( instanceData );
                    devData.ProvDataSetState = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the language menu with one flag image and one menu item per language, at the
        /// same index. When a flag icon cannot be loaded, the error is reported and the first tree
        /// image is added instead. This keeps the image indices in step with the menu item indices,
        /// and all items share `menuItem_Click`.
        /// </summary>
        private void initializeLanguageMenu ( ) {
            imageListLanguage.Images.Clear( );
            contextMenuLan.MenuItems.Clear( );
            imageListLanguage.ColorDepth = ColorDepth.Depth8Bit;
            for ( int i = 0; i < dictionary.GetLanguageList( ).Count; i++ ) {
                Language lng = dictionary.GetLanguageList( ).GetLanguage( i );
                try {
                    // The loaded icon is wrapped again at 16x16 to match the image list.
                    imageListLanguage.Images.Add( new System.Drawing.Icon( new System.Drawing.Icon( context.DtmPath + "\\language\\FLG_" + lng.ShortName + ".ICO" ), 16, 16 ) );
                }
                catch ( Exception ee ) {
                    context.SpecificFunctionContext.OnError( "Icon not found:" + ee.Message );
                    imageListLanguage.Images.Add( imageListTree.Images[ 0 ] );
                }
                MenuItem mi = new MenuItem( lng.Name, new EventHandler( menuItem_Click ) );
                mi.Index = i;
                contextMenuLan.MenuItems.Add( mi );
            }
            toolBar1.Buttons[ toolBar1.Buttons.IndexOf( toolBarButtonLan ) ].ImageIndex = 6;
        }

        /// <summary>
        /// A pending provisional change (validModified) is promoted to the dataset state and marked
        /// as not persistent before the serialized device data is sent. The provisional state is
        /// then reset, and lock mode and status bar are refreshed to match.
        /// </summary>
        private void sendDeviceDataToBo ( bool saveRequest ) {
            if ( devData.ProvDataSetState == InstanceVariables.InstanceDataStatusTypes.validModified ) {
                devData.DataSetState = (Int32)InstanceVariables.InstanceDataStatusTypes.validModified;
                devData.Persistent = 0;
            }
            this.sendMessageToBo( "SetOfflineData", devData.Serialize( ) );
            devData.ProvDataSetState = InstanceVariables.InstanceDataStatusTypes.allDataLoaded;
            this.setLockMode( );
            this.updateStatusBar( );
        }

        /// <summary>
        /// Applies the colors from the view settings to the tree, the info and edit areas and the
        /// measured-value box.
        /// </summary>
        private void setColors ( ) {
            treeView1.BackColor = viewSettings.TreeColor;
            panelInfo.BackColor = viewSettings.AddInfoAreaColor;
            panelSilLock.BackColor = viewSettings.AddInfoAreaColor;
            panelParameter.BackColor = viewSettings.EditAreaColor;
            panelPage.BackColor = viewSettings.EditAreaColor;
            mvDisplay.SetColors( viewSettings.MeasValueBoxColor, viewSettings.MeasValueBoxBorderColor, viewSettings.MeasValueBoxOfflineColor );
        }

        /// <summary>
        /// First chooses the status bar's data source by app id. Ids 6, 9 and 12 use the device, or
        /// the synchronized source, and show the device status. Ids 1 and 5 use the database, force
        /// the measured-value box offline and hide the device status. Any other id leaves all of
        /// these unchanged. The lock flag passed is set when the frame lock is off or a duplicate
        /// GUI holds the lock.
        /// </summary>
        protected virtual void updateStatusBar ( ) {
            switch ( this.fdtAppId ) {
                case 6:
                case 9:
                case 12:
                    statusBar1.SetDataSource( context, dictionary,
                        context.SynchronizedModeActive ? StatusBarDb.DataSource.synchronized : StatusBarDb.DataSource.device,
                        (!context.FdtLock) || lockedByDuplicateGui,
                        !context.DeviceUnLocked );
                    mvDisplay.Visible = mvDisplayVisible;
                    lblDeviceStatus.Visible = true;
                    disDeviceStatus.Visible = true;
                    break;
                case 1:
                case 5:
                    statusBar1.SetDataSource( context, dictionary, StatusBarDb.DataSource.database,
                        (!context.FdtLock) || lockedByDuplicateGui,
                        !context.DeviceUnLocked );
                    mvDisplay.Visible = mvDisplayVisible;
                    mvDisplay.Online = false;
                    lblDeviceStatus.Visible = false;
                    disDeviceStatus.Visible = false;
                    break;
                case 7:
                    break;
                case 8:
                    break;
                default:
                    break;
            }
            // Only app id 12, in the running or equalCheck GUI state, can show the measured value
            // as online, and only while the connection has no communication error. In other GUI
            // states of app 12 the Online flag keeps its previous value. Every DTM state other
            // than online or going_online clears it and removes the NAMUR icon.
            switch ( context.DtmState ) {
                case FdtTypes.FdtStates.online:
                case FdtTypes.FdtStates.going_online:
                    if ( fdtAppId == 12 ) {
                        if ( state == GuiStates.running || state == GuiStates.equalCheck ) {
                            mvDisplay.Online = ( connectionState != ConnectionStates.commError );
                        }
                    }
                    else {
                        mvDisplay.Online = false;
                    }
                    statusBar1.SetNamurIcon( namurStatusId, dictionary );
                    break;
                case FdtTypes.FdtStates.running:
                    mvDisplay.Online = false;
                    statusBar1.SetNamurIcon( DtmMethodsBase.StatusIconId.None, dictionary );
                    break;
                case FdtTypes.FdtStates.zombie:
                    mvDisplay.Online = false;
                    statusBar1.SetNamurIcon( DtmMethodsBase.StatusIconId.None, dictionary );
                    break;
                default:
                    mvDisplay.Online = false;
                    statusBar1.SetNamurIcon( DtmMethodsBase.StatusIconId.None, dictionary );
                    break;
            }
            statusBar1.SetDtmState( context, dictionary, connectionState );
            statusBar1.SetUserIcon( context, dictionary );
            statusBar1.SetDatasetStateIcon( devData, dictionary );
        }

        /// <summary>
        /// Fills the header rows and info fields from the device data through the function set
        /// chosen by `context.FunctionNameSpace`. Rows 1 to 3 use the first-column text and row 3
        /// also gets a second-column text.
        /// </summary>
        private void setInfo ( ) {
            panelHeader.Initialize( dictionary, context, devData );
            DtmMethodArgument dmArg = new DtmMethodArgument( devData, context, dictionary, 0, paramList );
            DtmMethodsBase _d = DtmMethodsBase.GetFunctionsByNamespace( context.FunctionNameSpace );
            panelHeader.InfoRow1 = _d.SgHeaderTextCol1( 1, dmArg );
            panelHeader.InfoRow2 = _d.SgHeaderTextCol1( 2, dmArg );
            panelHeader.InfoRow3 = _d.SgHeaderTextCol1( 3, dmArg );
            panelHeader.InfoRow3_1 = _d.SgHeaderTextCol2( dmArg );

            // A missing serial number variable hides both label and field. A variable that is
            // present but not fully loaded shows "---".
            InstanceVariable _iv = devData.GetVariable( "Serialnumber" );
            if ( _iv != null )
                if ( _iv.Status == InstanceVariables.InstanceDataStatusTypes.allDataLoaded ) {
                    disSerNumber.Text = _iv.ValueStr;
                }
                else {
                    disSerNumber.Text = "---";
                }
            else {
                disSerNumber.Visible = false;
                labelSnr.Visible = false;
            }

            disVersion.Text = _d.GetFirmwareVersionAscii( dmArg );
            if ( disVersion.Text == "" ) {
                disVersion.Visible = false;
                labelVersion.Visible = false;
            }

            // The SIL panel checks run one after another, so a later matching check overrides an
            // earlier one. When no check applies, the panel keeps its current visibility. Each
            // check shows the panel only when communication is possible and the device reports
            // SIL.
            if ( context.DeviceTypeId == "160391" || context.DeviceTypeId == "161391" ) {
                MetScanPrMethods _mp = new MetScanPrMethods( );
                if ( context.CommunicationPossible && _mp.IsSIL( new DtmMethodArgument( devData, context, dictionary ) ) )
                    panelSilLock.Visible = true;
                else
                    panelSilLock.Visible = false;
            }

            ZalvarenSubDeviceId _vsd = new ZalvarenSubDeviceId( context.DeviceTypeId );
            if ( _vsd.MeasType == ZalvarenSubDeviceId.MeasuringTypes.puls ) {
                DtmMethodsBase _d_met = DtmMethodsBase.GetFunctionsByNamespace( context.FunctionNameSpace );
                if ( context.CommunicationPossible == true && _d_met.IsSIL( new DtmMethodArgument( devData, context, dictionary ) ) )
                    panelSilLock.Visible = true;
                else
                    panelSilLock.Visible = false;
            }

            if ( _vsd.Plattform == "P3" ) {
                DtmMethodsBase _f = DtmMethodsBase.GetFunctionsByNamespace( context.FunctionNameSpace );
                if ( context.CommunicationPossible == true && _f.IsSIL( new DtmMethodArgument( devData, context, dictionary ) ) )
                    panelSilLock.Visible = true;
                else
                    panelSilLock.Visible = false;
            }
        }

        /// <summary>
        /// Fills labels, buttons and toolbar tooltips with dictionary texts. The service-recording
        /// label and pause tooltip depend on the current pause state, so this method has to run
        /// again after that state changes.
        /// </summary>
        private void setTexte ( ) {
            labelVersion.Text = dictionary.Text( "2223" );
            labelSnr.Text = dictionary.Text( "1099" );
            lblDeviceStatus.Text = dictionary.Text( "3606" );
            cmdApply.Text = dictionary.Text( "5323" );
            cmdOK.Text = dictionary.Text( "5" );
            cmdUnlock.Text = dictionary.Text( "dev1_sId_4" );
            cmdCloseNoCommunication.Text = dictionary.Text( "13" );
            toolBar1.Buttons[ toolBar1.Buttons.IndexOf( toolBarButtonOptions ) ].ToolTipText = dictionary.Text( "3313" );
            toolBar1.Buttons[ toolBar1.Buttons.IndexOf( toolBarButtonLan ) ].ToolTipText = dictionary.Text( "3344" );
            toolBar1.Buttons[ toolBar1.Buttons.IndexOf( toolBarButtonPrint ) ].ToolTipText = dictionary.Text( "29010" );
            toolBar1.Buttons[ toolBar1.Buttons.IndexOf( toolBarButtonPrintMet ) ].ToolTipText = dictionary.Text( "29010" );
            toolBar1.Buttons[ toolBar1.Buttons.IndexOf( toolBarButtonView ) ].ToolTipText = dictionary.Text( "3306" );
            toolBar1.Buttons[ toolBar1.Buttons.IndexOf( toolBarButtonHelp ) ].ToolTipText = dictionary.Text( "3320" );
            mvDisplay.SetTexte( dictionary.Text( "27118" ), dictionary.Text( "104" ) );
            toolBar1.Buttons[ toolBar1.Buttons.IndexOf( toolBarButtonUpload ) ].ToolTipText = dictionary.Text( "dev1_sId_244" );
            labelNonSynchronized.Text = dictionary.Text( "Dev1_sId_120402_095345" );
            labelNoCommunication.Text = dictionary.Text( "Dev1_sId_120515_094422" );
            toolBarButtonSvrEnd.ToolTipText = dictionary.Text( "dev2_sId_130417_160526" );
            toolBarButtonSvrStart.ToolTipText = dictionary.Text( "dev2_sId_130417_160919" );
            if ( !panelServiceRecording.Pause ) {
                panelServiceRecording.ServiceInfoLbl = dictionary.Text( "dev2_sId_130411_135016" );
                toolBarButtonSvrPause.ToolTipText = dictionary.Text( "dev2_sId_130417_161308" );
            }
            else {
                panelServiceRecording.ServiceInfoLbl = dictionary.Text( "dev2_sId_130411_141208" );
                toolBarButtonSvrPause.ToolTipText = dictionary.Text( "dev2_sId_130417_161410" );
            }

            // App ids 6, 9 and 17 get a different Cancel text key from all other ids.
            switch ( fdtAppId ) {
                case 6:
                case 9:
                case 17:
                    cmdCancel.Text = dictionary.Text( "13" );
                    break;
                default:
                    cmdCancel.Text = dictionary.Text( "12" );
                    break;
            }

        }

    }


}
