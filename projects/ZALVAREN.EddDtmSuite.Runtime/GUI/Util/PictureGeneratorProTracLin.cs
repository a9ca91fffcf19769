/*
 * Draws the calibration curve for the current application, or falls back to a stored bitmap. When
 * instance data is present, getPicture chooses the calibration-point arrays and a regression type
 * from the application selection and, for density, from the unit of the linearisation table, then
 * configures ProTracLintabGraph through calls made on the type itself. Active points are sorted by
 * ascending X and handed to GetBitmap for a 360x200 chart, and for exponential regression the
 * resulting correlation coefficient is written back to a device variable. Without instance data,
 * or when no chart is produced, a bitmap file from pictPath is loaded instead.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using InstanceVariables=ZALVAREN.EddDtmSuite.Runtime.Variables.InstanceVariables;
using System.Collections;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
	/// <summary>
	/// Picture generator for the linearisation curve.
	/// </summary>
	public class PictureGeneratorProTracLin : PictureGenerator
	{
		public PictureGeneratorProTracLin()
		{
		}

		/// <summary>
		/// When selectedItem is not empty, it holds a calibration point number as stored in the
		/// device; it is mapped to that point's position in the sorted arrays before being passed
		/// to the chart.
		/// </summary>
		protected override System.Drawing.Bitmap  getPicture(string  selectedItem)
		{
            Bitmap picture = null;
            // Used only when instData is null; otherwise it is replaced by lin_128.bmp below. Both
            // files are opened directly from pictPath, not through LoadPictureFile.
            string file = pictPath + "pages\\lin_0.bmp";

            if (instData != null)
            {
                const int UNITCODE_TABLE2   = 2;

                // Unit names come from unit table 2. The code returned by GetLinTableUnit picks
                // the name that labels the Y axis, and the same code later picks the density
                // regression type.
                UnitList units=new UnitList(UNITCODE_TABLE2);
                ProTracFunctions proTracFunctions=new ProTracFunctions();
                DtmMethodArgument devArgs=new DtmMethodArgument(instData,context,dictionary);

                int unit=proTracFunctions.GetLinTableUnit(devArgs);
                string xUnit=units.Unit(unit);

                // Axis range and dictionary texts are configured first; the regression type and
                // point data follow, and GetBitmap is called only after all of them.
                ProTracLintabGraph.MinMax(0, 1000, 0, 100);
				ProTracLintabGraph.XAxiesText(this.dictionary.Text("7692"));
                ProTracLintabGraph.YAxiesText(xUnit);
                // The warning and error captions each join two dictionary texts with a colon and a
                // line break.
                ProTracLintabGraph.WarningText(this.dictionary.Text("editor_sId_200")+":\n"+this.dictionary.Text("writer_sId_345"));
                ProTracLintabGraph.ErrorText(this.dictionary.Text("8028")+":\n"+this.dictionary.Text("writer_sId_345"));

                file = pictPath + "pages\\lin_128.bmp";  

                // Filled by the application switch; each lookup uses as, so a variable of another
                // type leaves the reference null.
                InstanceVariableArray x=null,y=null,active=null;
                int points=0;
                ProTracLintabGraph.RegressionType type=ProTracLintabGraph.RegressionType.linear;

                // Every value other than level, weighScale and massFlow, whether or not the enum
                // names it, falls to the default branch and is treated as density.
                ProTracFunctions.Applications app=(ProTracFunctions.Applications)instData.GetVariable("ApplicationTypeSel").ValueInt;// get from application

                switch(app)
                {
                    case ProTracFunctions.Applications.level: // level

                        x=instData.GetVariable("LevelCalibrationPointX") as InstanceVariableArray;
                        y=instData.GetVariable("LevelCalibrationPointY") as InstanceVariableArray;
                        active=instData.GetVariable("LevelCalibrationPointActive") as InstanceVariableArray;
                        type=ProTracLintabGraph.RegressionType.linear;
                        points=instData.GetVariable("LevelCalibrationPoints").ValueInt;
                        break;
                    
                    // Weigh scale and mass flow share one branch: X holds count rates, and Y holds
                    // flow or mass depending on WeighAdjustUnitMassFlow.
                    case ProTracFunctions.Applications.weighScale: //  weighing

                    case ProTracFunctions.Applications.massFlow: //  weighing

                        type=ProTracLintabGraph.RegressionType.weightrac;
                        x=instData.GetVariable("WeighCalibrationPointCountRate") as InstanceVariableArray;

                        if (proTracFunctions.WeighAdjustUnitMassFlow(devArgs))
                            y=instData.GetVariable("WeighCalibrationPointFlow") as InstanceVariableArray;
                        else
                            y=instData.GetVariable("WeighCalibrationPointMass") as InstanceVariableArray;

                        active=instData.GetVariable("WeighCalibrationPointActive") as InstanceVariableArray;
                        points=instData.GetVariable("WeighCalibrationPoints").ValueInt;

                        // The zero count rate is passed to the graph only for these two
                        // applications.
                        ProTracLintabGraph.SetWeighCountNullRate(instData.GetVariable("WeighCalibrationNullRate").ValueDbl);

                        break;

                    default: // assume density

                        // The density regression follows the table unit code; codes not listed
                        // fall back to exponential regression, the only type whose correlation
                        // coefficient is written back below.
                        switch(unit)
                        {
                    	    case 101:
                                type=ProTracLintabGraph.RegressionType.degBrix;
                                break;
                            case 103:
                                type=ProTracLintabGraph.RegressionType.degBaumeLt;
                                break;
                            case 102:
                                type=ProTracLintabGraph.RegressionType.degBaumeHt;
                                break;
                            case 105:
                                type=ProTracLintabGraph.RegressionType.percentSolWt;
                                // For these concentration regressions the carrier and product
                                // values are converted from DensityConcentrationUnit into unit
                                // code 96 before being set as medium 1 and medium 2.
                                ProTracLintabGraph.SetDensityMedium1(
                                    UnitConversionTable.ConvertUnit(
                                        instData.GetVariable("DensityConcentrationCarrier").ValueDbl,
                                        instData.GetVariable("DensityConcentrationUnit").ValueInt,
                                        96));
                                ProTracLintabGraph.SetDensityMedium2(
                                    UnitConversionTable.ConvertUnit(
                                        instData.GetVariable("DensityConcentrationProduct").ValueDbl,
                                        instData.GetVariable("DensityConcentrationUnit").ValueInt,
                                        96));
                                break;
                            case 106:
                                type=ProTracLintabGraph.RegressionType.percentSolVol;
                                ProTracLintabGraph.SetDensityMedium1(
                                    UnitConversionTable.ConvertUnit(
                                        instData.GetVariable("DensityConcentrationCarrier").ValueDbl,
                                        instData.GetVariable("DensityConcentrationUnit").ValueInt,
                                        96));
                                ProTracLintabGraph.SetDensityMedium2(
                                    UnitConversionTable.ConvertUnit(
                                        instData.GetVariable("DensityConcentrationProduct").ValueDbl,
                                        instData.GetVariable("DensityConcentrationUnit").ValueInt,
                                        96));
                                break;
                            case 104:
                                type=ProTracLintabGraph.RegressionType.API;
                                break;
                            case 246:
                                type=ProTracLintabGraph.RegressionType.PPA;
                                // Same pattern as above, but this regression converts into unit
                                // code 93.
                                ProTracLintabGraph.SetDensityMedium1(
                                    UnitConversionTable.ConvertUnit(
                                        instData.GetVariable("DensityConcentrationCarrier").ValueDbl,
                                        instData.GetVariable("DensityConcentrationUnit").ValueInt,
                                        93));
                                ProTracLintabGraph.SetDensityMedium2(
                                    UnitConversionTable.ConvertUnit(
                                        instData.GetVariable("DensityConcentrationProduct").ValueDbl,
                                        instData.GetVariable("DensityConcentrationUnit").ValueInt,
                                        93));
                                break;
                            case 249:
                                type=ProTracLintabGraph.RegressionType.KgA;
                                ProTracLintabGraph.SetDensityMedium1(
                                    UnitConversionTable.ConvertUnit(
                                        instData.GetVariable("DensityConcentrationCarrier").ValueDbl,
                                        instData.GetVariable("DensityConcentrationUnit").ValueInt,
                                        96));
                                ProTracLintabGraph.SetDensityMedium2(
                                    UnitConversionTable.ConvertUnit(
                                        instData.GetVariable("DensityConcentrationProduct").ValueDbl,
                                        instData.GetVariable("DensityConcentrationUnit").ValueInt,
                                        96));
                                break;
                            default:
                                type=ProTracLintabGraph.RegressionType.exponentiell;
                                break;
                        }

                        x=instData.GetVariable("DensityCalibrationPointX") as InstanceVariableArray;
                        y=instData.GetVariable("DensityCalibrationPointY") as InstanceVariableArray;
                        active=instData.GetVariable("DensityCalibrationPointActive") as InstanceVariableArray;
                        points=instData.GetVariable("DensityCalibrationPoints").ValueInt;
                        break;
                }

                // Absorption coefficient and thickness are set for every application except level,
                // including weighing and mass flow. Any exception in this block is swallowed, so a
                // missing variable skips the remaining settings without stopping the picture.
                if (app!=ProTracFunctions.Applications.level)
                {
                    try
                    {
                        // An adjusted coefficient is used whenever its status is not defaultData;
                        // otherwise the source type chooses between the CO60 value (SourceTypeSel
                        // 2) and the CS137 value.
                        if(devArgs.Variables.GetVariable("AdjDensityAbsCoeff").Status!=InstanceVariables.InstanceDataStatusTypes.defaultData)
                            ProTracLintabGraph.SetAbsorbtionCoeff(devArgs.Variables.GetVariable("AdjDensityAbsCoeff").ValueDbl);
                        else if (devArgs.Variables.GetVariable("SourceTypeSel").ValueInt==2) 
                            ProTracLintabGraph.SetAbsorbtionCoeff(devArgs.Variables.GetVariable("AbsorptionCoeffizientCO60").ValueDbl);
                        else
                            ProTracLintabGraph.SetAbsorbtionCoeff(devArgs.Variables.GetVariable("AbsorptionCoeffizientCS137").ValueDbl);

                        // The pipe diameter is converted from its own unit into unit code 45
                        // before being used as thickness; without a DensityPipeDiameter variable
                        // no thickness is set.
                        if(devArgs.Variables.GetVariable("DensityPipeDiameter")!=null)
                            ProTracLintabGraph.SetThicknessM(
                                UnitConversionTable.ConvertUnit(
                                devArgs.Variables.GetVariable("DensityPipeDiameter").ValueDbl,
                                devArgs.Variables.GetVariable("DensityPipeDiameterUnit").ValueInt,
                                45));
                    }
                    catch {}
                }

                ProTracLintabGraph.Regression(type);

                // The type-name checks let the chart path run only when both X and Y are
                // InstanceVariableArray objects.
                if(y.GetType().ToString().EndsWith("InstanceVariableArray")
                    && x.GetType().ToString().EndsWith("InstanceVariableArray"))
                {
                    ArrayList xArray=new ArrayList();
                    ArrayList yArray=new ArrayList();
                    ArrayList pointNos=new ArrayList();
                    int changes=0;
                    int i,j,voltStatus;

                    // Builds X, Y and original point numbers as three parallel lists kept in
                    // ascending X order, skipping points whose active flag is 0. A missing or
                    // non-array active variable counts every point as active.
                    for (i=0;i<points;i++)
                    {
                        if(active!=null &&
                            active.GetType().ToString().EndsWith("InstanceVariableArray") &&
                            active.Variables[i].ValueInt==0)
                        {
                            continue;
                        }

                        // A point larger than the current last X is appended; any other point goes
                        // through the insertion search below.
                        if(changes==0 || x.Variables[i].ValueDbl > (double)xArray[xArray.Count-1])
                        {
                            xArray.Add(x.Variables[i].ValueDbl);
                            yArray.Add(y.Variables[i].ValueDbl);
                            pointNos.Add(i);
                            changes++;
                        }
                        else
                        {
                            voltStatus=0;
                            // Searches back from the second-to-last element for the last X smaller
                            // than the new value and inserts after it, or at 0 if none is smaller.
                            // Example: with X already [1, 5], a new 3 stops at index 0 and lands
                            // at 1, giving [1, 3, 5]; a new 5 also lands at 1, giving [1, 5, 5]; a
                            // new 0 goes to the front.
                            for(j=xArray.Count-2;j>=0;j--)
                                if(x.Variables[i].ValueDbl > (double)xArray[j])
                                {
                                    voltStatus=j+1;
                                    break;
                                }

                            xArray.Insert(voltStatus,x.Variables[i].ValueDbl);
                            yArray.Insert(voltStatus,y.Variables[i].ValueDbl);
                            pointNos.Insert(voltStatus,i);
                        }
                    }

                    double[] xVoltage=(double[])xArray.ToArray(typeof(double));
                    double[] yLevel=(double[])yArray.ToArray(typeof(double));

                    // The selected point number is translated to its sorted position through
                    // pointNos. If parsing fails, sel stays 0 and the first sorted point is
                    // passed; a number not in the list gives IndexOf's -1.
                    if (selectedItem!="")
                    {
                        int sel=0;
                        try
                        {
                            sel=int.Parse(selectedItem);
                            sel=pointNos.IndexOf(sel);
                        }
                        catch {}

                        picture=ProTracLintabGraph.GetBitmap(xVoltage,yLevel,360,200,sel);
                    }
                    else
                    {
                        picture=ProTracLintabGraph.GetBitmap(xVoltage,yLevel,360,200);
                    }

                    // The coefficient is read after GetBitmap has run. It is stored into
                    // DensityCalibrationCorrelationCoefficient only for exponential regression and
                    // only when it differs, with Modified set to 1 alongside it.
                    double correlationFactor=ProTracLintabGraph.GetCorrelationCoeff();
                    InstanceVariable var=devArgs.Variables.GetVariable("DensityCalibrationCorrelationCoefficient");
                    
                    if(var!=null
                        && type==ProTracLintabGraph.RegressionType.exponentiell
                        && var.ValueDbl!=correlationFactor)
                    {
                        var.ValueDbl=correlationFactor;
                        var.Modified=1;
                    }
                }
            }

	    	// picture is still null here when instData is null or the array check failed, and then
	    	// the fallback bitmap file is loaded; a load failure returns a 10x10 placeholder.
	    	pictureFilename = Path.GetFileName(file);
			try
			{
                if (picture==null)  picture=new Bitmap(file);
			}
			catch(Exception ex)
			{
				System.Diagnostics.Debugger.Log(0,"err",file+" error"+ex.Message+ex.StackTrace);
				return new Bitmap(10,10);
			}
			return picture;
		}


		public override string PictureFile
		{
			get
			{
				// The wildcard after Pg lets one pattern cover LIN page names with any prefix.
				return @"pages\Pg*_LIN_*";
			}
		}
	}
}
