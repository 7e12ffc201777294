using System;
using System.ComponentModel;

namespace lanviTor.Infrastructure {
  /// <summary>
  /// Null-safe event raising.
  /// </summary>
  public static class EventExtensions {
    public static void Raise(this EventHandler handler, object sender, EventArgs e) {
      if (handler != null)
        handler(sender, e);
    }

    public static void Raise<T>(this EventHandler<T> handler, object sender, T e) {
      if (handler != null)
        handler(sender, e);
    }

    /// <summary>
    /// Runs the handlers on the invoker's thread when the invoker requires it; a null invoker
    /// runs them on the calling thread.
    /// </summary>
    public static void Raise(this EventHandler handler, ISynchronizeInvoke invoker, object sender, EventArgs e) {
      if (handler == null)
        return;

      if (invoker != null && invoker.InvokeRequired)
        invoker.Invoke(handler, new[] { sender, e });
      else
        handler(sender, e);
    }

    public static void InvokeIfRequired(this ISynchronizeInvoke invoker, Action action) {
      if (invoker.InvokeRequired)
        invoker.Invoke(action, null);
      else
        action();
    }
  }
}
