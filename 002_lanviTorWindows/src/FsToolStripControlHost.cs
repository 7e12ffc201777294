using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
	/// <summary>
	/// Represents the base class can be extended for defining unique subclasses that can host controls in a ToolStrip.
	/// </summary>
	public abstract class FsToolStripControlHost : ToolStripControlHost
	{
		/// <summary>
		/// Gets or sets a value indicating whether [spring] or not.
		/// </summary>
		/// <value><c>true</c> if [spring]; otherwise, <c>false</c>.</value>
		[DefaultValue(true)]
		public bool Spring { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="FsToolStripControlHost"/> class.
		/// </summary>
		/// <param name="c">c</param>
		protected FsToolStripControlHost([NotNull] Control c)
			: base(c)
		{
			// Springing is on unless turned off, matching the DefaultValue above.
			Spring = true;
		}

		protected override Padding DefaultMargin
		{
			// On a drop-down, a 1-pixel margin all round; on a strip, left and right only.
			get { return IsOnDropDown ? new Padding(1) : new Padding(1, 0, 1, 0); }
		}

		protected override Size DefaultSize
		{
			get { return new Size(100, 22); }
		}

		/// <summary>
		/// Gets the size of the preferred.
		/// </summary>
		/// <param name="constrainingSize">Size of the constraining.</param>
		/// <returns>Size.</returns>
		public override Size GetPreferredSize(Size constrainingSize)
		{
			if (!Spring) return base.GetPreferredSize(constrainingSize);
			if (IsOnOverflow || Owner.Orientation == Orientation.Vertical) return DefaultSize;
			int w = Owner.DisplayRectangle.Width;

			//Trim off overflow button
			w -= Owner.OverflowButton.Visible ? Owner.OverflowButton.Width + Owner.OverflowButton.Margin.Horizontal : 0;

			//Total up the fixed widths and margins
			int springControlCount = 0;
			foreach (ToolStripItem item in Owner.Items)
			{
				if (item.IsOnOverflow) continue;
				var ctrlhost = item as FsToolStripControlHost;
				if (ctrlhost != null && ctrlhost.Spring)
				{
					++springControlCount;
					w -= item.Margin.Horizontal;
				}
				else
				{
					w -= item.Width + item.Margin.Horizontal;
				}
			}

			// Remaining width is shared evenly. Example: strip 400, one fixed item 100 wide, all
			// margins 2, two spring items: 400-102-2-2 = 294, each gets 147.
			if (springControlCount > 1) w /= springControlCount;
			// Never narrower than the 100-pixel default.
			if (w < DefaultSize.Width) w = DefaultSize.Width;
			return new Size(w, base.GetPreferredSize(constrainingSize).Height);
		}
	}
}
