using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime
{
   /// <summary>
   /// Wrapper for Dialog result, maps to windows.form DialogResult
   /// </summary>
   public class VvoMessageBox
   {
      /// <summary>
      /// Each member takes the value of the matching DialogResult, so a cast in either direction
      /// keeps its meaning.
      /// </summary>
      public enum VvoDialogResult
      {
         None = DialogResult.None,
         OK = DialogResult.OK,
         Cancel = DialogResult.Cancel,
         Abort = DialogResult.Abort,
         Retry = DialogResult.Retry,
         Ignore = DialogResult.Ignore,
         Yes = DialogResult.Yes,
         No = DialogResult.No
      };

      //---------MessageBox:
      /// <summary>
      ///   ButtonType (Currently supports OK, YesNo, YesNoCancel and OKCancel - Mapped to windows.form.MessageBoxButtons
      /// </summary>
      public enum VvoMessageBoxButtons
      {
         OK = MessageBoxButtons.OK,
         OKCancel = MessageBoxButtons.OKCancel,
         AbortRetryIgnore = MessageBoxButtons.AbortRetryIgnore,
         YesNoCancel = MessageBoxButtons.YesNoCancel,
         YesNo = MessageBoxButtons.YesNo,
         RetryCancel = MessageBoxButtons.RetryCancel
      };

      /// <summary>
      /// Default button selection for MessageBoxDialog
      /// </summary>
      public enum VvoMessageBoxDefaultButton
      {
         Button1 = 0,
         Button2 = 1,
         Button3 = 2
      };

      //Values aren't QUITE the same, since MessageBoxIcon.None <> Hand, Stop, Error, Information, Warning
      //but it's a one-step conversion
      /// <summary>
      /// MessageBox Icon, mapped to windows.form.MessageBoxIcon
      /// </summary>
      public enum VvoMessageBoxIcon
      {
         Error = MessageBoxIcon.Error,
         Exclamation = MessageBoxIcon.Exclamation,
         Information = MessageBoxIcon.Information,
         None = MessageBoxIcon.None,
         Question = MessageBoxIcon.Question
      };

      /// <summary>
      /// Maps the integer DialogResult codes 0 to 7 to members; any other value falls through and
      /// gives OK.
      /// </summary>
      public static VvoDialogResult GetVvoDialogResult(int systemDialogResult)
      {
         VvoDialogResult converted = VvoDialogResult.OK;

         switch (systemDialogResult)
         {
            case 0:
               converted = VvoDialogResult.None;
               break;

            case 1:
               converted = VvoDialogResult.OK;
               break;

            case 2:
               converted = VvoDialogResult.Cancel;
               break;

            case 3:
               converted = VvoDialogResult.Abort;
               break;

            case 4:
               converted = VvoDialogResult.Retry;
               break;

            case 5:
               converted = VvoDialogResult.Ignore;
               break;

            case 6:
               converted = VvoDialogResult.Yes;
               break;

            case 7:
               converted = VvoDialogResult.No;
               break;
         }
         return (converted);
      }
   }
}
