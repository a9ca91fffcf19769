using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using Jigfdt.Fdt100;
using ZALVAREN.EddDtmSuite.Runtime.FdtInterface.XML;
using System.Xml;


namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// An instance of an EnvironmentSpecificContext object is created during start of the DTM.
  /// Additionally for each instance of the DTM an EnvironmentSpecificContext is instantiated.
  /// The class EnvironmentSpecificContext implements environment specific methods.
  /// </summary>
  public class EnvironmentSpecificContext
  {
    private IFdtContainer fdtContainer;
    private string dtmSystemTag;
    private string systemGuiLabel;
    private bool privateDialogEnabled;
    private DtmStartOptions startOptions;

    /// <summary>
    /// Public constructor.
    /// </summary>
    public EnvironmentSpecificContext()
    {
      startOptions = new DtmStartOptions();
    }


    /// <summary>
    /// Gets or sets the currently active instance of an DtmStartOptions.
    /// </summary>
    public DtmStartOptions StartOptions
    {
      get { return this.startOptions; }
      set { this.startOptions = value; }
    }


    /// <summary>
    /// Gets or sets the unique id of the DTM determined by the FDT.
    /// </summary>
    public string DtmSystemTag
    {
      get { return this.dtmSystemTag; }
      set { this.dtmSystemTag = value; }
    }



    /// <summary>
    /// Gets the IFdtContainer interface of the FDT system.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore()]
    public IFdtContainer FdtContainer
    {
      get { return this.fdtContainer; }
      set { this.fdtContainer = value; }
    }



    /// <summary>
    /// Gets the IDtmEvents interface of the FDT system.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore()]
    public IDtmEvents DtmEvents
    {
      get
      {
        try
        {
          // A direct cast throws when the container does not implement IDtmEvents; the catch turns
          // that into null, so callers must check for null.
          return (IDtmEvents)fdtContainer;
        }
        catch
        {
          return null;
        }
      }
    }


    [System.Xml.Serialization.XmlIgnore()]
    public IFdtTopology FdtTopology
    {
      get
      {
        try
        {
          // Same pattern as DtmEvents: null when the container does not implement IFdtTopology.
          return (IFdtTopology)fdtContainer;
        }
        catch
        {
          return null;
        }
      }
    }


    /// <summary>
    /// Triggers the FDT to raise the OnErrorMessage of the host.
    /// </summary>
    /// <param name="message"></param>
    public void OnError(string message)
    {
      if (fdtContainer != null)
      {
        try
        {
          // Any failure from the host is swallowed so that reporting an error can never raise a
          // second one; the debug output below still runs.
          DtmEvents.OnErrorMessage(DtmSystemTag, message);
        }
        catch
        { }
      }

      // Output into the Output window of the IDE.
      Debug.WriteLine(DtmSystemTag+":"+message, "OnError");
    }



    /// <summary>
    /// Gets or sets a label to use in order to call the correct method of the pitch system application for representing messages,
    /// supported since AMS 2.1, and PACTW 4.1 SP1 Hotfix, DeviceDTM User's Manual V1.21.
    /// </summary>
    public string SystemGuiLabel
    {
      get { return this.systemGuiLabel; }
      set { this.systemGuiLabel = value; }
    }



    /// <summary>
    /// Gets or sets, if a private dialog should be used.
    /// </summary>
    public bool PrivateDialogEnabled
    {
      get { return this.privateDialogEnabled; }
      set { this.privateDialogEnabled = value; }
    }



    /// <summary>
    /// Shows a message dialog within a .NET-Dialog (MessageBox)
    /// </summary>
    /// <param name="text"></param>
    /// <param name="caption"></param>
    /// <param name="buttons"></param>
    /// <param name="icon"></param>
    /// <param name="defaultButton"></param>
    /// <returns></returns>
    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      return MessageBox.Show(text, caption, buttons, icon, defaultButton);
    }

    /// <summary>
    /// FDT Framework independend message box for the usage within DTMs.
    /// If the PAG's or the PACTware implement the FdtDialog interface, the FDT
    /// stuff will be used, otherwise the local MessageBox method.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="caption"></param>
    /// <param name="buttons"></param>
    /// <param name="icon"></param>
    /// <param name="defaultButton"></param>
    /// <returns></returns>
    public DialogResult FdtMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      string ButtonValue = string.Empty;
      string IconValue = string.Empty;
      string DefaultButton = string.Empty;

      // With a private dialog enabled, the host dialog is never asked and the plain message box is
      // shown directly.
      if (privateDialogEnabled == true)
      {
        return MessageBox.Show(text, caption, buttons, icon, defaultButton);
      }
      else
      {
        // Icons without a host equivalent, including None, fall back to the information type.
        switch (icon)
        {
          case MessageBoxIcon.Stop:
            IconValue = "messageStop";
            break;
          case MessageBoxIcon.Warning:
            IconValue = "messageExclamation";
            break;
          case MessageBoxIcon.Information:
            IconValue = "messageInformation";
            break;
          case MessageBoxIcon.Question:
            IconValue = "messageQuestion";
            break;
          default:
            IconValue = "messageInformation";
            break;
        }

        // Translate Enums into Strings the FdtDialog need
        switch (buttons)
        {
          case MessageBoxButtons.OKCancel:
            ButtonValue = "buttonsOkCancel";
            // OKCancel has only two buttons, so Button3 and any other default fall back to Cancel.
            switch (defaultButton)
            {
              case MessageBoxDefaultButton.Button1:
                DefaultButton = "buttonOk";
                break;
              case MessageBoxDefaultButton.Button2:
                DefaultButton = "buttonCancel";
                break;
              case MessageBoxDefaultButton.Button3:
                DefaultButton = "buttonCancel";
                break;
              default:
                DefaultButton = "buttonCancel";
                break;
            }
            break;
          case MessageBoxButtons.OK:
            ButtonValue = "buttonsOk";
            DefaultButton = "buttonOk";
            break;
          case MessageBoxButtons.YesNo:
            ButtonValue = "buttonsYesNo";
            switch (defaultButton)
            {
              case MessageBoxDefaultButton.Button1:
                DefaultButton = "buttonYes";
                break;
              case MessageBoxDefaultButton.Button2:
                DefaultButton = "buttonNo";
                break;
              case MessageBoxDefaultButton.Button3:
                DefaultButton = "buttonNo";
                break;
              default:
                DefaultButton = "buttonNo";
                break;
            }
            break;
          case MessageBoxButtons.YesNoCancel:
            ButtonValue = "buttonsYesNoCancel";
            switch (defaultButton)
            {
              case MessageBoxDefaultButton.Button1:
                DefaultButton = "buttonYes";
                break;
              case MessageBoxDefaultButton.Button2:
                DefaultButton = "buttonNo";
                break;
              case MessageBoxDefaultButton.Button3:
                DefaultButton = "buttonCancel";
                break;
              default:
                DefaultButton = "buttonCancel";
                break;
            }
            break;
          case MessageBoxButtons.RetryCancel:
            ButtonValue = "buttonsRetryCancel";
            switch (defaultButton)
            {
              case MessageBoxDefaultButton.Button1:
                DefaultButton = "buttonRetry";
                break;
              case MessageBoxDefaultButton.Button2:
                DefaultButton = "buttonCancel";
                break;
              default:
                DefaultButton = "buttonCancel";
                break;
            }
            break;
          // No default button is set for AbortRetryIgnore, so messageDefault is sent as an empty
          // string.
          case MessageBoxButtons.AbortRetryIgnore:
            ButtonValue = "buttonsAbortRetryIgnore";
            break;
          // Any other button set is shown to the host as a single OK button, while the fallback
          // message box below still gets the original buttons.
          default:
            ButtonValue = "buttonsOk";
            DefaultButton = "buttonOk";
            break;
        }

        // The title and text are set through the DOM afterwards rather than concatenated here, so
        // quotes or angle brackets in them are escaped by the XML writer.
        string xmlString = @"<?xml version=""1.0"" ?>";
        xmlString += "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
        xmlString += "<FDTUserMessage messageType=\"" + IconValue + "\" messageButtons=\"" + ButtonValue + "\" messageDefault=\"" + DefaultButton + "\" title=\"title\">";
        xmlString += "     <TextLine fdt:string=\"message\"/>";
        xmlString += "</FDTUserMessage>";
        xmlString += "</FDT>";

        FdtXmlDocument xmlDoc = new FdtXmlDocument(xmlString);
        // The "x" prefix resolves to the default namespace because FdtXmlDocument registers xmlns
        // under "x" when it loads.
        FdtXmlElement el = xmlDoc.SelectSingleElement("x:FDT/x:FDTUserMessage");
        el.SetAttribute("title", caption);

        el = xmlDoc.SelectSingleElement("x:FDT/x:FDTUserMessage/x:TextLine");
        // The prefixed name is used as written; a new attribute keeps the "fdt" prefix with no
        // namespace bound to it.
        el.SetAttribute("fdt:string", text);

        // Show the dialog with FDT stuff
        IFdtDialog fdtDialog = fdtContainer as IFdtDialog;
        // A host without IFdtDialog gets the local message box, so callers always receive a
        // result.
        if (fdtDialog == null)
        {
          return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
        else
        {
          DialogResult result = DialogResult.OK;

          String xmlAnswer;
          try
          {
            xmlAnswer = fdtDialog.UserDialog(dtmSystemTag, xmlDoc.Document.InnerXml);
            // An empty answer, an answer that does not parse, or an exception from the host all
            // fall back to the local message box, so the user is shown the message once more.
            if (xmlAnswer == "")
            {
              return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            }
            xmlDoc.LoadXml(xmlAnswer);
            if (xmlDoc.ParseError != "")
            {
              return MessageBox.Show(text, caption, buttons, icon, defaultButton);
            }
          }
          catch (Exception e)
          {
            Debug.WriteLine("Error in UserDialog:" + e.Message);
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
          }
          el = xmlDoc.SelectSingleElement("x:FDT/x:FDTUserMessage");
          // A reply without FDTUserMessage, or without resultMessage, leaves the result at OK.
          if (el != null)
          {
            String messageString = el.GetAttribute("resultMessage");
            if (messageString != null)
            {
              // String.IsInterned returns the interned instance or null; null and unknown values
              // both reach the default case and give OK.
              switch (String.IsInterned(messageString))
              {
                case "buttonOk":
                  result = DialogResult.OK;
                  break;
                case "buttonAbort":
                  result = DialogResult.Abort;
                  break;
                case "buttonCancel":
                  result = DialogResult.Cancel;
                  break;
                case "buttonYes":
                  result = DialogResult.Yes;
                  break;
                case "buttonNo":
                  result = DialogResult.No;
                  break;
                case "buttonIgnore":
                  result = DialogResult.Ignore;
                  break;
                case "buttonRetry":
                  result = DialogResult.Retry;
                  break;
                default:
                  result = DialogResult.OK;
                  break;
              }
            }
          }
          return result;
        }
      }
    }

    /// <summary>
    /// FDT Framework independend message box for the usage within DTMs.
    /// If the PAG's or the PACTware implement the FdtDialog interface, the FDT
    /// stuff will be used, otherwise the local MessageBox method.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="buttons"></param>
    /// <param name="icon"></param>
    /// <param name="defaultButton"></param>
    /// <returns></returns>
    public DialogResult FdtMessageBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      // The systemGuiLabel is used as the caption; it is null until it has been set.
      return FdtMessageBox(text, systemGuiLabel, buttons, icon, defaultButton);
    }


    /// <summary>
    /// Shows a question message box with the message as message text and the systemGuiLabel
    /// used as message box title.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="buttons"></param>
    /// <param name="defaultButton"></param>
    /// <returns>DialogResult</returns>
    public DialogResult FdtQuestionBox(string text, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
    {
      return FdtMessageBox(text, systemGuiLabel, buttons, MessageBoxIcon.Question, defaultButton);
    }

    /// <summary>
    /// Shows a question message box with the message as message text and the systemGuiLabel
    /// used as message box title.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="buttons"></param>
    /// <returns></returns>
    public DialogResult FdtQuestionBox(string text, MessageBoxButtons buttons)
    {
      return FdtMessageBox(text, systemGuiLabel, buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
    }




    /// <summary>
    /// Shows a simple information message box with the message as message text and the systemGuiLabel
    /// used as message box title.
    /// </summary>
    /// <param name="text"></param>
    public void FdtInfoBox(string text)
    {
      FdtMessageBox(text, systemGuiLabel, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
    }


    /// <summary>
    /// Shows an exclamation message box with the message as message text and the systemGuiLabel
    /// used as message box title.
    /// </summary>
    /// <param name="text"></param>
    public void FdtExclamationBox(string text)
    {
      FdtMessageBox(text, systemGuiLabel, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
    }




    /// <summary>
    /// Supports usage of the ZALVAREN edd language system.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="caption"></param>
    /// <param name="VvoButtons"></param>
    /// <param name="VvoIcon"></param>
    /// <param name="VvoDefaultButton"></param>
    /// <returns></returns>
    public int SystemSpecificMessageBox(string text, string caption, int VvoButtons, int VvoIcon, int VvoDefaultButton)
    {
      MessageBoxButtons Buttons = GetWinFormsButton(VvoButtons);
      MessageBoxIcon Icon = GetWinFormsIcon(VvoIcon);
      MessageBoxDefaultButton DefaultButton = GetWinFormsDefaultButton(VvoDefaultButton);

      DialogResult res = FdtMessageBox(text, caption, Buttons, Icon, DefaultButton);

      // The cast gives the numeric DialogResult value, for example Yes is 6 and No is 7.
      return (int)res;
    }



    /// <summary>
    /// Supports usage of the ZALVAREN edd language system.
    /// </summary>
    /// <param name="VvoButton"></param>
    /// <returns></returns>
    public static MessageBoxButtons GetWinFormsButton(int VvoButton)
    {
      // Values outside 0 to 5 keep the default OK.
      MessageBoxButtons WindowsFormsButton = MessageBoxButtons.OK;
      switch (VvoButton)
      {
        case 0:
          WindowsFormsButton = MessageBoxButtons.OK;
          break;
        case 1:
          WindowsFormsButton = MessageBoxButtons.OKCancel;
          break;
        case 2:
          WindowsFormsButton = MessageBoxButtons.AbortRetryIgnore;
          break;
        case 3:
          WindowsFormsButton = MessageBoxButtons.YesNoCancel;
          break;
        case 4:
          WindowsFormsButton = MessageBoxButtons.YesNo;
          break;
        case 5:
          WindowsFormsButton = MessageBoxButtons.RetryCancel;
          break;
      }

      return WindowsFormsButton;
    }


    /// <summary>
    /// Supports usage of the ZALVAREN edd language system.
    /// </summary>
    /// <param name="VvoIcon"></param>
    /// <returns></returns>
    private MessageBoxIcon GetWinFormsIcon(int VvoIcon)
    {
      // Codes other than 0, 16, 32, 48 and 64 keep Information, while code 0 gives no icon.
      MessageBoxIcon WindowsFormsIcon = MessageBoxIcon.Information;

      switch (VvoIcon)
      {
        case 0:
          WindowsFormsIcon = MessageBoxIcon.None;
          break;
        case 16:
          WindowsFormsIcon = MessageBoxIcon.Stop;
          break;
        case 32:
          WindowsFormsIcon = MessageBoxIcon.Question;
          break;
        case 48:
          WindowsFormsIcon = MessageBoxIcon.Exclamation;
          break;
        case 64:
          WindowsFormsIcon = MessageBoxIcon.Information;
          break;
      }
      return WindowsFormsIcon;
    }

    /// <summary>
    /// Supports usage of the ZALVAREN edd language system.
    /// </summary>
    /// <param name="VvoDefaultButton"></param>
    /// <returns></returns>
    private MessageBoxDefaultButton GetWinFormsDefaultButton(int VvoDefaultButton)
    {
      // Only 0, 256 and 512 are recognized; any other value selects the first button.
      MessageBoxDefaultButton WindowsFormsDefaultButton = MessageBoxDefaultButton.Button1;
      switch (VvoDefaultButton)
      {
        case 0:
          WindowsFormsDefaultButton = MessageBoxDefaultButton.Button1;
          break;
        case 256:
          WindowsFormsDefaultButton = MessageBoxDefaultButton.Button2;
          break;
        case 512:
          WindowsFormsDefaultButton = MessageBoxDefaultButton.Button3;
          break;
      }
      return WindowsFormsDefaultButton;
    }

    /// <summary>
    /// Returns the id of the language used last.
    /// The id is read from the registry and, if present, from the settings file
    /// in the common application data folder of the vendor.
    /// </summary>
    /// <returns>Id of the last used language</returns>
    public static string ReadLastLanguageId(string vendorId)
    {
      // This is the fallback when neither the registry nor the settings file yields a value. The
      // settings file is read second, so a non-empty id in it overrides the registry.
      string language = "1031";
      try
      {
        // try to read last language
        DtmRegistry _myRegistry = new DtmRegistry(vendorId);
        language = _myRegistry.ReadRegValueUser(DtmRegistry.RegPath.VEGADTM2, DtmRegistry.RegValuesUser.language, language);
      }
      catch
      {
      }

      try
      {
        string settingsFilename = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        settingsFilename = Path.Combine(settingsFilename, vendorId);
        settingsFilename = Path.Combine(settingsFilename, "DTM.xml");

        LanguageSettings settings=null;
        if (File.Exists(settingsFilename) == true)
        {
          settings = LanguageSettings.LoadSettings(settingsFilename);
          // An empty LanguageId in the file keeps the value read from the registry.
          if (settings.LanguageId != "") language = settings.LanguageId;
        }
      }
      catch
      {
      }

      return language;
    }


    /// <summary>
    /// Saves the id of the language in use, for later use when starting the DTM.
    /// </summary>
    /// <param name="lanId"></param>
    /// <param name="vendorId"></param>
    public static void WriteLastLanguageId(string lanId, string vendorId)
    {
      // save current language in use
      DtmRegistry _myRegistry = new DtmRegistry(vendorId);
      // This call is outside any try block, so a registry failure throws to the caller and the
      // settings file is then not written.
      _myRegistry.WriteRegValueUser(DtmRegistry.RegPath.VEGADTM2, DtmRegistry.RegValuesUser.language, lanId);

      // always store in settings too, used for preferences switching
      try
      {
        string settingsFilename = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        settingsFilename = Path.Combine(settingsFilename, vendorId);
        settingsFilename = Path.Combine(settingsFilename, "DTM.xml");

        LanguageSettings settings = null;
        // The file is created on first use; any failure while loading or saving is ignored.
        if (File.Exists(settingsFilename) == true) settings = LanguageSettings.LoadSettings(settingsFilename);
        else settings = new LanguageSettings(settingsFilename);

        settings.LanguageId = lanId;
        settings.SaveSettings();
      }
      catch
      {
      }
    }
  }
}
