/*
 * Declares a step-by-step assistant control. NextStep and PrevStep move between steps,
 * CurrentStepInfo holds the active step, OnStepChanged signals a move, and it exposes a toolbar
 * and minimum size.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public interface IAssistentControl
	{
		AssiStep CurrentStepInfo {get;}
		void NextStep();
		void PrevStep();
		void Initialize(DtmContext context, TextProvider dictionary);
		ToolBar GetToolbar();
		event System.EventHandler OnStepChanged;
		Size MinimumSize {get;}
	}
}
