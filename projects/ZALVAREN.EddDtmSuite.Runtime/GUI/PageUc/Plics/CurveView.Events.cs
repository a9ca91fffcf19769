/*
 * Exposes twelve public events whose handlers are stored in matching fields with the Ev suffix,
 * and releases the control's resources on disposal. Dispose unregisters the control as an
 * application message filter, frees each image field that is set, then the designer components,
 * and finally the base control.
 */
#region
using System.Collections.Concurrent;
using System.Security.Permissions;
using System.Windows.Forms;

#endregion

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics {
  public partial class CurveView : UserControl, ICurveViewBase, IMessageFilter {
    #region events

    /// <summary>
    /// Each event here uses explicit add and remove accessors that combine or detach handlers on
    /// its backing field, so the class raises the event through that field. Removing a handler that
    /// was never added leaves the field unchanged.
    /// </summary>
    public event CurveViewEvents.EchodataActiveEvent EchodataActive {
      add { EchodataActiveEv += value; }
      remove { EchodataActiveEv -= value; }
    }
    public event CurveViewEvents.ExtendedRangeActiveEvent ExtendedRangeActive {
      add { ExtendedRangeActiveEv += value; }
      remove { ExtendedRangeActiveEv -= value; }
    }
    public event CurveViewEvents.SetCommentEvent SetComment {
      add { SetCommentEv += value; }
      remove { SetCommentEv -= value; }
    }
    public event CurveViewEvents.GetCommentEvent GetComment {
      add { GetCommentEv += value; }
      remove { GetCommentEv -= value; }
    }
    public event CurveViewEvents.NewFileLoadedEvent NewFileLoaded {
      add { NewFileLoadedEv += value; }
      remove { NewFileLoadedEv -= value; }
    }
    public event CurveViewEvents.FileIsTemporaryEvent FileIsTemporary {
      add { FileIsTemporaryEv += value; }
      remove { FileIsTemporaryEv -= value; }
    }
    public event CurveViewEvents.SelectedEchoDataIdNoEvent SelectedEchoDataIdNo {
      add { SelectedEchoDataIdNoEv += value; }
      remove { SelectedEchoDataIdNoEv -= value; }
    }
    public event CurveViewEvents.UnitChangedEvent UnitChanged {
      add { UnitChangedEv += value; }
      remove { UnitChangedEv -= value; }
    }
    public event CurveViewEvents.GetSavedCurvesFromDeviceEvent GetSavedCurvesFromDevice {
      add { GetSavedCurvesFromDeviceEv += value; }
      remove { GetSavedCurvesFromDeviceEv -= value; }
    }
    public event CurveViewEvents.GetIsEchocurveLoadedFromDeviceEvent GetIsEchocurveLoadedFromDevice {
      add { GetIsEchocurveLoadedFromDeviceEv += value; }
      remove { GetIsEchocurveLoadedFromDeviceEv -= value; }
    }
    public event CurveViewEvents.ShowEchoTableEvent ShowEchoTable {
      add { ShowEchoTableEv += value; }
      remove { ShowEchoTableEv -= value; }
    }
    public event CurveViewEvents.GetViewerSettingsEvent GetViewerSettings {
      add { GetViewerSettingsEv += value; }
      remove { GetViewerSettingsEv -= value; }
    }

    #endregion

    protected override void Dispose(bool disposing) {
      // The filter is removed first so that Application stops routing messages to a control that
      // is being torn down.
      Application.RemoveMessageFilter(this);
      // The image fields are released whatever the disposing flag is. Each one is null-checked, so
      // an image that was never created is skipped.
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

      // The components are disposed only when disposing is true, which is the call from Dispose()
      // rather than from the finalizer.
      if (disposing && components != null) {
        components.Dispose();
      }
      // The base control is disposed last, after the control's own resources.
      base.Dispose(disposing);
    }
  }
}
