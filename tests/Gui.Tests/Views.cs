using System;
using System.IO;
using System.Windows.Forms;
using FrameStandIn;

namespace Gui.Tests
{
	/// <summary>Finding controls in the screens the tests open, and stepping through an assistant.</summary>
	static class Views
	{
		/// <summary>The control of this name below parent.</summary>
		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		/// <summary>The first control of type T below parent (with this text, if given).</summary>
		public static T First<T>(Control parent, string text = null) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T found = c is T && (text == null || c.Text == text) ? (T)c : First<T>(c, text);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>The edit inside an sg control, where the user types or picks.</summary>
		public static T Inner<T>(Control sgControl) where T : Control
		{
			foreach (Control c in sgControl.Controls) if (c is T) return (T)c;
			return null;
		}

		/// <summary>The assistant MainView shows.</summary>
		public static Control Assistant(Control view)
		{
			return view.Controls.Find("panelAssistent", true)[0].Controls["Assistent"];
		}

		/// <summary>The page the assistant shows.</summary>
		public static Control Page(Control assistant)
		{
			return assistant.Controls.Find("page", true)[0];
		}

		/// <summary>Answers a file dialog with a file and its button (Open, Save). Mono's dialog starts in the
		/// user's Desktop folder and refuses every file while that folder is missing, as on a clean machine.</summary>
		public static void AnswerFileDialog(Form dialog, string file, string button)
		{
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
			foreach (Control c in dialog.Controls) if (c is ComboBox && (c.Text == "" || c.Text.StartsWith("*"))) c.Text = file;
			foreach (Control c in dialog.Controls) if (c is Button && c.Text == button) ((Button)c).PerformClick();
		}

		/// <summary>Sets the DTM's start option SynchronizedMode as dtm.ini would (that file is the machine's, shared by all runs).</summary>
		public static void SynchronizedMode(Jigfdt.Fdt100.IDtm dtm, bool on)
		{
			System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			object bo = dtm.GetType().GetField("bo", flags).GetValue(dtm);
			((ZALVAREN.EddDtmSuite.Runtime.DtmContext)bo.GetType().GetField("context", flags).GetValue(bo)).SpecificFunctionContext.StartOptions.SynchronizedMode = on;
		}

		/// <summary>Shows the page of the tree node with this text; returns the panel that holds it.</summary>
		public static Panel ShowPage(Control view, string node)
		{
			TreeView tree = Find<TreeView>(view, "treeView1");
			foreach (TreeNode n in tree.Nodes) if (n.Text == node) tree.SelectedNode = n;
			return Find<Panel>(view, "panelPage");
		}

		/// <summary>Clicks the page's button with this text.</summary>
		public static void ClickPageButton(Control page, string button)
		{
			Inner<Button>(pageButton(page, button)).PerformClick();
		}

		private static Control pageButton(Control parent, string text)
		{
			foreach (Control c in parent.Controls)
			{
				Control found = c is ZALVAREN.EddDtmSuite.sgControls.sgButton && ((ZALVAREN.EddDtmSuite.sgControls.sgButton)c).ButtonText == text ? c : pageButton(c, text);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>Forward, then wait while the page's job runs.</summary>
		public static void Forward(Control assistant)
		{
			Button fwd = (Button)assistant.Controls.Find("cmdFwd", true)[0];
			fwd.PerformClick();
			Frame.WaitFor(() => fwd.Enabled, 30000);
		}
	}
}
