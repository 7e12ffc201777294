/*
 * Hosts an editor control in a borderless drop-down window and blocks the caller until that window
 * hides. DropDownControl wraps the control in a DropDownForm, places it under or above the owner
 * control, shows it, then pumps messages until the form is no longer visible. It then copies the
 * form's cancel flag and disposes it. The form hides itself on Escape, on losing activation, or
 * through CloseDropDown. Only a deactivation that happens before CloseDropDown was called marks
 * the edit as canceled. GetService hands out this object for IWindowsFormsEditorService requests
 * and null for anything else.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

using System.Runtime.InteropServices;

namespace lanviTor.Windows.ColorPicker
{
	internal class WindowsFormsEditorService : IWindowsFormsEditorService, IServiceProvider
	{
		/// <summary>
		/// Used only by DoModalLoop, as a short wait between message pumps.
		/// </summary>
		[DllImport("User32", SetLastError = true)]
		public static extern int MsgWaitForMultipleObjects(
			int nCount,
			// this allow handles array to be agnostic to 32/64bit Windows
			System.IntPtr pHandles,
			short bWaitAll,
			int dwMilliseconds, 
			int dwWakeMask);

		private bool _Canceled;
		/// <summary>
		/// Non-null only while DropDownControl is running, so CloseDropDown does nothing outside a
		/// drop-down.
		/// </summary>
		private DropDownForm _DropDownHolder;
		private Control _Owner;

		public WindowsFormsEditorService(Control owner)
		{
			_Owner = owner;
		}

		public bool Canceled { get { return _Canceled; } }

		public object GetService(Type serviceType)
		{
			if (serviceType == typeof(IWindowsFormsEditorService))
			{
				return this;
			}
			else
			{
				return null;
			}
		}

		public void CloseDropDown()
		{
			if (_DropDownHolder != null)
			{
				_DropDownHolder.CloseDropDown();
			}
		}

		public void DropDownControl(Control control)
		{
			_Canceled = false;

			_DropDownHolder = new DropDownForm();
			// The holder takes the hosted control's current size before the control is added to
			// it.
			_DropDownHolder.Bounds = control.Bounds;
			_DropDownHolder.SetControl(control);

			// Only a top-level Form can become the owner, which keeps the drop-down above the
			// window it belongs to.
			Control parentForm = GetParentForm(_Owner);
			if ((parentForm != null) && (parentForm is Form))
			{
				_DropDownHolder.Owner = (Form)parentForm;
			}

			PositionDropDownHolder();
			_DropDownHolder.Show();

			// Returns only when the form hides, so the caller sees the edit as finished when
			// DropDownControl returns.
			DoModalLoop();

			// Read before Dispose, because the form is unusable afterwards.
			_Canceled = _DropDownHolder.Canceled;
			_DropDownHolder.Dispose();
			_DropDownHolder = null;
		}

		public DialogResult ShowDialog(Form dialog)
		{
			throw new NotSupportedException();
		}

		private void DoModalLoop()
		{
			while (_DropDownHolder.Visible)
			{
				// Each pass handles pending messages and then waits at most 5 ms, so the loop does
				// not spin at full speed while the form is open.
				Application.DoEvents();
				MsgWaitForMultipleObjects(
					1,
					IntPtr.Zero,
					1,
					5,
					255
					);
			}
		}

		private void PositionDropDownHolder()
		{
			// Example: the owner is at screen Y 700 with height 20, the drop-down height is 200
			// and the primary screen's working area bottom is 880. Because 700+20+200=920 exceeds
			// 880, the drop-down goes up to Y 500, above the owner; otherwise it would sit at 720,
			// just below it. X is clamped to the left and right edges.
			Point position = _Owner.Parent.PointToScreen(_Owner.Location);
			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
			if (position.X < workingArea.X)
			{
				position.X = workingArea.X;
			}
			else if (position.X + _DropDownHolder.Width > workingArea.Right)
			{
				position.X = workingArea.Right - _DropDownHolder.Width;
			}

			if (position.Y + _Owner.Height + _DropDownHolder.Height > workingArea.Bottom)
			{
				position.Offset(0, 0 - _DropDownHolder.Height);
			}
			else
			{
				position.Offset(0, _Owner.Height);
			}

			_DropDownHolder.Location = position;
		}

		/// <summary>
		/// Returns the topmost ancestor, which need not be a Form, or ctl itself when it has no
		/// parent.
		/// </summary>
		private Control GetParentForm(Control ctl)
		{
			while (true)
			{
				if (ctl.Parent == null)
				{
					return ctl;
				}
				else
				{
					ctl = ctl.Parent;
				}
			}
		}

		private class DropDownForm : Form
		{
			private bool _Canceled;
			private bool _CloseDropDownCalled;

			public DropDownForm()
			{
				FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
				ShowInTaskbar = false;
				// KeyPreview lets the form see Escape even while the hosted control has focus.
				KeyPreview = true;
				StartPosition = FormStartPosition.Manual;
				// SetControl relies on this panel being Controls[0]; it draws a one-pixel border
				// around the hosted control.
				Panel borderPanel = new Panel();
				borderPanel.BorderStyle = BorderStyle.FixedSingle;
				borderPanel.Dock = DockStyle.Fill;
				Controls.Add(borderPanel);
			}

			public bool Canceled { get { return _Canceled; } }

			public void SetControl(Control ctl)
			{
				((Panel)Controls[0]).Controls.Add(ctl);
			}

			public void CloseDropDown()
			{
				// The flag is set before Hide, so a deactivation that follows is not counted as a
				// cancel.
				_CloseDropDownCalled = true;
				Hide();
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown(e);
				if ((e.Modifiers == Keys.None) && (e.KeyCode == Keys.Escape))
				{
					Hide();
				}
			}

			protected override void OnDeactivate(EventArgs e)
			{
				Owner = null;
				base.OnDeactivate(e);

				if (!_CloseDropDownCalled)
				{
					_Canceled = true;
				}

				Hide();
			}
		}
	}
}
