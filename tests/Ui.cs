/*
 * Lets the UI tests reach WinForms behaviour directly. Call invokes protected event raisers by
 * reflection. WhenDialogShown runs a handler on the next modal dialog from a timer, so a blocking
 * ShowDialog can be answered, and Failure with ThrowIfFailed carries an exception from that
 * handler back to the test once the dialog has returned. Find searches a control tree, PumpUntil
 * pumps messages until a condition holds or a time limit passes, and Mouse builds single-click
 * arguments.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Drives WinForms from tests: protected event raisers, and modal dialogs closed by the test.
    /// </summary>
    internal static class Ui
    {
        public static object Call(object target, string method, params object[] args)
        {
            // The search starts at the runtime type and walks up through the base types.
            // DeclaredOnly limits each step to one level, so the most derived match wins.
            var type = target.GetType();
            while (type != null)
            {
                // A method matches on name, argument count and each non-null argument being an
                // instance of its parameter type. A null argument matches any parameter.
                var found = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length
                        && m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
                if (found != null)
                    return found.Invoke(target, args);
                type = type.BaseType;
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        /// <summary>
        /// Runs act on the next modal dialog once it is shown.
        /// </summary>
        public static void WhenDialogShown(Action<Form> act)
        {
            // A WinForms timer ticks on the UI thread, so it keeps firing while the modal loop of
            // ShowDialog blocks the test.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The dialog is the last open form that is both modal and visible. Until one
                // appears, each tick just returns.
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog == null)
                    return;
                // The timer is stopped and disposed before act runs, so act runs only once.
                timer.Stop();
                timer.Dispose();
                try
                {
                    // When act succeeds, it must close the dialog itself, for example by clicking
                    // a button.
                    act(dialog);
                }
                catch (Exception ex)
                {
                    // An assertion failing in here must not be swallowed by the modal loop.
                    Failure = ex;
                    // Closing the dialog lets ShowDialog return, so the test can reach
                    // ThrowIfFailed.
                    dialog.Close();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// The exception act threw, rethrown by ThrowIfFailed.
        /// </summary>
        public static Exception Failure;

        public static void ThrowIfFailed()
        {
            // Failure is cleared before throwing, so a later dialog test starts with no stored
            // exception.
            var failure = Failure;
            Failure = null;
            if (failure != null)
                throw new Exception("Dialog handler failed", failure);
        }

        public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
        {
            // The search is depth first: a child is checked before its descendants, and the first
            // match in control order is returned.
            foreach (Control child in parent.Controls)
            {
                var found = child as T;
                if (found != null && (match == null || match(found)))
                    return found;
                found = Find(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static void PumpUntil(Func<bool> done, int milliseconds)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // The loop stops when done is true or the time is up. A timeout returns quietly, so
            // the caller must check the condition itself.
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static MouseEventArgs Mouse(int x, int y, MouseButtons button = MouseButtons.Left)
        {
            // One click at (x, y) with no wheel movement.
            return new MouseEventArgs(button, 1, x, y, 0);
        }
    }
}
