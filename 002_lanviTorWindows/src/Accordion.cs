/*
 * Hosts AccordionTab controls in a scrolling panel, stacking them top to bottom with a one-pixel
 * gap, and tracks either one selected tab or one selected item. The nested AccordionTabCollection
 * is a view over the panel's Controls collection. Each edit goes straight to Controls, hooks or
 * unhooks the tab's ItemClicked, then calls Refresh to lay the tabs out again. Refresh recomputes
 * every tab's position from the current scroll offset. BeginUpdate and EndUpdate suppress it so
 * that a batch of edits costs one layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using lanviTor.Infrastructure.Annotations;
using lanviTor.Windows.Properties;

namespace lanviTor.Windows
{
	/// <summary>
	/// A collection of AccordionTabs.
	/// </summary>
	public class Accordion : Panel
	{
		#region Constants

		public const string DRAG_DROP_DATA_FORMAT = "fSAccordionItem";

		private const string CATEGORY_ACCORDION = "Accordion";

		private const int TAB_PADDING = 1;

		private static readonly Font DEFAULT_TITLE_FONT = SystemFonts.SmallCaptionFont;
		private static readonly Color DEFAULT_TITLE_BACK_COLOR = SystemColors.ControlLight;
		private static readonly Color DEFAULT_TITLE_FORE_COLOR = SystemColors.WindowText;

		private const int DEFAULT_TITLE_IMAGE_HORIZONTAL_MARGIN = 2;

		private static readonly Size DEFAULT_ITEM_IMAGE_SIZE = new Size(16, 16);
		private static readonly Color DEFAULT_BACK_COLOR = SystemColors.Window;
		private static readonly Color DEFAULT_ITEM_FORE_COLOR = SystemColors.WindowText;
		private static readonly Color DEFAULT_ITEM_MOUSE_OVER_COLOR = SystemColors.Info;

		private const int DEFAULT_ITEM_IMAGE_HORIZONTAL_MARGIN = 5;
		private const int DEFAULT_ITEM_HEIGHT = 20;

		private static readonly Font DEFAULT_ITEM_FONT = SystemFonts.DefaultFont;

		/// <summary>
		/// DefaultValue attributes need compile-time constants, so these strings name the same
		/// system colors and size as the readonly fields above; change both sets together or the
		/// designer will persist or drop the wrong values.
		/// </summary>
		private const string DEFAULT_TITLE_BACK_COLOR_STRING = "ControlLight";
		private const string DEFAULT_ITEM_IMAGE_SIZE_STRING = "16, 16";
		private const string DEFAULT_BACK_COLOR_STRING = "Window";
		private const string DEFAULT_TITLE_FORE_COLOR_STRING = "WindowText";
		private const string DEFAULT_ITEM_FORE_COLOR_STRING = "WindowText";
		private const string DEFAULT_ITEM_MOUSE_OVER_COLOR_STRING = "Info";
		#endregion

		#region Events

		/// <summary>
		/// When a tab is added, it subscribes the handlers attached here at that moment, so
		/// handlers must be attached before tabs are added to be forwarded.
		/// </summary>
		public event EventHandler<AccordionItemEventArgs> ItemClicked;

		#endregion

		#region Properties

		/// <summary>
		/// Tabs is not stored separately: reads and writes go through the panel's Controls, so
		/// Controls must hold only AccordionTab instances, or enumeration and indexing throw
		/// InvalidCastException.
		/// </summary>
		[NotNull]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AccordionTabCollection Tabs { get; private set; }

		private AccordionTab selectedTab;

		[CanBeNull]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AccordionTab SelectedTab
		{
			get { return selectedTab; }
			// Setting a tab clears SelectedItem, so at most one of the two selections is non-null
			// at any time.
			set
			{
				selectedTab = value;
				selectedItem = null;
				Refresh();
			}
		}

		private AccordionItem selectedItem;

		[CanBeNull]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AccordionItem SelectedItem
		{
			get { return selectedItem; }
			// This mirrors SelectedTab: choosing an item clears the selected tab before the
			// relayout.
			set
			{
				selectedItem = value;
				selectedTab = null;
				Refresh();
			}
		}

		[DefaultValue(DEFAULT_TITLE_IMAGE_HORIZONTAL_MARGIN)]
		[Category(CATEGORY_ACCORDION)]
		public int DefaultTitleImageHorizontalMargin { get; set; }

		/// <summary>
		/// Fonts carry no DefaultValue attribute; ShouldSerializeDefaultTitleFont tells the
		/// designer when to persist this value instead.
		/// </summary>
		[Category(CATEGORY_ACCORDION)]
		public Font DefaultTitleFont { get; set; }

		[DefaultValue(typeof(Color), DEFAULT_TITLE_BACK_COLOR_STRING)]
		[Category(CATEGORY_ACCORDION)]
		public Color DefaultTitleBackColor { get; set; }

		[Category(CATEGORY_ACCORDION)]
		[DefaultValue(typeof(Color), DEFAULT_TITLE_FORE_COLOR_STRING)]
		public Color DefaultTitleForeColor { get; set; }

		[DefaultValue(DEFAULT_ITEM_HEIGHT)]
		[Category(CATEGORY_ACCORDION)]
		public int DefaultItemHeight { get; set; }

		[DefaultValue(typeof(Size), DEFAULT_ITEM_IMAGE_SIZE_STRING)]
		[Category(CATEGORY_ACCORDION)]
		public Size DefaultItemImageSize { get; set; }

		[Category(CATEGORY_ACCORDION)]
		[DefaultValue(DEFAULT_ITEM_IMAGE_HORIZONTAL_MARGIN)]
		public int DefaultItemImageHorizontalMargin { get; set; }

		[Category(CATEGORY_ACCORDION)]
		public Font DefaultItemFont { get; set; }

		[DefaultValue(typeof(Color), DEFAULT_ITEM_FORE_COLOR_STRING)]
		[Category(CATEGORY_ACCORDION)]
		public Color DefaultItemForeColor { get; set; }

		[Category(CATEGORY_ACCORDION)]
		[DefaultValue(typeof(Color), DEFAULT_ITEM_MOUSE_OVER_COLOR_STRING)]
		public Color DefaultItemMouseOverColor { get; set; }

		[Browsable(false)]
		[CanBeNull]
		public Image TabExpandedImage { get; private set; }

		[Browsable(false)]
		[CanBeNull]
		public Image TabCollapsedImage { get; private set; }

		/// <summary>
		/// BackColor is overridden only to attach a DefaultValue matching the Window color the
		/// constructor assigns.
		/// </summary>
		[DefaultValue(typeof(Color), DEFAULT_BACK_COLOR_STRING)]
		public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		/// <summary>
		/// AutoScroll is overridden only so its designer default matches the true value set in the
		/// constructor.
		/// </summary>
		[DefaultValue(true)]
		public override bool AutoScroll
		{
			get { return base.AutoScroll; }
			set { base.AutoScroll = value; }
		}
		#endregion

		#region Constructor/Destructor
		public Accordion()
		{
			Tabs = new AccordionTabCollection(this);
			// AutoScroll is on so that tabs taller than the panel can be scrolled; Refresh offsets
			// them by AutoScrollPosition.
			AutoScroll = true;
			BackColor = DEFAULT_BACK_COLOR;

			DefaultTitleImageHorizontalMargin = DEFAULT_TITLE_IMAGE_HORIZONTAL_MARGIN;
			DefaultTitleBackColor = DEFAULT_TITLE_BACK_COLOR;
			DefaultTitleFont = DEFAULT_TITLE_FONT;
			DefaultTitleForeColor = DEFAULT_TITLE_FORE_COLOR;

			DefaultItemHeight = DEFAULT_ITEM_HEIGHT;
			DefaultItemImageSize = DEFAULT_ITEM_IMAGE_SIZE;
			DefaultItemImageHorizontalMargin = DEFAULT_ITEM_IMAGE_HORIZONTAL_MARGIN;
			DefaultItemFont = DEFAULT_ITEM_FONT;
			DefaultItemForeColor = DEFAULT_ITEM_FORE_COLOR;
			DefaultItemMouseOverColor = DEFAULT_ITEM_MOUSE_OVER_COLOR;

			TabExpandedImage = Resources.expanded;
			TabCollapsedImage = Resources.collapsed;
		}
		/// <summary>
		/// A collection of AccordionTabs.
		/// </summary>
		public class AccordionTabCollection : IList<AccordionTab>
		{
			/// <summary>
			/// Every member works on this panel's Controls; the collection keeps no list of its
			/// own.
			/// </summary>
			private readonly Accordion owner;

			public AccordionTabCollection(Accordion owner)
			{
				this.owner = owner;
			}

			public IEnumerator<AccordionTab> GetEnumerator()
			{
				// Cast is lazy, so a control that is not a tab throws only when enumeration
				// reaches it.
				return (IEnumerator<AccordionTab>)owner.Controls.Cast<AccordionTab>().GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public void Add(AccordionTab tab)
			{
				// A null tab is ignored rather than rejected with an exception.
				if (tab == null) return;

				owner.Controls.Add(tab);
				tab.ItemClicked += owner.ItemClicked;
				owner.Refresh();
			}

			public void Insert(int index, AccordionTab tab)
			{
				if (tab == null) return;

				// ControlCollection has no insert, so the tab is appended and then moved to the
				// requested position.
				owner.Controls.Add(tab);
				tab.ItemClicked += owner.ItemClicked;
				owner.Controls.SetChildIndex(tab, index);
				owner.Refresh();
			}

			public void RemoveAt(int index)
			{
				// Out-of-range indexes are ignored silently instead of throwing.
				if (index < 0 || index >= owner.Controls.Count) return;

				AccordionTab tab = (AccordionTab)owner.Controls[index];
				tab.ItemClicked -= owner.ItemClicked;
				owner.Controls.RemoveAt(index);
				owner.Refresh();
			}

			public bool Remove(AccordionTab tab)
			{
				// IndexOf returns -1 for a null or foreign tab, which yields false.
				int index = owner.Controls.IndexOf(tab);
				if (index < 0) return false;

				tab.ItemClicked -= owner.ItemClicked;
				owner.Controls.RemoveAt(index);
				owner.Refresh();
				return true;
			}

			public void Clear()
			{
				// Every tab is unsubscribed before Controls.Clear drops them from the panel.
				foreach (AccordionTab tab in owner.Controls)
					tab.ItemClicked -= owner.ItemClicked;
				owner.Controls.Clear();
				owner.Refresh();
			}

			public void SetIndex(AccordionTab tab, int index)
			{
				// SetIndex only reorders tabs already in this accordion; unlike the indexer
				// setter, it never adds one.
				if (tab == null || !owner.Controls.Contains(tab)) return;

				owner.Controls.SetChildIndex(tab, index);
				owner.Refresh();
			}

			public bool Contains(AccordionTab tab)
			{
				return owner.Controls.Contains(tab);
			}

			public void CopyTo(AccordionTab[] array, int arrayIndex)
			{
				// The copy goes into an AccordionTab array, so it succeeds only if every control
				// is an AccordionTab.
				owner.Controls.CopyTo(array, arrayIndex);
			}

			public int Count
			{
				get { return owner.Controls.Count; }
			}

			public bool IsReadOnly
			{
				get { return false; }
			}

			public int IndexOf(AccordionTab tab)
			{
				return owner.Controls.IndexOf(tab);
			}

			public AccordionTab this[int index]
			{
				get
				{
					return (AccordionTab)owner.Controls[index];
				}
				set
				{
					if (value == null) return;

					int valueIndex = owner.Controls.IndexOf(value);
					// An absent tab is appended and subscribed first, as Add does, so SetChildIndex
					// can move it. A tab already present is only moved.
					if (valueIndex < 0)
					{
						owner.Controls.Add(value);
						value.ItemClicked += owner.ItemClicked;
					}
					owner.Controls.SetChildIndex(value, index);
					owner.Refresh();
				}
			}
		}
		#endregion
		#region Methods

		private bool ShouldSerializeDefaultTitleFont()
		{
			return !DefaultTitleFont.Equals(DEFAULT_TITLE_FONT);
		}

		private bool ShouldSerializeDefaultItemFont()
		{
			return !DefaultItemFont.Equals(DEFAULT_ITEM_FONT);
		}

		/// <summary>
		/// Updating is a plain flag, not a counter: the first EndUpdate ends nested BeginUpdate
		/// calls.
		/// </summary>
		internal bool Updating { get; private set; }

		public override void Refresh()
		{
			// While updating, layout requests from setters and collection edits are dropped;
			// EndUpdate performs a single Refresh for all of them.
			if (Updating) return;

			// AutoScrollPosition.Y is zero or negative when scrolled, so tabs start above the
			// visible area. Example: at -30 with tabs 50 and 40 high, the first goes to y -30 and
			// the second to -30 + 50 + 1 = 21.
			int scrollY = AutoScrollPosition.Y;
			foreach (var tab in Tabs)
			{
				tab.Location = new Point(0, scrollY);
				// Width and anchors are reset on every pass so each tab spans the panel and
				// stretches with it.
				tab.Width = Width;
				tab.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
				tab.Refresh();
				scrollY += tab.Height + TAB_PADDING;
			}
			base.Refresh();
		}

		public void BeginUpdate()
		{
			Updating = true;
		}

		public void EndUpdate()
		{
			// Calling EndUpdate without BeginUpdate does nothing, so no extra Refresh happens.
			if (!Updating) return;

			Updating = false;
			Refresh();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// Both selections are cleared inside one update, so the two setters' Refresh calls
			// collapse into the one EndUpdate performs. The finally block resets the flag even if
			// a setter throws. Because the flag is not counted, this also ends any update the
			// caller had begun.
			try
			{
				BeginUpdate();
				SelectedItem = null;
				SelectedTab = null;
			}
			finally
			{
				EndUpdate();
			}

			// The base call runs last, so EnabledChanged handlers already see both selections
			// cleared.
			base.OnEnabledChanged(e);
		}
		#endregion
	}
}
