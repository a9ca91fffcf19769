/*
 * Runs a step-by-step assistant by keeping a history of steps. A subclass supplies the first step
 * and each following AssiStep, and the steps are stored in an array indexed from 1. Initialize
 * must run before CurrentStep, NextStep or PrevStep, because it fills slot 1 and sets the index.
 * NextStep adds a step to the history and PrevStep removes one. The Block flags, DownloadRequest
 * and the OnAction event carry state and requests to the hosting UI.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using static ZALVAREN.EddDtmSuite.Runtime.DtmContext;
using ZALVAREN.EddDtmSuite.Runtime.Text;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public abstract class AssiNavigator
	{
		public enum DownloadRequestMode
		{
			no,
			yes,
			withQuestion
		}

		/// <summary>
		/// Slot 0 is never filled, so the 100 slots hold at most 99 steps. A NextStep past that
		/// throws IndexOutOfRangeException.
		/// </summary>
		private AssiStep[] steps;
		protected abstract int MaxSteps{get;}
		/// <summary>
		/// This is 0 until Initialize runs, so CurrentStep returns null before then.
		/// </summary>
		private int currentStep;
		protected string assistentType;
		protected string labelId;
		protected int blockNo;
		protected DownloadRequestMode downloadRequest;
		// Abstrakte Methoden
		protected abstract AssiStep getNextStep(object assiData);
		protected abstract AssiStep getFirstStep(object assiData);
		public abstract IPageInterface getPageControl();
		protected int picturePanelHeight = 200;
		//==================================================
		// Event für die Aktionen einzelner Substeps
		private Assistent2BaseControl.OnActionEvent onAction;
		//==================================================
		public event Assistent2BaseControl.OnActionEvent OnAction
		{	
			add     { onAction = (Assistent2BaseControl.OnActionEvent) System.Delegate.Combine (onAction, value);}
			remove  { onAction = (Assistent2BaseControl.OnActionEvent) System.Delegate.Remove (onAction, value);}
		}
		private bool blockStepBack;
		private bool blockStepCancel;
		private bool blockStepForward;
		//==================================================
		//! Konstruktor
		public AssiNavigator(DtmMethodArgument assiData)
		{
			// BlockNo des DtmMethodArguments assiData holen
			DtmMethodArgument dma=assiData;
			// A null argument leaves the assistant on block 0, in both constructors.
			if(dma!=null)
				blockNo=dma.BlockNo;
			else blockNo=0;

		
			steps=new AssiStep[100];
			assistentType="";
			blockStepBack=false;
			blockStepCancel=false;
			this.downloadRequest=DownloadRequestMode.yes;
			blockStepForward=false;
		}

		public AssiNavigator(DtmMethodArgument assiData, string assistentType)
		{
			// BlockNo des DtmMethodArguments assiData holen
			DtmMethodArgument dma=assiData;
			if(dma!=null)
				blockNo=dma.BlockNo;
			else blockNo=0;

			// The other constructor sets an empty type, but this one keeps the passed value as it
			// is, null included.
			this.assistentType=assistentType;
			steps=new AssiStep[100];
			blockStepBack=false;
			blockStepCancel=false;
			this.downloadRequest=DownloadRequestMode.yes;
			blockStepForward=false;
		}

		public string LabelId
		{
			get{return labelId;}
			set{labelId=value;}
		}

		public int BlockNo
		{
			get{return blockNo;}
			set{blockNo=value;}
		}

		/// <summary>
		/// Restarts at slot 1. Slots filled by an earlier run are not cleared, but they stay
		/// unreachable until NextStep overwrites them.
		/// </summary>
		public void Initialize(object assiData)
		{
			steps[1]=getFirstStep(assiData);
			currentStep=1;
		}

		public AssiStep CurrentStep
		{
			get{return steps[currentStep];}
		}
		public virtual AssiStep CurrentStepInfo
		{
			get{return steps[currentStep];}
		}

		/// <summary>
		/// Returns the new 1-based index, or 0 when getNextStep yields null, and in that case the
		/// history is unchanged. Example: at step 2, a non-null step is stored in slot 3 and 3 is
		/// returned.
		/// </summary>
		public int NextStep(object assiData)
		{
			AssiStep aS=getNextStep(assiData);

			if(aS!=null)
			{
				currentStep++;
				steps[currentStep]=aS;
				return currentStep;
			}
			else
				return 0;
		}

		// Return: Nummer des Schritts, zu dem zurückgekehrt wurde
		int newPrevStep=0;
		/// <summary>
		/// Clears the current slot, then jumps to the target from setPrevStep if it lies between 1
		/// and the current index minus one; otherwise it goes one step back. Example: at step 5
		/// with target 2, it returns 2, and slots 3 and 4 keep their steps until NextStep
		/// overwrites them. At step 1 nothing changes and 0 is returned.
		/// </summary>
		public int PrevStep()
		{
			if(currentStep>1)
			{
				steps[currentStep]=null;
				if(newPrevStep>0 && newPrevStep<currentStep)
					currentStep=newPrevStep;	//Ziel des Prev-Steps
				else
					currentStep--;
				// The target applies to one PrevStep only, and forward blocking is lifted after
				// every step back.
				newPrevStep=0;
				BlockStepForward=false;
				return currentStep;
			}
			else
				return 0;
		}

		public bool BlockStepForward
		{
			get{return blockStepForward;}
			set{blockStepForward=value;}
		}

		public bool BlockStepBack
		{
			get{return blockStepBack;}
			set{blockStepBack=value;}
		}

		public bool BlockStepCancel
		{
			get{return blockStepCancel;}
			set{blockStepCancel=value;}
		}
		
		protected void setPrevStep(int newPrevStep)
		{
			this.newPrevStep=newPrevStep;
		}

		public int PicturePanelHeight
		{
			get{return picturePanelHeight;}
			set{picturePanelHeight=value;}
		}

		//Weitergabe der Aktion zum UI via Eventhandler
		protected void Action(string requestId, string requestData, ref string resultData)
		{
			// With no subscriber, resultData comes back unchanged. Otherwise each handler receives
			// it by reference in turn and may replace it.
			if(onAction!=null)
				onAction(this, requestId, requestData, ref resultData);
		}

		/// <summary>
		/// Both constructors set this to yes, and only subclasses can change it, through the
		/// protected field.
		/// </summary>
		public DownloadRequestMode DownloadRequest
		{
			get{return downloadRequest;}
		}
	}

	public class AssiStep
	{
		private string name;
		private string control;
		private Page page;
		private int no;
		private bool lastStep;
		private string blockNo;
		private bool dataValid;

		// Neue Schritte mit eigener Steuerung hinzufügen
		public AssiStep(string name, int no, string control)
		{
			this.name = name;
			this.control = control;
			this.no = no;
			lastStep=false;
			page=null;
			blockNo="";
			dataValid=true;
		}

		// Step without its own control name
		public AssiStep(string name, int no) : this(name, no, "")
		{
		}

		// Assistentenseiten aus der Page-Liste holen
		public AssiStep(string name, int no, Page pg)
		{
			this.name = name;
			control = "";
			this.no = no;
			lastStep=false;
			page=pg;
			blockNo="";
			dataValid=true;
		}

		public AssiStep(string name, int no, Page pg, string blockNo)
		{
			this.name = name;
			control = "";
			this.no = no;
			lastStep=false;
			page=pg;
			this.blockNo=blockNo;
			dataValid=true;
		}

		//======================================================
		public string Name
		{
			get{return name;}
			set{name=value;}
		}
		public string Control
		{
			get{return control;}
			set{control=value;}
		}

		/// <summary>
		/// Throws NullReferenceException for steps built by the control-name constructors, because
		/// those store no page.
		/// </summary>
		public string PageName
		{
			get{return page.Name;}
		}
		
		public int No
		{
			get{return no;}
			set{no=value;}
		}

		public bool LastStep
		{
			get{return lastStep;}
			set{lastStep=value;}
		}

		public string BlockNo
		{
			get{return blockNo;}
			set{blockNo=value;}
		}

		public bool DataValid
		{
			get{return dataValid;}
			set{dataValid=value;}
		}
	}
}
