#region
using System.Collections.Concurrent;
using System.Security.Permissions;
using System.Windows.Forms;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics {
  public partial class CurveView : UserControl, ICurveViewBase, IMessageFilter {
    #region events

    /// <summary>
    /// Every event stores its handlers in a private delegate field; adding or removing the same
    /// handler twice changes that field twice.
    /// </summary>
    public event CurveViewEvents.EchodataActiveEvent EchodataActive {
      add { av += value; }
      remove { av -= value; }
    }
    public event CurveViewEvents.ExtendedRangeActiveEvent ExtendedRangeActive {
      add { aw += value; }
      remove { aw -= value; }
    }
    public event CurveViewEvents.SetCommentEvent SetComment {
      add { ax += value; }
      remove { ax -= value; }
    }
    public event CurveViewEvents.GetCommentEvent GetComment {
      add { ay += value; }
      remove { ay -= value; }
    }
    public event CurveViewEvents.NewFileLoadedEvent NewFileLoaded {
      add { az += value; }
      remove { az -= value; }
    }
    public event CurveViewEvents.FileIsTemporaryEvent FileIsTemporary {
      add { ba += value; }
      remove { ba -= value; }
    }
    public event CurveViewEvents.SelectedEchoDataIdNoEvent SelectedEchoDataIdNo {
      add { bb += value; }
      remove { bb -= value; }
    }
    public event CurveViewEvents.UnitChangedEvent UnitChanged {
      add { bc += value; }
      remove { bc -= value; }
    }
    public event CurveViewEvents.GetSavedCurvesFromDeviceEvent GetSavedCurvesFromDevice {
      add { bd += value; }
      remove { bd -= value; }
    }
    public event CurveViewEvents.GetIsEchocurveLoadedFromDeviceEvent GetIsEchocurveLoadedFromDevice {
      add { be += value; }
      remove { be -= value; }
    }
    public event CurveViewEvents.ShowEchoTableEvent ShowEchoTable {
      add { bf += value; }
      remove { bf -= value; }
    }
    public event CurveViewEvents.GetViewerSettingsEvent GetViewerSettings {
      add { bg += value; }
      remove { bg -= value; }
    }

    #endregion

    /// <summary>
    /// Runs on both paths, explicit Dispose and finalizer alike, so the message filter and drawing
    /// buffers are released even when disposing is false.
    /// </summary>
    protected void Dispose(bool disposing) {
      // Removing the filter first stops Application from routing further messages to this panel
      // while its buffers are being freed.
      Application.RemoveMessageFilter(this);
      // Each buffer is checked for null separately because any of them may never have been
      // created; one missing image must not skip the rest.
      if (img != null) {
        img.Dispose();
      }
      if (img2 != null) {
        img2.Dispose();
      }
      if (imgDist != null) {
        imgDist.Dispose();
      }
      if (imgGrid != null) {
        imgGrid.Dispose();
      }
      if (imgSaved != null) {
        imgSaved.Dispose();
      }
      if (imgSaved2 != null) {
        imgSaved2.Dispose();
      }
      if (imgX != null) {
        imgX.Dispose();
      }
      if (imgY != null) {
        imgY.Dispose();
      }
      if (imgY2 != null) {
        imgY2.Dispose();
      }
      if (imgMinMax != null) {
        imgMinMax.Dispose();
      }

      // Managed child components are released only on the explicit path, when disposing is true.
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
