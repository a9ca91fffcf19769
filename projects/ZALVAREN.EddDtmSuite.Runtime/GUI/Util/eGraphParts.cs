/*
 * Bit flags naming the parts of a graph, combined with | to pick which ones a call covers. All
 * sets bits 0 to 29, and AllCurves sets bits 8 to 29, which excludes the background, graph, axes,
 * distance and grid bits 0 to 6. Both masks leave out HoldCurve at bit 30.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.Util
{
    [Flags]
    public enum eGraphParts
    {
        
          All = 0x3FFFFFFF,
          /// <summary>
          /// Includes bits 26 to 29, which no named member uses.
          /// </summary>
          AllCurves = 0x3FFFFF00,
                    
          Background = 1 << 0,
          Graph = 1 << 1,
          XAxie = 1 << 2,
          YAxie = 1 << 3,
          Distance = 1 << 4,
          Grid = 1 << 5,
          Y2Axie = 1 << 6,
          
          EchoCurve = 1 << 8,
          StoerEchoCurve = 1 << 9,
          RohwertCurve = 1 << 10,
          LogEchoCurve = 1 << 11,  
        
          EchoCurveP3 = 1 << 14,
          DetectionCurveP3 = 1 << 13,
          RawCurveP3 = 1 << 12,
          FalseSignalCurveP3 = 1 << 15,
          EchoCurveComparisonP3 = 1 << 16,
          OverfillDetectionDataP3 = 1 << 17,
          OverfillDetectionDataP3Filled = 1 << 18,
          FocusRange = 1 << 19, 
        
          RawCurveP3Volt = 1 << 20,
          BaselineCurveP3Volt = 1 << 21,
          DifferenceBaselineCurveP3Volt = 1 << 22,          
          DetectionCurveDataFlexP3VoltPos = 1 << 23,
          DetectionCurveDataFlexP3VoltNeg = 1 << 24,
          EchoData =  1 << 25,
        
          /// <summary>
          /// Bit 30 lies outside All, so it must be added explicitly.
          /// </summary>
          HoldCurve = 1 << 30
    }
}
