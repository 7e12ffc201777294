/*
 * Starts the Windows Forms application with its main form. Before that, it sends unhandled
 * exceptions, both from the UI thread and from the rest of the app domain, to one handler that
 * shows the full exception text in an error message box.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Galrotor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.ThreadException += new ThreadExceptionEventHandler(UIThreadException);
            // CatchException turns UI-thread exceptions into ThreadException events instead of
            // ending the process; this must happen before Application.Run creates the first
            // window.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomainUnhandledException);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new Velvilor4MainForm());
        }

        #region Handle Exceptions...

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so it is cast to Exception here.
            HandleException(e.ExceptionObject as Exception);
        }

        private static void UIThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        private static void HandleException(Exception exception)
        {
            // ToString includes the type, message and stack trace, so the box shows all details.
            MessageBox.Show("Bir hata oluştu " + exception.ToString(), "Bir hata oluştu", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion
    }
}
