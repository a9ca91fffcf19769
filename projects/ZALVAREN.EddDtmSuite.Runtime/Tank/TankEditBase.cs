using System.Drawing;
using System.Windows.Forms;
using ZALVAREN.EddDtmSuite.Runtime.GUI;
using ZALVAREN.EddDtmSuite.Runtime.Text;
using ZALVAREN.EddDtmSuite.sgControls;

namespace ZALVAREN.EddDtmSuite.Runtime.Tank
{
	/// <summary>
	/// Base of the tank editor pages: holds the edited tank and the step, and raises the page events.
	/// </summary>
	public class TankEditBase : UserControl, IEditPage
	{
		public delegate void OnChangedEventHandler(object sender);
		public delegate void OnActionEventHandler(object sender, string action);
		public delegate void OnValidationEventHandler(object sender, bool valid);

		public event OnChangedEventHandler OnChanged;
		public event OnActionEventHandler OnAction;
		public event OnValidationEventHandler OnValidation;

		protected TankDefinitionBase tank;
		protected AssiStep step;
		protected string picturePath = "";
		protected TextProvider dictionary;
		protected string label = "";
		protected string highlight = "";

		/// <summary>Set by the host before Initialize; pages then offer SI units only.</summary>
		public bool OnlySIUnitsAllowed;

		public void Initialize(LinCurveDefinition tank, AssiStep step, string picturePath, TextProvider dictionary)
		{
			this.tank = tank as TankDefinitionBase;
			this.step = step;
			this.picturePath = picturePath;
			this.dictionary = dictionary;
			AddInitialization();
			SetMenu();
		}

		public LinCurveDefinition GetData()
		{
			return tank;
		}

		public string Highlight { get { return highlight; } }

		public string Label { get { return label; } }

		/// <summary>Fills the page from tank, step and dictionary.</summary>
		protected virtual void AddInitialization()
		{
		}

		/// <summary>Asks the host for the menu the page needs; the standard tank menu by default.</summary>
		protected virtual void SetMenu()
		{
			SendOnAction(this, "StandardMenu");
		}

		/// <summary>Detail picture of the page; by default the page as drawn.</summary>
		public virtual Bitmap GetBitmap()
		{
			Bitmap bmp = new Bitmap(System.Math.Max(Width, 1), System.Math.Max(Height, 1));
			DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
			return bmp;
		}

		public virtual Bitmap GetBitmap(int width, int height)
		{
			using (Bitmap bmp = GetBitmap())
				return new Bitmap(bmp, width, height);
		}

		/// <summary>Marks the box invalid when the tank's last validation reported an error for the value in its Tag.</summary>
		protected bool setErrorStatus(sgTextBox box)
		{
			ErrorMessage error = tank.GetError(box.Tag as string);
			box.State = error == null ? State.Normal : State.InvalidModified;
			box.ToolTipStatus = error == null ? "" : error.MessageText;
			return error == null;
		}

		protected void SendOnChanged()
		{
			if (OnChanged != null)
				OnChanged(this);
		}

		protected void SendOnAction(object sender, string action)
		{
			if (OnAction != null)
				OnAction(sender, action);
		}

		protected void sendOnValidation(bool valid)
		{
			if (OnValidation != null)
				OnValidation(this, valid);
		}
	}
}
