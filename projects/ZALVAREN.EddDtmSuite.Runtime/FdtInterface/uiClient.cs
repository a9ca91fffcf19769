/*
 * Holds one open DTM user interface: its GUI object, invoke id (initially empty) and application
 * id, whose numeric text DtmFunctions parses to detect open function windows.
 */
using VVO.EddDtmSuite.Runtime;

namespace ZALVAREN.EddDtmSuite.Runtime.FdtInterface
{
	public class uiClient
	{
		private IDtmGui ui;
		private string invokeId;
		private string appId;

		public uiClient()
		{ 
			invokeId="";
		}
		
		public string ID
		{
			get
			{
				return invokeId;
			}

			set
			{
				invokeId = value;
			}
		}

		public IDtmGui Ui
		{
			get
			{
				return ui;
			}

			set
			{
				ui = value;
			}
		}

		public string AppId
		{
			get
			{
				return appId;
			}

			set
			{
				appId = value;
			}
		}

	}
}
