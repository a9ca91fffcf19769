/*
 * Drives FormSettings through its controls. On load it shows the communication settings and the
 * gateway settings from DPV1.ini. Clicking OK writes the edits back to the
 * ComtestSettingsCommunication object and to the file, and OK stays disabled while a required
 * number field is invalid. Each test runs in its own temporary directory, made current, so the ini
 * file of one test never reaches another.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using ZALVAREN.Comtest;

namespace Comtest.Tests
{
	public class FormSettingsTests : IDisposable
	{
		private readonly string oldDir = Environment.CurrentDirectory;
		/// <summary>
		/// A Guid in the name keeps each test instance's directory unique.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "ComtestSettings" + Guid.NewGuid().ToString("N"));

		public FormSettingsTests()
		{
			// FormSettings reads and writes DPV1.ini in the current directory.
			Directory.CreateDirectory(dir);
			Environment.CurrentDirectory = dir;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = oldDir;
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Searches nested child controls too. Find returns an empty array for an unknown name, so
		/// indexing it throws and fails the test.
		/// </summary>
		private static T Get<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		[Fact]
		public void LoadShowsSettingsAndOkWritesThemAndDpv1Ini()
		{
			File.WriteAllLines("DPV1.ini", new[] { "[slave]", "use_Siemens_Link=1", "Siemens_Link_address=5" });
			ComtestSettingsCommunication settings = new ComtestSettingsCommunication
			{
				ConnectType = "SIO", ComPort = 3, SerialNumber = 12345, HartMasterAddress = 0,
				I2CMode = "async", ForceVVOTunnel = true, RespPollInterval = 2000
			};
			FormSettings form = new FormSettings { CommunicationSettings = settings };
			form.Show();
			Assert.Equal("COM3", Get<ComboBox>(form, "comboBoxCOMPort").Text);
			Assert.Equal("12345", Get<TextBox>(form, "textBoxSerialNumber").Text);
			// 2000 is shown as "2s", the poll interval in seconds.
			Assert.Equal("2s", Get<ComboBox>(form, "comboBoxRespPollInterval").Text);
			Assert.Equal("5", Get<TextBox>(form, "textBoxSiemensLinkAddress").Text);

			Get<RadioButton>(form, "radioButtonUSBConnect").Checked = true;
			Get<TextBox>(form, "textBoxSerialNumber").Text = "777";
			Get<TextBox>(form, "textBoxSiemensLinkAddress").Text = "7";
			Get<Button>(form, "buttonOK").PerformClick();

			Assert.Equal(DialogResult.OK, form.DialogResult);
			// Only the connection type and the serial number change; the other fields keep the
			// values they were loaded with.
			Assert.Equal(("USB", 3, 777, 0, "async", true, 2000),
				(settings.ConnectType, settings.ComPort, settings.SerialNumber, settings.HartMasterAddress,
				 settings.I2CMode, settings.ForceVVOTunnel, settings.RespPollInterval));
			// The ini is rewritten with the new address, and its lines keep their order.
			Assert.Equal(new[] { "[slave]", "use_Siemens_Link=1", "Siemens_Link_address=7" }, File.ReadAllLines("DPV1.ini"));
		}

		[Fact]
		public void OkDisabledWhileRequiredFieldIsEmptyOrNotANumber()
		{
			FormSettings form = new FormSettings { CommunicationSettings = new ComtestSettingsCommunication() };
			form.Show();
			Button ok = Get<Button>(form, "buttonOK");
			Get<RadioButton>(form, "radioButtonSerialNumberNot0").Checked = true;
			Get<TextBox>(form, "textBoxSerialNumber").Text = "";
			// With a serial number required, empty text disables OK until a number is typed.
			Assert.False(ok.Enabled);
			Get<TextBox>(form, "textBoxSerialNumber").Text = "123";
			Assert.True(ok.Enabled);
			Get<RadioButton>(form, "radioButtonUseSiemensLink").Checked = true;
			Get<TextBox>(form, "textBoxSiemensLinkAddress").Text = "x";
			Assert.False(ok.Enabled);
			form.Close();
		}

		[Fact]
		public void OkWithoutGatewayKeepsStoredAddress()
		{
			File.WriteAllLines("DPV1.ini", new[] { "[slave]", "use_Siemens_Link=1", "Siemens_Link_address=5" });
			FormSettings form = new FormSettings { CommunicationSettings = new ComtestSettingsCommunication() };
			form.Show();
			Get<RadioButton>(form, "radioButtonNoSiemensLink").Checked = true;
			Get<Button>(form, "buttonOK").PerformClick();
			IniFile ini = new IniFile("DPV1.ini");
			Assert.Equal("0", ini.Read("use_Siemens_Link", "", "slave"));
			// Switching the gateway off only sets use_Siemens_Link to 0; the stored address 5 is
			// kept.
			Assert.Equal("5", ini.Read("Siemens_Link_address", "", "slave"));
		}
	}
}
