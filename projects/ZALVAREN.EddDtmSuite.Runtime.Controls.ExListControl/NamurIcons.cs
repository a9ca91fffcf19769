/*
 * Maps a status code to its icon image, loaded from an embedded GIF resource. Codes 1 to 5 each
 * have their own image, and 0 or any other code returns null.
 */
using System.Drawing;
using System.Reflection;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl
{
	/// <summary>
	/// NAMUR symbol class
	/// </summary>
	public class NamurIcons
	{
		/// <summary>constructor</summary>
		public NamurIcons()
		{
		}
		
		/// <summary>
		/// Gets the NAMUR symbol
		/// </summary>
		/// <param name="iSymbol">Symbol id</param>
		/// <returns>Image</returns>
		public static Image GetNamurIcon(int iSymbol)
		{
			// The null default covers 0 and every code that has no case, so callers must check for
			// null.
			Image namurIcon = null;

			switch (iSymbol)
			{
				// NONE
				case 0:
					namurIcon = null;
					break;
				
				// CHECK 
				case 1:
					// Every call creates a new Image from the resource stream, so repeated calls
					// with the same code return separate instances.
					namurIcon = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_1.gif"));
					break;
				
				// OUT OF SPEC 
				case 2:
					namurIcon = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_2.gif"));
					break;
				
				// MAINTENANCE 
				case 3:
					namurIcon = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_3.gif"));
					break;
				
				// FAILURE 
				case 4:
					namurIcon = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_4.gif"));
					break;
				
				// WARNING 
				case 5:
					namurIcon = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ExListControl.deviceStat_5.gif"));
					break;
			}
			
			return namurIcon;
		}
	}
}
