/*
 * Presents a choice among texts, each added with an integer id, as a drop-down-only ComboBox
 * beside the base label. A StringDictionary keyed by the id's string form maps ids to texts, while
 * the combo box holds the same texts as items; Add and Clear keep the two in step. The selection
 * is tracked as text in currentValue, and CurrentValueId finds an id by searching the dictionary
 * for that text. Changes made by the user raise ValueChanged; assignments through either
 * CurrentValue property do not.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.sgControls
{
	/// <summary>
	/// Summary description for sgDropdownList.
	/// </summary>
	public class sgDropdownList : ZALVAREN.EddDtmSuite.sgControls.sgBaseControl
	{
		private StringDictionary myValues;
		private string currentValue;
		
		private System.Windows.Forms.ComboBox dropdownList;
		private EditSize		editSize;
		private bool sorted;
		private System.EventHandler selectionChanged;

		#region Construction and destruction

		public sgDropdownList()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			myValues = new StringDictionary();
			
			// default
			this.EditSize		 = EditSize.Normal;

			this.Sorted = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		public void Add(int id, string val)
		{		
			// The entry goes into the dictionary first, so a repeated id throws before the combo
			// box gains the item.
			myValues.Add(id.ToString(), val);
			dropdownList.Items.Add(val);
		}

		public void Clear()
		{
			myValues.Clear();
			dropdownList.Items.Clear();
		}

		public string CurrentValue
		{
			get
			{
				return currentValue;
			}
			set
			{	
				// The text is stored even when no item matches it, so the getter returns what was
				// assigned.
				currentValue = value;
				// deactivate delegate before textbox
				dropdownList.SelectedIndexChanged -= new EventHandler(MySelectionChanged);
				dropdownList.SelectedItem = currentValue;
				// activate delegate
				dropdownList.SelectedIndexChanged += new EventHandler(MySelectionChanged);
			}
		}

		public int CurrentValueId
		{
			get
			{
				foreach(DictionaryEntry pair in myValues)
				{
					// Linear search from text to id; with repeated texts the first match in
					// dictionary order wins, and no match, such as an empty selection, yields -1.
					if (pair.Value as string == this.CurrentValue )
						return System.Int32.Parse(pair.Key as string);
				}				

				// not a valid index id
				return -1;
			}
			set
			{	
				foreach(DictionaryEntry pair in myValues)
				{
					// Ids are compared as strings; e.g. after Add(3, "High"), setting 3 selects
					// "High", while an unknown id leaves both the selection and currentValue
					// unchanged.
					if (pair.Key as string == value.ToString() )
					{
						// deactivate delegate before textbox
						dropdownList.SelectedIndexChanged -= new EventHandler(MySelectionChanged);
						dropdownList.SelectedItem = pair.Value;
						currentValue = (string)pair.Value;
						// activate delegate
						dropdownList.SelectedIndexChanged += new EventHandler(MySelectionChanged);
						break;
					}
				}
			}
		}

		public EditSize EditSize
		{
			set
			{
				editSize = value;
			}
			get
			{
				return editSize;
			}
		}

		public bool Sorted
		{
			get
			{
				return sorted;
			}
			set
			{
				sorted = value;
				// Sorting reorders the combo box's items but not the dictionary, which stays
				// correct because lookups go by text, not by index.
				if(dropdownList != null)
					dropdownList.Sorted = sorted;
			}
		}


		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.Name = "sgDropdownList";
			this.Size = new System.Drawing.Size(168, 24);
		}

		protected override void CreateAdditionalControls()
		{
			base.CreateAdditionalControls();

			dropdownList = new ComboBox();
			dropdownList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			dropdownList.Sorted = sorted;
			dropdownList.SelectedIndexChanged += new EventHandler(MySelectionChanged);
			Controls.Add(dropdownList);	
			
			statePicture = new PictureBox();
			statePicture.SizeMode = PictureBoxSizeMode.StretchImage;
			statePicture.BackColor = Color.Transparent;
			Controls.Add(statePicture);	

			Name = "sgDropdownList";
			Paint += new System.Windows.Forms.PaintEventHandler(this.DrawHorizontalHelpLine);

		}
		#endregion

		public override void RecalcLayout()
		{
			base.RecalcLayout();
			
			switch(this.EditSize)
			{
				case EditSize.Small:
					SetControlPosition(dropdownList, 5, 10);
					break;
				case EditSize.Normal:
					SetControlPosition(dropdownList, 5, 11);
					break;
				case EditSize.Large:
					SetControlPosition(dropdownList, 5, 12);
					break;
			}

			this.Refresh();
		}

		/// <summary>
		/// Uses the combo box's displayed text, the same string that was passed to Add for the
		/// chosen item.
		/// </summary>
		private void MySelectionChanged(object sender, EventArgs e)
		{
			// back-up input value;
			currentValue = dropdownList.Text;

			// call delegate for value-changed-event
			if(selectionChanged != null)
				selectionChanged(this, e);
		}

		/// <summary>
		/// dropdown list value changed 
		/// </summary>
		public event System.EventHandler ValueChanged
		{
			add
			{
				selectionChanged += value;
			}
			remove
			{
				selectionChanged -= value;
			}
		}

	}
}
