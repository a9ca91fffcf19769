using System.ComponentModel;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI
{
	/// <summary>
	/// This class is the component control for Sensors
	/// </summary>
	public class AssistentSensorControl : Assistent2BaseControl
	{


		/// <summary> 
		///		Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


        /// <summary>
        /// Constructor, which initializes the components of the control
        /// </summary>
        public AssistentSensorControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

		/// <summary>
		/// Frees the occupied resources.
		/// </summary>
		/// <param name="disposing"><code>true</code>, if all resources have to be released</param>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit dispose, never from the
			// finalizer path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			// The base class is disposed last, after this control's own components.
			base.Dispose( disposing );
		}

		#region Code für Windows Form-Designer
		/// <summary>
		///		Required method for Designer support - do not change
		///		the contents of this method with editor udner usage of this method
		///		named "InitializeComponent".
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

        /// <summary>
        /// Called from the base class
        /// </summary>
        /// <param name="blockNo">block no</param>
        /// <returns>successful or not</returns>
		protected override bool addInitialization( int blockNo )
		{
			// Trace output appears only in debug builds, since Debug.WriteLine is conditional on
			// DEBUG.
			System.Diagnostics.Debug.WriteLine("AssistentSensorControl::addInitialization(int blockNo)");
			
            // Every known type builds its navigator from the same argument set; the two lock
            // families differ only in protocol, older versus P3.
            switch( assistentType )
            {
				case "StartDeviceTrendAssistent":
					navigator = new DeviceTrendNavigator( 
						new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList),
						assistentType);  
					break;
                case "StartLockAssistent":
				case "StartSilLockAssistent":
				case "StartUnlockAssistent":
                case "StartLockedForVerifyAssistent":
                    navigator = new LockUnlockNavigator( 
						new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList),
						assistentType);  
					break;
				case "StartLockP3Assistent":
				case "StartSilLockP3Assistent":
				case "StartUnlockP3Assistent":
				case "StartLockedForVerifyP3Assistent":
					navigator = new LockUnlockP3Navigator(
						new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList),
						assistentType);  
					break;
				case "StartOffsetCorrectionAssistent":
					navigator = new OffsetCorrection( 
						new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList),
						assistentType);  
					break;
                case "StartCurrentCalibrationAssistent":
                    navigator = new CurrentCalibrationNavigator( 
						new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList),
						assistentType);  
					break;
				case "StartEchoCurveStorageAssistent":
                    navigator = new EchoCurveStorageNavigator( 
						new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList),
						assistentType);  
					break;
				case "StartCalibrationAssistent":
				case "StartNullCalibrationAssistent":
					navigator = new CalibrationNavigator(
						new DtmMethodArgument(deviceData, context, dictionary, blockNo, paramList),
						assistentType);
					break;
            }
			// If assistentType matches no case above, navigator keeps its prior value and may be
			// null here; Initialize always receives block 0, not blockNo.
			navigator.Initialize(new DtmMethodArgument(deviceData, context, dictionary, 0, paramList));
			return true;
		}

        /// <summary>
        /// Called from the base class.
        /// </summary>
        /// <returns>the device data or null</returns>
		protected override object getResult()
		{
			System.Diagnostics.Debug.WriteLine("AssistentSensorControl::getResult()");
			
			// Only the trend, echo curve storage and calibration types hand back deviceData; lock,
			// unlock, offset correction and current calibration return null.
			switch( assistentType )
			{
				case "StartDeviceTrendAssistent":
				case "StartEchoCurveStorageAssistent":
                case "StartCalibrationAssistent":
					return deviceData;
            }

			return null;
		}

        /// <summary>
        /// Called from the base class.
        /// </summary>
        /// <returns>true when the data has changed through this block</returns>
		protected override bool getDataChanged()
		{
			System.Diagnostics.Debug.WriteLine("AssistentSensorControl::getDataChanged()");
			// Offset correction and current calibration are absent here, so they never report a
			// data change, while every lock and unlock variant does.
			return 
				assistentType == "StartDeviceTrendAssistent"
				|| assistentType == "StartEchoCurveStorageAssistent"
				|| assistentType == "StartLockAssistent"
				|| assistentType == "StartSilLockAssistent"
				|| assistentType == "StartUnlockAssistent"
				|| assistentType == "StartLockedForVerifyAssistent"
				|| assistentType == "StartLockP3Assistent"
				|| assistentType == "StartSilLockP3Assistent"
				|| assistentType == "StartUnlockP3Assistent"
				|| assistentType == "StartLockedForVerifyP3Assistent"
				|| assistentType == "StartCalibrationAssistent";

		}
	}
}
