/*
 * Supplies the codes and helpers for SIL and locking jobs: enums for action codes and
 * safe-parameter states, builders for a single-element LockUnlock XML request, and yes/no prompts
 * shown through the method argument's context. Both builders put the action's integer value in the
 * action attribute and always set verifyResult to "0". Each prompt returns true only when the
 * answer is Yes.
 */
namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	using System.Xml;
	using static ZALVAREN.EddDtmSuite.Runtime.VvoMessageBox;

	public class SilFunctions
	{
		/// <summary>
		/// The request XML carries these integer values, not the names, so renumbering a member
		/// changes what is sent.
		/// </summary>
		public enum Actions
		{
			activateSIL = 1,
			deactivateSIL = 2,
			lockNotSil = 3,
			unlockNotSil = 4,
			lockAndVerify = 5,
			verificationFailed = 6,
			verification = 7,
			unlockSil = 8,
			writePinAndlockNotSil = 9,
			writePinAndLockAndVerify = 10,
			// Requests that the locking jobs translate or answer with device data.
			@lock = 11,
			LockPin = 12,
			UnLockPin = 13,
			LockUnlock = 14,
			LockNow = 15,
			QualifyNow = 16,
			ExitVerifyMode = 17,
			setParameters = 18,
			setParametersSil = 19,
			setParametersMET = 20,
			GetLockState = 21,
			GetOperatingState = 22,
			activateSdSingleParameterAccess = 23,
			SilUiShow = 24,
			// Lock assistant: PIN mask to lock, PIN check only to unlock, temporary unlock.
			maskShow = 25,
			onlyCheck = 26,
			UnlockTemporarily = 27,
			unlock = 1000
		};

		public enum SafeParamState
		{
			undefined = 0,
			measuring = 1,
			userEdit = 2,
			verify = 3,
			commit = 4,
			rebootError = 5
		};

		public SilFunctions()
		{

		}

		/// <summary>
		/// For example, LockNow with pin "1234" gives a LockUnlock element with action="15",
		/// pin="1234" and verifyResult="0". Characters such as &amp; or quotes in pin are escaped
		/// when OuterXml is built.
		/// </summary>
		public static string GetLockActionXml(Actions action, string pin)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<LockUnlock/>");
			doc.DocumentElement.SetAttribute("action", ((int)action).ToString());
			doc.DocumentElement.SetAttribute("pin", pin);
			doc.DocumentElement.SetAttribute("verifyResult", "0");
			return doc.OuterXml;
		}

		/// <summary>
		/// Sends code 1 to activate or code 2 to deactivate, with pin fixed to "0".
		/// </summary>
		public static string GetSilActionXml(bool sil)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<LockUnlock/>");
			if (sil)
				doc.DocumentElement.SetAttribute("action", ((int)Actions.activateSIL).ToString());
			else
				doc.DocumentElement.SetAttribute("action", ((int)Actions.deactivateSIL).ToString());

			doc.DocumentElement.SetAttribute("pin", "0");
			doc.DocumentElement.SetAttribute("verifyResult", "0");
			return doc.OuterXml;
		}

		public static bool SilEnableQuestion(DtmMethodArgument arg)
		{
			// Any result other than Yes returns false.
			VvoDialogResult dr = arg.Context.VvoFdtQuestionBox(arg.Dictionary.Text("jdoe_sId_120418_084122"), VvoMessageBoxButtons.YesNo);
			if (dr == VvoDialogResult.Yes)
				return true;
			return false;
		}
		
		public static bool SilDisableQuestion(DtmMethodArgument arg)
		{
			VvoDialogResult dr = arg.Context.VvoFdtQuestionBox(arg.Dictionary.Text("jdoe_sId_120418_084305"), VvoMessageBoxButtons.YesNo);
			if (dr == VvoDialogResult.Yes)
				return true;
			return false;
		}

		public static bool SilDownloadQuestion(DtmMethodArgument arg)
		{
			// Unlike the two questions above, this uses the general message box, with a question
			// icon and the first button as the default.
			VvoDialogResult dr = arg.Context.VvoFdtMessageBox(arg.Dictionary.Text("jdoe_sId_120418_084419"), VvoMessageBoxButtons.YesNo, VvoMessageBoxIcon.Question, VvoMessageBoxDefaultButton.Button1);
			if (dr == VvoDialogResult.Yes)
				return true;
			return false;
		}		
	}
}
