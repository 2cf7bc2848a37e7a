/*
 * Shows a data source's controls one page at a time in a flow panel. A footer with previous, page
 * combo and next controls appears only when there are more items than fit on one page. Every page
 * change goes through the combo: the buttons and the source's Changed event only rebuild the page
 * list or move SelectedIndex, and the combo's SelectedIndexChanged handler calls ShowPage to fill
 * the flow panel. ResetPages returns to page 1 after a size or direction change, while
 * RefreshPages keeps the current 1-based page, clamped to the new page count.
 */
using App;
using App.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace Dialogs
{
	// PageNavigator
	///////////////////////////////////////////////////////////////////
	//
	//	Represents ui that lays out controls and pages through them
	//
	internal class PageNavigator : Control
	{
		private const int FooterHeight = 50;

		private const int ContentMargin = 20;

		private const int ButtonHeight = 32;

		private const int ButtonWidth = 100;

		private const int ComboWidth = 100;

		private const string ButtonBackColor = "#F5F5F5";

		private const string ButtonForeColor = "#000000";

		private Panel contentPanel;

		private Panel footerPanel;

		private FlowLayoutPanel flowPanel;

		private IconButton nextButton;

		private IconButton previousButton;

		private ComboBox pageCombo;

		private Panel navigationPanel;

		private DataSourceBase dataSource = null;

		private Font font = new Font(StringTable.GetString25(), 12F, FontStyle.Regular);

		private int pageSize = 10;

		private int currentPage = 0;

		private string itemPrefix = StringTable.GetDefaultItemPrefix();

		private FlowDirection direction = FlowDirection.TopDown;

		public DataSourceBase DataSource
		{
			get
			{
				return this.dataSource;
			}
			set
			{
				// This only subscribes: the pages are rebuilt when the source raises Changed or
				// when PageSize or Direction changes, not by this assignment.
				this.dataSource = value;
				if (this.dataSource != null)
				{
					this.dataSource.Changed += this.OnDataSourceChanged;
				}
			}
		}

		public int PageSize
		{
			get
			{
				return this.pageSize;
			}
			set
			{
				// A zero or negative size throws, and a valid size restarts at page 1.
				if (value < 1)
				{
					throw new Exception(StringTable.GetInvalidPageSizeText());
				}
				this.pageSize = value;
				this.ResetPages();
			}
		}

		private int CurrentPage
		{
			get
			{
				return this.currentPage;
			}
		}

		public string ItemPrefix
		{
			get
			{
				return this.itemPrefix;
			}
			set
			{
				this.itemPrefix = value;
			}
		}

		private int itemSpacing = -1;

		/// <summary>
		/// The gap between items: each item shown gets half of it as its margin on every side.
		/// While it is unset (negative) items keep their own margins. It applies from the next page
		/// shown.
		/// </summary>
		public int ItemSpacing
		{
			get
			{
				return this.itemSpacing;
			}
			set
			{
				this.itemSpacing = value;
			}
		}

		public FlowDirection Direction
		{
			get
			{
				return this.direction;
			}
			set
			{
				if (this.direction == value)
				{
					return;
				}
				this.direction = value;
				this.flowPanel.FlowDirection = value;
				this.ResetPages();
			}
		}

		public PageNavigator()
		{
			this.InitializeComponents();
		}

		private void InitializeComponents()
		{
			this.contentPanel = new Panel
			{
				Top = 0,
				Left = 0,
				AutoScroll = true
			};
			this.footerPanel = new Panel
			{
				Left = 0,
				Height = 50
			};
			this.flowPanel = new FlowLayoutPanel
			{
				Top = 20,
				Left = 20,
				FlowDirection = this.direction,
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink
			};
			this.contentPanel.Controls.Add(this.flowPanel);
			this.previousButton = this.CreateNavButton(StringTable.GetPreviousText());
			this.nextButton = this.CreateNavButton(StringTable.GetNextText());
			this.pageCombo = new ComboBox
			{
				Width = 100,
				Font = this.font,
				DropDownStyle = ComboBoxStyle.DropDownList,
				Margin = new Padding(4, 6, 4, 0),
				Cursor = Cursors.Hand,
				Left = 6,
				Top = 2
			};
			this.navigationPanel = new Panel
			{
				Padding = new Padding(0),
				Visible = false
			};
			this.navigationPanel.Controls.Add(this.previousButton);
			this.navigationPanel.Controls.Add(this.pageCombo);
			this.navigationPanel.Controls.Add(this.nextButton);
			ControlLayoutHelpers.ArrangeChildrenHorizontally(this.navigationPanel, true);
			// The width and height come from nextButton's right and bottom edges plus 6 and 2,
			// after the helper has placed the children.
			this.navigationPanel.Width = this.nextButton.Right + 6;
			this.navigationPanel.Height = this.nextButton.Bottom + 2;
			this.footerPanel.Controls.Add(this.navigationPanel);
			this.contentPanel.Resize += this.OnContentResize;
			this.pageCombo.SelectedIndexChanged += this.OnPageComboChanged;
			this.previousButton.Click += this.OnPreviousClick;
			this.nextButton.Click += this.OnNextClick;
			this.footerPanel.Resize += this.OnFooterResize;
			base.Controls.Add(this.contentPanel);
			base.Controls.Add(this.footerPanel);
			this.ResetPages();
		}

		private void FitItemWidths()
		{
			if (this.direction != FlowDirection.TopDown)
			{
				return;
			}
			int maxWidth = this.flowPanel.MaximumSize.Width;
			int padding = this.flowPanel.Padding.Left + this.flowPanel.Padding.Right;
			foreach (Control control in this.flowPanel.Controls)
			{
				// Stretches each item to the flow panel's width limit; with a MaximumSize.Width of
				// 560, margins of 5 and 5 and no padding, an item becomes 560-10-0-2 = 548 wide.
				// Items are stretched only in the top-down direction.
				control.Width = maxWidth - control.Margin.Left - control.Margin.Right - padding - 2;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			this.UpdateLayout();
			base.OnResize(e);
		}

		private void UpdateLayout()
		{
			int width = base.ClientRectangle.Width;
			int height = base.ClientRectangle.Height;
			// A client area that is too small leaves the panels as they are.
			if (width < 10 || height <= 50)
			{
				return;
			}
			// The footer shows only when the items exceed one page. A 400-high control with 25
			// items and a page size of 10 gets a 350-high content panel with the footer at 350,
			// while 8 items give a 380-high content panel and a hidden footer.
			if (((this.dataSource != null) ? this.dataSource.GetCount() : 0) > this.pageSize)
			{
				this.contentPanel.Height = height - 50;
				this.footerPanel.Top = height - this.footerPanel.Height;
				this.footerPanel.Visible = true;
			}
			else
			{
				this.contentPanel.Height = height - 20;
				this.footerPanel.Top = height - this.footerPanel.Height;
				this.footerPanel.Visible = false;
			}
			this.contentPanel.Width = width;
			this.footerPanel.Width = width;
		}

		private IconButton CreateNavButton(string text)
		{
			return new IconButton
			{
				Height = 32,
				CornerRadius = 16,
				Width = 100,
				Text = text,
				FillColor = ColorTranslator.FromHtml(StringTable.GetButtonBackColorHex()),
				Font = this.font,
				ForeColor = ColorTranslator.FromHtml(StringTable.GetButtonForeColorHex()),
				Cursor = Cursors.Hand,
				Left = 6,
				Top = 2
			};
		}

		private void RefreshPages()
		{
			this.UpdateLayout();
			this.flowPanel.Controls.Clear();
			if (this.dataSource == null)
			{
				return;
			}
			this.pageCombo.Items.Clear();
			int pageCount = this.GetPageCount();
			string[] pageNames = new string[pageCount];
			for (int i = 0; i < pageCount; i++)
			{
				pageNames[i] = this.itemPrefix + StringTable.GetString49() + (i + 1).ToString();
			}
			this.pageCombo.Items.AddRange(pageNames);
			// Keeps the current page but clamps it: on page 3 of 25 items at size 10, a source
			// shrinking to 15 items gives 2 pages, so the view moves to page 2. With no pages the
			// result is 0, so nothing is selected.
			this.currentPage = Math.Min(Math.Max(1, this.currentPage), pageCount);
			if (this.currentPage > 0)
			{
				// Assigning the index raises SelectedIndexChanged, and that handler shows the
				// page.
				this.pageCombo.SelectedIndex = this.currentPage - 1;
			}
		}

		private void ResetPages()
		{
			this.flowPanel.Controls.Clear();
			this.UpdateLayout();
			if (this.dataSource == null)
			{
				return;
			}
			// Unlike RefreshPages, this always starts again from page 1.
			this.currentPage = 0;
			this.pageCombo.Items.Clear();
			int pageCount = this.GetPageCount();
			string[] pageNames = new string[pageCount];
			for (int i = 0; i < pageCount; i++)
			{
				pageNames[i] = this.itemPrefix + StringTable.GetString49() + (i + 1).ToString();
			}
			this.pageCombo.Items.AddRange(pageNames);
			if (pageCount > 0)
			{
				this.pageCombo.SelectedIndex = 0;
			}
		}

		public int GetPageCount()
		{
			// Requires a source to be set; 25 items at size 10 give ceiling(2.5) = 3 pages.
			int count = this.dataSource.GetCount();
			if (count == 0)
			{
				return 0;
			}
			return (int)Math.Ceiling((double)((float)count / (float)this.pageSize));
		}

		private void ShowSelectedPage()
		{
			if (this.pageCombo.Items.Count == 0)
			{
				this.flowPanel.Controls.Clear();
				return;
			}
			this.ShowPage(this.pageCombo.SelectedIndex + 1);
		}

		private void ShowPage(int page)
		{
			this.flowPanel.Controls.Clear();
			if (this.dataSource == null)
			{
				return;
			}
			this.currentPage = page;
			int count = this.dataSource.GetCount();
			// nextButton's parent is the navigation panel, which stays hidden while the source is
			// empty.
			this.nextButton.Parent.Visible = (count > 0);
			if (count == 0)
			{
				return;
			}
			// Page 3 at size 10 starts at index 20, and with 25 items itemCount is min(10, 5) = 5.
			int firstIndex = (this.currentPage - 1) * this.pageSize;
			int pageCount = this.GetPageCount();
			this.previousButton.Visible = (this.currentPage > 1);
			this.nextButton.Visible = (this.currentPage < pageCount);
			this.pageCombo.Visible = (pageCount > 1);
			// A page beyond the count shows nothing but keeps the button states that were just
			// set.
			if (this.currentPage > pageCount)
			{
				return;
			}
			int itemCount = Math.Min(this.pageSize, count - firstIndex);
			Control[] items = new Control[itemCount];
			for (int i = 0; i < itemCount; i++)
			{
				// Items are requested from the source each time the page is shown, and a set
				// spacing overrides the margin that the source gave each item.
				items[i] = this.dataSource.GetItem(i + firstIndex);
				if (this.itemSpacing >= 0)
				{
					items[i].Margin = new Padding(this.itemSpacing / 2);
				}
			}
			this.flowPanel.Controls.AddRange(items);
			this.FitItemWidths();
		}

		private void OnDataSourceChanged(DataSourceBase source)
		{
			this.RefreshPages();
		}

		private void OnContentResize(object sender, EventArgs e)
		{
			// Clearing the minimum first lets the new maximum be set below the old minimum. Both
			// are then pinned to the content width less the 20-pixel left offset on each side, so
			// a 600-wide content panel fixes the flow panel at 560. A height of 0 leaves the
			// height unbounded.
			this.flowPanel.MinimumSize = new Size(0, 0);
			this.flowPanel.MaximumSize = new Size(this.contentPanel.Width - this.flowPanel.Left * 2, 0);
			this.flowPanel.MinimumSize = new Size(this.contentPanel.Width - this.flowPanel.Left * 2, 0);
		}

		private void OnPageComboChanged(object sender, EventArgs e)
		{
			this.ShowSelectedPage();
		}

		private void OnPreviousClick(object sender, EventArgs e)
		{
			// The buttons only move the combo selection, and the combo's change handler shows the
			// page.
			if (this.pageCombo.SelectedIndex > 0)
			{
				this.pageCombo.SelectedIndex--;
			}
		}

		private void OnNextClick(object sender, EventArgs e)
		{
			if (this.pageCombo.SelectedIndex < this.pageCombo.Items.Count - 1)
			{
				this.pageCombo.SelectedIndex++;
			}
		}

		private void OnFooterResize(object sender, EventArgs e)
		{
			int width = this.footerPanel.Width;
			int height = this.footerPanel.Height;
			// Centres the navigation panel: a 600-wide footer and a 220-wide panel give Left 190.
			this.navigationPanel.Left = (width - this.navigationPanel.Width) / 2;
			this.navigationPanel.Top = (height - this.navigationPanel.Height) / 2;
		}
	}
}
