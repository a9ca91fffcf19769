/*
 * Exposes the control's notifications as public events whose explicit add and remove accessors
 * attach and detach handlers on private delegate fields, so the rest of the class raises each
 * event by invoking its field. Dispose tears the control down: it stops the control from filtering
 * application messages, releases each image field that is set, then hands over to the base
 * cleanup.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;
using C1.Win.C1FlexGrid;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.PageUc.Plics
{
    public partial class CurveViewP3 : UserControl, ICurveViewBase, IMessageFilter
    {
        /// <summary>
        /// Each accessor uses += and -= on its backing delegate, so adding the same handler twice
        /// makes it run twice, and removing a handler that was never added leaves the field
        /// unchanged.
        /// </summary>
        public event CurveViewEvents.ResolutionChangedEvent ResolutionChanged
        {
            add { resolutionChanged += value; }
            remove { resolutionChanged -= value; }
        }
        public event CurveViewEvents.EchodataActiveEvent EchodataActive
        {
            add { echodataActive += value; }
            remove { echodataActive -= value; }
        }
        public event CurveViewEvents.ExtendedRangeActiveEvent ExtendedRangeActive
        {
            add { extendedRangeActive += value; }
            remove { extendedRangeActive -= value; }
        }
        public event CurveViewEvents.SetCommentEvent SetComment
        {
            add { setComment += value; }
            remove { setComment -= value; }
        }
        public event CurveViewEvents.GetCommentEvent GetComment
        {
            add { getComment += value; }
            remove { getComment -= value; }
        }
        public event CurveViewEvents.NewFileLoadedEvent NewFileLoaded
        {
            add { newFileLoaded += value; }
            remove { newFileLoaded -= value; }
        }
        public event CurveViewEvents.FileIsTemporaryEvent FileIsTemporary
        {
            add { fileIsTemporary += value; }
            remove { fileIsTemporary -= value; }
        }
        public event CurveViewEvents.SelectedEchoDataIdNoEvent SelectedEchoDataIdNo
        {
            add { selectedEchoDataIdNo += value; }
            remove { selectedEchoDataIdNo -= value; }
        }
        public event CurveViewEvents.UnitChangedEvent UnitChanged
        {
            add { unitChanged += value; }
            remove { unitChanged -= value; }
        }
        /// <summary>
        /// Handlers for this event are stored in getSavedCurvesFromSensor, and those for
        /// GetIsEchocurveLoadedFromDevice in isEchocurveLoadedFromSensor, so code raising them must
        /// invoke those fields.
        /// </summary>
        public event CurveViewEvents.GetSavedCurvesFromDeviceEvent GetSavedCurvesFromDevice
        {
            add { getSavedCurvesFromSensor += value; }
            remove { getSavedCurvesFromSensor -= value; }
        }
        public event CurveViewEvents.GetIsEchocurveLoadedFromDeviceEvent GetIsEchocurveLoadedFromDevice
        {
            add { isEchocurveLoadedFromSensor += value; }
            remove { isEchocurveLoadedFromSensor -= value; }
        }
        public event CurveViewEvents.ShowEchoTableEvent ShowEchoTable
        {
            add { showEchoTable += value; }
            remove { showEchoTable -= value; }
        }
        public event CurveViewEvents.GetViewerSettingsEvent GetViewerSettings
        {
            add { getViewerSettings += value; }
            remove { getViewerSettings -= value; }
        }

        #region Methoden
        protected override void Dispose(bool disposing)
        {
            // Runs before the disposing check, so it happens even when disposing is false;
            // afterwards Application no longer passes messages to this control's PreFilterMessage.
            Application.RemoveMessageFilter(this);
            // Each image field is disposed only when non-null, so a field that was never set is
            // skipped without an exception; the fields are not set back to null afterwards.
            if (img != null) img.Dispose();
            if (imgDist != null) imgDist.Dispose();
            if (imgGrid != null) imgGrid.Dispose();
            if (imgSaved != null) imgSaved.Dispose();
            if (imgX != null) imgX.Dispose();
            if (imgY != null) imgY.Dispose();
            if (imgMinMax != null) imgMinMax.Dispose();
            // components is released only on an explicit Dispose, not when disposing is false.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // The base call comes last, after this class's own fields have been released.
            base.Dispose(disposing);
        }
        #endregion
    }
}
