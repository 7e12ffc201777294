using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using lanviTor.Infrastructure.Annotations;

namespace lanviTor.Windows
{
	/// <summary>
	/// Shortcuts for <see cref="Control"/>
	/// </summary>
	public static class ControlExtensions
	{
		#region Resize & drag

		/// <summary>
		/// Pixels from an edge within which the mouse counts as on that edge.
		/// </summary>
		private const int MIN_EDGE_DIFFERENCE = 4;
		/// <summary>
		/// Holds every registered control until it is disposed or both features are turned off.
		/// </summary>
		private static readonly Dictionary<Control, ControlData> controls = new Dictionary<Control, ControlData>();

		/// <summary>
		/// Sets a resizable an draggable property.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="resizable">if set to <c>true</c> can be resized.</param>
		/// <param name="draggable">if set to <c>true</c> can be dragged.</param>
		/// <param name="stayInParentsBounds">if set to <c>true</c> can not move or resized outside it's parent.</param>
		public static void SetResizableDraggable(this Control control, bool resizable = true, bool draggable = true, bool stayInParentsBounds = true)
		{
			ControlData data = GetControlData(control);
			if (data == null)
			{
				// Turning both off on an unregistered control does nothing.
				if (!resizable && !draggable)
					return;
				data = new ControlData
						   {
							   DraggingEnabled = draggable,
							   ResizingEnabled = resizable,
							   StayInParentsBounds = stayInParentsBounds
						   };
				controls.Add(control, data);
				// Handlers are attached only here, once per control; later calls just update the
				// flags.
				control.MouseDown += control_MouseDown;
				control.MouseUp += control_MouseUp;
				control.MouseMove += control_MouseMove;
				control.MouseLeave += control_MouseLeave;
				control.Disposed += control_Disposed;
			}
			else
			{
				// Turning both off later unhooks the handlers and forgets the control.
				if (!resizable && !draggable)
				{
					RemoveControl(control);
					return;
				}
				data.DraggingEnabled = draggable;
				data.ResizingEnabled = resizable;
				data.StayInParentsBounds = stayInParentsBounds;
			}
		}

		/// <summary>
		/// Gets the control data.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>Control data if exists.</returns>
		[CanBeNull]
		private static ControlData GetControlData(Control control)
		{
			ControlData data;
			controls.TryGetValue(control, out data);
			return data;
		}

		/// <summary>
		/// Handles the MouseDown event of the control control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
		private static void control_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button!=MouseButtons.Left) return;
			var control = (Control) sender;
			ControlData data = GetControlData(control);
			if (data == null) return;
			// A press during an ongoing drag or resize is ignored.
			if (data.Dragging || data.Resizing) return;

			// On an edge, resizing wins over dragging when both are enabled.
			if (data.ResizingEnabled && data.MouseEdge != Edge.None)
			{
				data.Resizing = true;
				data.CurrentControlStartSize = control.Size;
			}
			else if (data.DraggingEnabled)
			{
				data.DefaultCursor = control.Cursor;
				data.Dragging = true;
				control.Cursor = data.GetCursor();
			}
			// Start point is in control coordinates; capture keeps mouse events coming outside the
			// control.
			data.CursorStartPoint = e.Location;
			control.Capture = true;
		}

		/// <summary>
		/// Handles the MouseMove event of the control control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
		private static void control_MouseMove(object sender, MouseEventArgs e)
		{
			var control = (Control)sender;
			ControlData data = GetControlData(control);
			if (data == null) return;
			if (!data.Resizing && !data.Dragging)
			{
				UpdateMouseEdgeProperties(control, e.Location);
				return;
			}
			// The flag flips on every event, so only every second MouseMove during an operation
			// moves or resizes the control.
			data.MoveIsInterNal = !data.MoveIsInterNal;
			if (data.MoveIsInterNal) return;

			int diffX = e.X - data.CursorStartPoint.X;
			int diffY = e.Y - data.CursorStartPoint.Y;

			if (data.Resizing)
			{
				if (data.MouseEdge==Edge.None)
				{
					control_MouseUp(control, e);
					return;
				}

				int x1 = control.Left;
				int x2 = control.Right;
				int y1 = control.Top;
				int y2 = control.Bottom;

				// A zero maximum width or height means no maximum that way, so each clamp applies
				// only when its own maximum is set.
				bool hasMaxWidthSet = control.MaximumSize.Width > 0;
				bool hasMaxHeightSet = control.MaximumSize.Height > 0;

				bool stayInParentsBounds = data.StayInParentsBounds && control.Parent != null;

				// Left and Right are exclusive, as are Top and Bottom; a corner combines one of
				// each.
				if (data.IsMouseAtEdge(Edge.Left))
				{
					// Moving the left edge moves the control origin with it, so diffX stays
					// relative to the grab point.
					x1 += diffX;
					x1 = Math.Min(x1, x2 - control.MinimumSize.Width);
					if (hasMaxWidthSet)
						x1 = Math.Max(x1, x2 - control.MaximumSize.Width);
					if (stayInParentsBounds)
						x1 = Math.Max(x1, 0);
				}
				else if (data.IsMouseAtEdge(Edge.Right))
				{
					// e.X already includes the width gained, which is subtracted. Example: start
					// width 100, grab X 98, cursor 108: width becomes 110; next event gives 10 +
					// 100 - 110 = 0.
					x2 += diffX + data.CurrentControlStartSize.Width - control.Width;
					x2 = Math.Max(x2, control.MinimumSize.Width + x1);
					if (hasMaxWidthSet)
						x2 = Math.Min(x2, control.MaximumSize.Width + x1);
					if (stayInParentsBounds)
						x2 = Math.Min(x2, control.Parent.ClientSize.Width);
				}
				if (data.IsMouseAtEdge(Edge.Top))
				{
					y1 += diffY;
					y1 = Math.Min(y1, y2 - control.MinimumSize.Height);
					if (hasMaxHeightSet)
						y1 = Math.Max(y1, y2 - control.MaximumSize.Height);
					if (stayInParentsBounds)
						y1 = Math.Max(y1, 0);
				}
				else if (data.IsMouseAtEdge(Edge.Bottom))
				{
					y2 += diffY + data.CurrentControlStartSize.Height - control.Height;
					y2 = Math.Max(y2, control.MinimumSize.Height + y1);
					if (hasMaxHeightSet)
						y2 = Math.Min(y2, control.MaximumSize.Height + y1);
					if (stayInParentsBounds)
						y2 = Math.Min(y2, control.Parent.ClientSize.Height);
				}

				control.SetBounds(x1, y1, x2-x1, y2-y1);
			}
			else if (data.Dragging)
			{
				int x = diffX + control.Left;
				int y = diffY + control.Top;
				if (data.StayInParentsBounds && control.Parent != null)
				{
                    Size parentBoundSize = control.Parent.ClientSize;
					if (x < 0)
						x = 0;
					else if (x + control.Width > parentBoundSize.Width)
						x = parentBoundSize.Width - control.Width;
					if (y < 0)
						y = 0;
					else if (y + control.Height > parentBoundSize.Height)
						y = parentBoundSize.Height - control.Height;
				}
				control.Location = new Point(x, y);
			}
		}

		/// <summary>
		/// Handles the MouseLeave event of the control control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private static void control_MouseLeave(object sender, EventArgs e)
		{
			var control = (Control)sender;
			ControlData data = GetControlData(control);
			if (data == null) return;
			// Leaving ends a resize only; a drag keeps running, and capture and cursor stay as
			// they are.
			data.Resizing = false;
		}

		/// <summary>
		/// Handles the MouseUp event of the control control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
		private static void control_MouseUp(object sender, MouseEventArgs e)
		{
			var control = (Control)sender;
			ControlData data = GetControlData(control);
			if (data == null) return;
			data.Resizing = false;
			data.Dragging = false;
			control.Capture = false;
			// Restores the cursor saved when the drag began or the mouse first reached an edge.
			control.Cursor = data.DefaultCursor;
		}

		/// <summary>
		/// Handles the <see cref="Control.Disposed"/> event of the control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private static void control_Disposed(object sender, EventArgs e)
		{
			RemoveControl(sender as Control);
		}

		/// <summary>
		/// Updates the control mouse edge properties.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="mouseLocationInControl">The mouse cursor location in the control.</param>
		private static void UpdateMouseEdgeProperties(Control control, Point mouseLocationInControl)
		{
			ControlData data = GetControlData(control);
			if (data == null) return;
			if (!data.ResizingEnabled) return;

			Edge edge = Edge.None;
			// Left is tested first and wins where both zones overlap; Top and Bottom are tested
			// separately and can both be set.
			if (Math.Abs(mouseLocationInControl.X) <= MIN_EDGE_DIFFERENCE)
				edge |= Edge.Left;
			else if (Math.Abs(mouseLocationInControl.X - control.Width) <= MIN_EDGE_DIFFERENCE)
				edge |= Edge.Right;
			if (Math.Abs(mouseLocationInControl.Y) <= MIN_EDGE_DIFFERENCE)
				edge |= Edge.Top;
			if (Math.Abs(mouseLocationInControl.Y - control.Height) <= MIN_EDGE_DIFFERENCE)
				edge |= Edge.Bottom;

			// Saved only on entering an edge zone, so the resize cursor shown on an edge is not
			// taken for the default.
			if (data.MouseEdge==Edge.None)
				data.DefaultCursor = control.Cursor;

			data.MouseEdge = edge;
			control.Cursor = data.GetCursor();
		}

		/// <summary>
		/// Removes the control from control list.
		/// </summary>
		/// <param name="control">The control.</param>
		private static void RemoveControl(Control control)
		{
			if (control == null) return;
			control.MouseDown -= control_MouseDown;
			control.MouseUp -= control_MouseUp;
			control.MouseMove -= control_MouseMove;
			control.MouseLeave -= control_MouseLeave;
			control.Disposed -= control_Disposed;
			controls.Remove(control);
		}

		private class ControlData
		{
			public bool DraggingEnabled;
			public bool ResizingEnabled;

			public bool Dragging;
			public Point CursorStartPoint;
			public bool MoveIsInterNal;

			public bool Resizing;
			public Size CurrentControlStartSize;
			public Edge MouseEdge;
			public Cursor DefaultCursor;

			public bool StayInParentsBounds;


			/// <summary>
			/// Dragging always shows the move cursor; otherwise the edge picks it, and no edge
			/// gives back the saved cursor.
			/// </summary>
			public Cursor GetCursor()
			{
				if (Dragging)
					return Cursors.SizeAll;
				switch (MouseEdge)
				{
					case Edge.Top:
					case Edge.Bottom:
						return Cursors.SizeNS;
					case Edge.Left:
					case Edge.Right:
						return Cursors.SizeWE;
					case Edge.TopLeft:
					case Edge.BottomRight:
						return Cursors.SizeNWSE;
					case Edge.BottomLeft:
					case Edge.TopRight:
						return Cursors.SizeNESW;
					default:
						return DefaultCursor;
				}
			}

			public bool IsMouseAtEdge(Edge edge)
			{
				return (MouseEdge & edge) == edge;
			}
		}



		#endregion

		#region Collection extensions

		/// <summary>
		/// Adds the range controls to collections.
		/// </summary>
		/// <param name="collection">The collection.</param>
		/// <param name="controls">The controls.</param>
		/// <exception cref="System.ArgumentNullException">controls</exception>
		public static void AddRange(this Control.ControlCollection collection, IEnumerable<Control> controls)
		{
			if (collection == null) return;
			// A null collection is ignored but null controls throw.
			if (controls==null) throw new ArgumentNullException("controls");
			collection.AddRange(controls.ToArray());
		}

		/// <summary>
		/// Aligns a control to be center on its parent.
		/// </summary>
		/// <param name="control">The control.</param>
		public static void AlignCenter(this Control control)
		{
			if (control == null) return;
			control.AlignCenter(control.Parent);
		}

		/// <summary>
		/// Aligns a control to be in the center of its parent.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="keepInParent">if set to <c>true</c> will keep [control] in [parent].</param>
		public static void AlignCenter(this Control control, bool keepInParent)
		{
			if (control == null) return;
			control.AlignCenter(control.Parent, keepInParent);
		}

		/// <summary>
		/// Aligns a control to be in the center of another control.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="parent">The parent control.</param>
		public static void AlignCenter(this Control control, Control parent)
		{
			if (control == null || parent == null) return;
			control.AlignCenter(parent, false);
		}

		/// <summary>
		/// Aligns a control to be in the center of another control.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="parent">The parent control.</param>
		/// <param name="keepInParent">if set to <c>true</c> will keep [control] in [parent].</param>
		public static void AlignCenter(this Control control, Control parent, bool keepInParent)
		{
			if (control == null || parent == null) return;
			// Integer division rounds toward zero. Example: parent 101 wide, control 50: X = 25.
			// keepInParent clamps to 0 when the control is larger.
			if (keepInParent)
				control.Location = new Point(Math.Max(0, (parent.Width - control.Width)/2),
											Math.Max(0, (parent.Height - control.Height)/2));
			else
				control.Location = new Point((parent.Width - control.Width)/2,
											(parent.Height - control.Height)/2);
		}

		#endregion

		/// <summary>
		/// Gets the root form text.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>Root form text if found, otherwise an empty string.</returns>
		[NotNull]
		public static string GetFormText(this Control control)
		{
			// Never null: empty when there is no control or form.
			if (control == null) return string.Empty;
			var form = control.FindForm();
			return form != null ? form.Text : string.Empty;
		}

		private const int EM_SETCUEBANNER = 0x1501;
		private const int EM_GETCUEBANNER = 0x1502;

		public static void SetCueText(this Control control, string text)
		{
			var comboBox = control as ComboBox;
			if (comboBox != null)
			{
				// A combo box takes the cue banner on its edit child, found through
				// GetComboBoxInfo.
				NativeMethods.SendMessage(comboBox.GetComboBoxInfo().hwndItem, EM_SETCUEBANNER, 0, text);
			}
			else
			{
				// Reading Handle creates the window handle if it does not exist yet.
				NativeMethods.SendMessage(control.Handle, EM_SETCUEBANNER, 0, text);
			}
		}

		public static string GetCueText(this Control control)
		{
			// The buffer goes in wParam and its size in characters in lParam.
			var sb = new StringBuilder(256);
			var comboBox = control as ComboBox;
			if (comboBox != null)
			{
				NativeMethods.SendMessage(comboBox.GetComboBoxInfo().hwndItem, EM_GETCUEBANNER, sb, sb.Capacity);
			}
			else
			{
				NativeMethods.SendMessage(control.Handle, EM_GETCUEBANNER, sb, sb.Capacity);
			}
			return sb.ToString();
		}

		private static COMBOBOXINFO GetComboBoxInfo(this ComboBox control)
		{
			var pcbi = new COMBOBOXINFO();
			// cbSize must be set before the call, as the Win32 structure requires.
			pcbi.cbSize = Marshal.SizeOf(pcbi);
			NativeMethods.GetComboBoxInfo(control.Handle, ref pcbi);
			return pcbi;
		}
	}
}
