/*
 * A wizard-style TabControl that can hide its tab headers and blocks page changes unless
 * CanChangePage is true. AddPrevNextButtons puts Previous and Next buttons on the pages; each
 * click sets CanChangePage, moves SelectedIndex and resets the flag. A page change raises
 * deselecting then selecting; both overrides cancel unless the flag is set, and leaving a page can
 * also be vetoed by IsCurrentPageValid. Created buttons are tracked so they can be removed and
 * disposed on re-adding or disposal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace lanviTor.Windows
{
    public class WizardTabControl : TabControl
    {
        private const int TCM_ADJUSTRECT = 0x1328;

        /// <summary>
        /// Every button this control created, so they can be removed from their pages and disposed
        /// later.
        /// </summary>
        private readonly List<Button> buttons = new List<Button>();
        private bool tabsVisible;

        [DefaultValue(false)]
        public bool TabsVisible
        {
            get { return tabsVisible; }
            set
            {
                if (tabsVisible == value) { return; }
                tabsVisible = value;
                // Recreating the handle makes the native control lay out again, so the
                // TCM_ADJUSTRECT handling in WndProc takes effect.
                RecreateHandle();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(false)]
        public bool CanChangePage { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Func<bool> IsCurrentPageValid { get; set; }

        public void AddPrevNextButtons(Button saveButton)
        {
            // The Previous button mirrors the save button's gap from the parent's right edge onto
            // the left: parent width 500 and save Right 480 give x = 20.
            AddPrevNextButtons(saveButton.Size,
                new Point(saveButton.Parent.Width - saveButton.Right, saveButton.Top),
                saveButton.Location, new Font(saveButton.Font.FontFamily, saveButton.Font.Size));
        }

        public void AddPrevNextButtons(Size buttonSize, Point prevButtonLocation, Point nextButtonLocation, Font font)
        {
            // Removes buttons from any earlier call so pages do not collect duplicates.
            DisposeButtons();

            // With three pages, page 0 gets only Next, page 1 gets both and page 2 only Previous;
            // a single page gets no buttons.
            for (var i = 0; i < TabCount; i++)
            {
                if (i != 0)
                {
                    var buttonPrev = new Button { Text = @"Previous", Size = buttonSize, Location = prevButtonLocation, Font = font, Anchor = AnchorStyles.Left | AnchorStyles.Bottom };
                    buttonPrev.Click += delegate
                    {
                        // The finally resets the flag even if validation or a handler throws, so
                        // later tab clicks stay blocked.
                        try
                        {
                            CanChangePage = true;
                            SelectedIndex -= 1;
                        }
                        finally { CanChangePage = false; }
                    };
                    buttons.Add(buttonPrev);
                    TabPages[i].Controls.Add(buttonPrev);
                }

                if (i != TabCount - 1)
                {
                    var buttonNext = new Button
                    {
                        Text = @"Next",
                        Size = buttonSize,
                        Location = nextButtonLocation,
                        Font = font,
                        Anchor = AnchorStyles.Right | AnchorStyles.Bottom
                    };
                    buttonNext.Click += delegate
                    {
                        try
                        {
                            CanChangePage = true;
                            SelectedIndex += 1;
                        }
                        finally { CanChangePage = false; }
                    };
                    buttons.Add(buttonNext);
                    TabPages[i].Controls.Add(buttonNext);
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Answering 1 without the native handler leaves the display rectangle unadjusted, so
            // pages cover the area where tab headers would appear; the designer still shows tabs.
            if (m.Msg == TCM_ADJUSTRECT && !tabsVisible && !DesignMode)
            {
                m.Result = new IntPtr(1);
                return;
            }

            base.WndProc(ref m);
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            if (DesignMode) { return; }
            // The selecting side only checks the flag; page validation happens in OnDeselecting.
            e.Cancel = !CanChangePage;
        }

        protected override void OnDeselecting(TabControlCancelEventArgs e)
        {
            if (DesignMode) { return; }

            if (!CanChangePage)
            {
                e.Cancel = true;
                return;
            }

            // With no validator set, any page may be left once the flag allows a change.
            if (IsCurrentPageValid == null) { return; }
            e.Cancel = !IsCurrentPageValid();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { DisposeButtons(); }
            base.Dispose(disposing);
        }

        private void DisposeButtons()
        {
            try
            {
                // Each button is taken out of its page before disposal; an exception is logged and
                // the list is still cleared.
                foreach (var button in buttons.Where(button => button != null))
                {
                    button.Parent.Controls.Remove(button);
                    button.Dispose();
                }
            }
            catch (Exception e) { Infrastructure.Logger.Error("WizardTabControl.DisposeButtons error", e); }
            buttons.Clear();
        }
    }
}
