using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace lanviTor.Infrastructure {
  // https://learn.microsoft.com/en-us/windows/win32/prevent-windows-file-system-problems
  // Restart Manager has a limitation where it can't recognize
  //  a CreateProcessA/W descendant (an executable or a file
  //  started by another executable that is closed) created by an
  //  accessing application that causes the target application
  //  to fail to shut down when write conflicts are detected.
  // Workaround: add a helper application as an intermediary
  //  to provide Restart Manager visibility into the relationship
  //  between the applications. For example, have the helper
  //  call CreateProcessA/W to start the target application and
  //  wait for the target application, eliminating the dependency,
  //  so if the helper is terminated, it will not be accounted
  //  for in the write and the target application will shut
  //  down and restart as expected.
  public static class ProcessRunner {

    /// <summary>
    /// Runner side: waits until the process given by processId has exited, polling every 100 ms.
    /// Then it starts processName, where a processName argument overrides the parameter. Any
    /// failure exits with ExitCode.Error.
    /// </summary>
    public static void Run(string[] args, string processName) {
      try {
        string listenOnName = GetArgumentValue(args, "processName", required: false);
        if (!String.IsNullOrEmpty(listenOnName)) {
          processName = listenOnName;
        }

        string iProcessName = GetArgumentValue(args, "processId", required: false);
        // A missing or unparsable id skips waiting.
        if (!String.IsNullOrEmpty(iProcessName) && Int32.TryParse(iProcessName, out int processId)) {
          try {
            while (true) {
              // GetProcessById throws ArgumentException once the process is gone, which ends the
              // wait. Each one is disposed: under Mono a live one keeps the id found after the exit.
              using (Process.GetProcessById(processId))
                Thread.Sleep(100);
            }
          }
          catch (ArgumentException) {
          }
        }

        Process.Start(processName);
      }
      catch (Exception ex) {
        Exit(ExitCode.Error, ex.ToString());
      }
    }

    /// <summary>
    /// Application side: launches the runner hidden with this process's id and name plus ".exe",
    /// e.g. "processId=1234" "processName=App.exe". Quoting keeps names with spaces as one
    /// argument. The runner starts the new instance only after this process exits.
    /// </summary>
    public static Process StartWithRunner(string runnerFileName) {
      string currentDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
      var process = Process.GetCurrentProcess();

      var startInfo = new ProcessStartInfo {
        WorkingDirectory = currentDirectory ?? String.Empty,
        FileName = runnerFileName,
        Arguments = String.Format("\"processId={0}\" \"processName={1}.exe\"", process.Id, process.ProcessName),
        WindowStyle = ProcessWindowStyle.Hidden,
        UseShellExecute = false,
        CreateNoWindow = true
      };

      return Process.Start(startInfo);
    }

    private static string GetArgumentValue(string[] args, string name, bool required = true) {
      // Matches by the prefix "name=", so processId and processName do not collide. An empty value
      // counts as missing.
      string argument = args.FirstOrDefault(s => s.StartsWith(name + "="));
      if (argument != null && argument.Length > name.Length + 1)
        return argument.Substring(name.Length + 1);

      if (required)
        Exit(ExitCode.InvalidArguments, name + " is required");

      return null;
    }

    private static void Exit(ExitCode exitCode, string message) {
      // Ends the whole process immediately.
      Environment.Exit((int)exitCode);
    }

    [Conditional("DEBUG")]
    private static void WriteLog(string message, EventLogEntryType type = EventLogEntryType.Information) {
      try {
        Console.WriteLine(message);
        EventLog.WriteEntry("fs ProcessRunner", message, type);
      }
      catch { }
    }
  }
}
