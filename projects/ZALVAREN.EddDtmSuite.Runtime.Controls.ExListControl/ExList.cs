/*
 * Shows a vertical list of items, each tied by an ID string to at most one page, and displays the
 * page of the selected item either beside the list or directly under that item. Items and pages
 * are added separately and matched only by ID. ShowItems performs all layout and is run on resize,
 * on ShowPageClick from an item, on SelectItem and when ShowPageLeft changes. The shared
 * selectedPage ID decides which item is expanded and which page is made visible, and an item click
 * also raises ItemClick with that item's ID.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl
{
    /// <summary>
    /// Summary description for ExList.
    /// </summary>

    // EventHandler für ItemClick-Event------------------------------------

	public class ExList : System.Windows.Forms.UserControl
	{
		// EventHandlerDeclaration für ItemClick-Event-----------------------

        public delegate void ItemClickEvent(object sender,string itemId);
        public event ItemClickEvent ItemClick;
		
		private System.ComponentModel.Container components = null;

		private ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.Items listItems;
		public ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.Items pageItems;
		private string selectedPage;
		/// <summary>
		/// Extra height added to a page when its MinimalHeight does not fit the space beside the
		/// list.
		/// </summary>
		private int cornerSize=8;
		private bool showPageLeft;
		private int listWidth;
		private int listHeight;
		private bool dynamicListWidth;

		public String SelectedPageId
		{
			get
			{
				return this.selectedPage;
			}
		}

		public ExList()
		{
			InitializeComponent();
			listItems=new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.Items();
			pageItems=new ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.Items();
			// No page is selected until an item click or SelectItem stores an item ID here.
			this.selectedPage="";
			this.showPageLeft=false;
			this.listWidth=300;
			// Fixed height in pixels given to every item row by ShowItems.
			this.listHeight=31;
			this.dynamicListWidth=false;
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

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// ExList
			// 
			this.Name = "ExList";
			this.Size = new System.Drawing.Size(336, 294);
			this.Resize += new System.EventHandler(this.ExList_Resize);

		}

		public bool ShowPageLeft
		{
			get
			{
				return this.showPageLeft;
			}
			set
			{
				if(this.showPageLeft!=value)
				{
					this.showPageLeft=value;
					this.ShowItems();
				}
			}
		}

		/// <summary>
		/// The setter does not re-layout, so a new width only takes effect on the next ShowItems
		/// call.
		/// </summary>
		public int ListWidth
		{
			get
			{
				return this.listWidth;
			}
			set
			{
				this.listWidth=value;
			}
		}

		public bool DynamicListWidth
		{
			get
			{
				return this.dynamicListWidth;
			}
			set
			{
				this.dynamicListWidth=value;
			}
		}

		/// <summary>
		/// The expand icon is only switched on if an item with this ID already exists, and AddItem
		/// resets it to false, so items must be added before their pages for the icon to show.
		/// </summary>
		public void AddPage(ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.Page.ExListPageBase newpage, string id)
		{
			newpage.ID=id;
			pageItems.Add(newpage);
			this.Controls.Add(newpage);

			// check if any listItem exists zu set showExpandIcon=true
			List.ExListItemBase item=this.listItems.GetItemByID(id);
			if(item!=null)
				item.ShowExpandIcon=true;
		}

		public void AddItem(ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.ExListItemBase newItem, string id)
		{
			newItem.ID=id;
			this.listItems.Add(newItem);
			this.Controls.Add(newItem);
			newItem.ShowPageClick+=new EventHandler(this.ExListItem_ShowPageClick);
			newItem.ShowExpandIcon=false;
		}

		public List.ExListItemBase GetListItem(string id)
		{
			return this.listItems.GetItemByID(id);
		}

		public void ClearItems() 
		{
			// Each item and page is hidden and detached from Controls before the collections are
			// emptied; selectedPage keeps its old ID.
			foreach(List.ExListItemBase item in this.listItems) 
			{
				item.Visible=false;
				this.Controls.Remove(item);
			}
			this.listItems.Clear();

			foreach(Page.ExListPageBase item in this.pageItems) 
			{
				item.Visible=false;
				this.Controls.Remove(item);
			}
			this.pageItems.Clear();
		}

		public void ShowItems()
		{
			int top=0;
			int i=0;
			int pageHeight;
			int w=this.listWidth;
			// Half the control width, clamped to at least listWidth and at most 350; for example
			// Width 600 with listWidth 200 gives 300, and Width 900 gives 350.
			if(this.dynamicListWidth)
			{
				w=this.Width/2;
				if(w<this.listWidth) w=this.listWidth;
				if(w>350) w=350;
			}
			if(pageItems!=null)
			{
				// All pages are hidden first so that only the selected page ends up visible.
				foreach(Page.ExListPageBase item in this.pageItems)
					item.Visible=false;
			}

			// Height of the whole item column minus 2, for example 4 items × 31 − 2 = 122.
			pageHeight=this.listHeight*this.listItems.Count-2;

			foreach(List.ExListItemBase item in this.listItems)
			{
				// position the item
				item.Height=this.listHeight;
				item.Left=0;
				item.Top=top;
				top+=item.Height;
				item.Width=w;
				item.StandardWith=w;
				item.Visible=true;

				// set the page info to the corresponding item
				if(item.ID==this.selectedPage)
				{
					item.Expanded=true;
					Page.ExListPageBase page=pageItems.GetItemByID(this.selectedPage);
					if(page!=null)
					{
						// The page spans the full width under its item, and later items are pushed
						// down by the page height.
						if(showPageLeft)
						{
							page.Width=this.Width;
							page.Left=0;
							page.Top=top;
							top+=page.Height;
						}
						else
						{				
							// The page fills the space right of the list from y=2, normally
							// pageHeight−4 tall (118 in the example above), or
							// MinimalHeight+cornerSize if that is larger. DrawInfo receives the
							// item's vertical span and whether the page overflows.
							page.Width=this.Width-item.Width-item.Left;
							page.Left=item.Left+item.Width;
							page.Top=2;
							int height=pageHeight-4;
							if(page.MinimalHeight > height)
							{	
								page.Height=page.MinimalHeight+cornerSize;
								page.DrawInfo(item.Top, item.Top+item.Height-6, true);
							}	
							else
							{
								page.Height=height;
								page.DrawInfo(item.Top, item.Top+item.Height-6, false);
							}
							item.Width=w;
						}
						page.Visible=true;
					}
				}
				else
				{
					item.Expanded=false;
				}
				i++;
			}
		}

		public int MinimalHeight
		{
			get
			{
				// The result is the item column minus 5 or the tallest page's MinimalHeight,
				// whichever is larger.
				int height=this.listHeight*this.listItems.Count-5;
				foreach(Page.ExListPageBase item in this.pageItems)
					if(item.MinimalHeight>height)
						height=item.MinimalHeight;
				return height;
			}
		}

		private void ExListItem_ShowPageClick(object sender, EventArgs e)
		{
			// this item has been clicked: show its page
			ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.ExListItemBase item=(ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.ExListItemBase)sender;
            // Layout is redone only when the selection changes, but ItemClick is raised even when
            // the same item is clicked again.
            if (this.selectedPage != item.ID)
			{
				this.selectedPage = item.ID;
				ShowItems();
			}
			if(this.ItemClick!=null)
				this.ItemClick(sender,item.ID);
		}

		public void SelectItem(int index)
		{
			// Out-of-range indexes are ignored, and this path raises no ItemClick.
			if(index>=0 && index<this.listItems.Count)
			{
				ZALVAREN.EddDtmSuite.Runtime.Controls.ExListControl.List.ExListItemBase item=this.listItems[index];
				this.selectedPage=item.ID;
				ShowItems();
			}
		}

		private void ExList_Resize(object sender, System.EventArgs e)
		{
			ShowItems();
		}
	}
}
