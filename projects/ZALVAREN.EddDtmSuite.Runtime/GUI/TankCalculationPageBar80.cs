/*
 * Shows the Bar80 tank editor step in a docked panel: initPage chooses an editor from the
 * navigator's current step, wires its change, action and validation events to this page, then
 * initializes it with the navigator's tank, the tankedit bitmap folder and the dictionary.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.GUI {
    using System.IO;
    using System.Windows.Forms;
    using ZALVAREN.EddDtmSuite.Runtime.Tank;

    public partial class TankCalculationPageBar80 {
        /// <summary>
        /// Puts the tank editor page of the current step into the edit panel: the tank selection,
        /// the centre part or sphere, an end cap, the segments, and on the "table" step the
        /// linearisation table calculated from the tank.
        /// </summary>
        protected override bool initPage() {
            this.navigator = (LinearizationNavigatorBar80)base.navigator;
            this.tankFileExtension = "tank";
            if (this.navigator.CurrentStep.Name == "table") {
                // The curve is computed before the table page is created and given its
                // environment.
                this.CalculateCurveFromTankData();
                LinAssiTankCalculateTableBar80 table = new LinAssiTankCalculateTableBar80();
                table.SetEnvironment(base.arg, this.navigator, base.viewSettings);
                this.editPage = table;
            }
            else {
                switch (this.navigator.CurrentStep.Control) {
                    case "TankEditCenter": this.editPage = new TankEditCenter(); break;
                    case "TankEditCap": this.editPage = new TankEditCap(); break;
                    case "TankEditSegment": this.editPage = new TankEditSeg(); break;
                    // Any other control name, including null or an empty one, shows the tank
                    // selection editor.
                    default: this.editPage = new TankEditSelection(); break;
                }
            }
            this.SetToolbar();
            this.pageControl = (Control)this.editPage;
            this.pageControl.Dock = DockStyle.Fill;
            this.panelEdit.Controls.Add(this.pageControl);
            // The handlers are attached before Initialize, so any event Initialize raises already
            // reaches this page.
            this.editPage.OnChanged += new TankEditBase.OnChangedEventHandler(this.editPage_OnChanged);
            this.editPage.OnAction += new TankEditBase.OnActionEventHandler(this.editPage_OnAction);
            this.editPage.OnValidation += new TankEditBase.OnValidationEventHandler(this.editPage_OnValidation);
            this.editPage.Initialize(this.navigator.tank, this.navigator.CurrentStep, Path.Combine(base.arg.Context.DtmPath, "bitmaps\\tankedit\\"), base.arg.Dictionary);
            // The header is read after Initialize, which gives the editor the current step.
            this.labelHeader.Text = this.editPage.Label;
            this.OnTankChanged(this);
            return true;
        }
    }
}
