using System.Timers;
using Timer = System.Timers.Timer;

namespace lanviTor.Infrastructure {
  /// <summary>
  /// Keeps the system and/or display awake through SetThreadExecutionState. The chosen flags are
  /// re-applied every 30 seconds.
  /// </summary>
  public static class KeepAlive {
    private static readonly Timer timer;

    private static KeepAliveOption currentOption;

    static KeepAlive() {
      timer = new Timer(30_000);
      timer.Elapsed += timer_Elapsed;
    }

    /// <summary>
    /// ES_CONTINUOUS alone clears earlier requests, so None releases the keep-alive. On failure the
    /// option resets to None and the timer stays off.
    /// </summary>
    public static bool Set(KeepAliveOption option) {
      EXECUTION_STATE flags = EXECUTION_STATE.ES_CONTINUOUS;

      timer.Enabled = false;

      if (option.HasFlag(KeepAliveOption.System)) {
        flags |= EXECUTION_STATE.ES_SYSTEM_REQUIRED;
      }

      if (option.HasFlag(KeepAliveOption.Display)) {
        flags |= EXECUTION_STATE.ES_DISPLAY_REQUIRED;
      }

      EXECUTION_STATE result = NativeMethods.SetThreadExecutionState(flags);
      if (result == 0) {
        currentOption = KeepAliveOption.None;
        return false;
      }

      currentOption = option;
      timer.Enabled = currentOption != KeepAliveOption.None;
      return true;
    }

    private static void timer_Elapsed(object sender, ElapsedEventArgs e) {
      timer.Enabled = false;

      // Covers a tick that arrives after Set(None).
      if (currentOption == 0) {
        return;
      }

      // The execution state is kept per thread and a tick runs on a pool thread, so it only
      // resets the idle timers (no ES_CONTINUOUS) and leaves no request behind there; the
      // continuous request stays with the thread that called Set. KeepAliveOption's flags have
      // the Win32 values.
      if (NativeMethods.SetThreadExecutionState((EXECUTION_STATE)currentOption) == 0) {
        currentOption = KeepAliveOption.None;
        return;
      }

      timer.Enabled = true;
    }
  }
}
