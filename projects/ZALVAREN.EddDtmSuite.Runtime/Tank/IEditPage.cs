/*
 * Contract shared by tank edit pages: Initialize hands a page its curve definition, step, picture
 * path and text provider, GetData returns a definition, and pages report through change, action
 * and validation events.
 */
using System.Drawing;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.Runtime.Tank;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	public interface IEditPage
	{
		void Initialize(LinCurveDefinition tank, AssiStep step, string picturePath, TextProvider dictionary);
		LinCurveDefinition GetData();
		event TankEditBase.OnChangedEventHandler OnChanged; 
		event TankEditBase.OnActionEventHandler OnAction;
		event TankEditBase.OnValidationEventHandler OnValidation; 
		string Highlight {get;}
		string Label {get;}
		Bitmap GetBitmap();
		Bitmap GetBitmap(int width, int height);
	}

}
