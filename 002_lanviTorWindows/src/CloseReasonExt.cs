using System.Windows.Forms;

namespace lanviTor.Windows
{
	/// <summary>
	/// Shortcuts for <see cref="CloseReason"/>
	/// </summary>
	public static class CloseReasonExt
	{
		/// <summary>
		/// Determines whether close code was forced.
		/// </summary>
		public static bool IsForced(this CloseReason closeReason)
		{
			// Only Task Manager and Windows shutdown count; user or application closes do not.
			switch (closeReason)
			{
				case CloseReason.TaskManagerClosing:
				case CloseReason.WindowsShutDown:
					return true;
				default:
					return false;
			}
		}
	}
}
