/*
 * Defines the dielectric assistant's steps and pages and holds the state they share. The
 * constructor picks the header label by platform and, on P3, determines whether the device runs an
 * interface or a bulk-solid application. On P3 the assistant has two steps: the P3 action page,
 * then the result page. Elsewhere it has only step1 with the non-P3 action page. ErValue carries
 * the calculated value from the P3 action page to later steps.
 */
using System;
using ZALVAREN.EddDtmSuite.Runtime;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary ;


namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	public class DielectricCalculateNavigator : AssiNavigator
   {
      private DtmMethodArgument arg;

      public enum ApplicationP3 { Interface, BulkSolid };
      /// <summary>
      /// Assigned only on P3; elsewhere it keeps the enum default, Interface.
      /// </summary>
      private ApplicationP3 applicationP3;
      public ApplicationP3 Application { get { return applicationP3; } }


      /// <summary>
      /// Returned by ErValue until the P3 action page stores a calculated ervalue.
      /// </summary>
      private double erValue = 2; //Default value

      public DielectricCalculateNavigator(DtmMethodArgument assiData, String assistentType)
         : base(assiData, assistentType)
      {
         arg = assiData;

         if (arg.Context.Plattform == "P3")
         {
            labelId = "jdoe_sId_120430_114206";

            //Applikation herausbekommen
            ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions pFunc = new ZALVAREN.EddDtmSuite.Runtime.DtmLibrary.P3PulsFlexFunctions();
            if (pFunc.IsInterfaceApp(arg))
               applicationP3 = ApplicationP3.Interface;
            else
               applicationP3 = ApplicationP3.BulkSolid;
         }
         else
            labelId = "jdoe_sId_234";
      }

      //Assistentdefinition
      protected override AssiStep getFirstStep(object assiData)
      {
         AssiStep firstStep = null;
         // Any other assistant type yields no first step.
         if (assistentType == "StartDielectricAssistent")
         {
            // step 1
            firstStep = new AssiStep("step1", 1, "");
            // Outside P3, step1 is the only step, and getNextStep also returns null there.
            if (arg.Context.Plattform!="P3")
               firstStep.LastStep = true;
         }
         return firstStep;
      }

      protected override AssiStep getNextStep(object assiData)
      {
         AssiStep nextStep = null;
         switch (CurrentStep.Name)
         {
            case "step1":
               {
                  if (arg.Context.Plattform == "P3")
                  {
                     nextStep = new AssiStep("step2", CurrentStep.No+1, "");
                     nextStep.LastStep = true;
                  }
                  else
                     nextStep = null;
               }
               break;
            case "step2":
               nextStep = null;
               break;
            default:
               break;
         }
         return nextStep;
      }

      /// <summary>
      /// Fixed at 2, even on platforms where the assistant ends after step1.
      /// </summary>
      protected override int MaxSteps
      {
         get
         {
            return 2;
         }
      }

      public override IPageInterface getPageControl()
      {
         switch (CurrentStep.Name)
         {
            case "step1":
               if (arg.Context.Plattform == "P3")
                  return new DielectricCalculateActionP3();
               else
                  return new DielectricCalculateAction();
            case "step2":
               return new DielectricCalculateResultP3();
         }
         // Unknown step names give no page.
         return null;
      }

      public double ErValue
      {
         get { return this.erValue; }
         set { this.erValue = value; }
      }
   }
}
