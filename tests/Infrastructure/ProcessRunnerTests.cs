/*
 * Checks that ProcessRunner.Run, given processId= and processName= arguments, first waits until
 * the process with that id has ended and then starts the named program. It uses sh, chmod, touch
 * and sleep, so it runs only where those commands exist. The program it starts is a script that
 * creates a marker file, which shows the start happened.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using lanviTor.Infrastructure;
using Xunit;

namespace Tests.Infrastructure
{
    public class ProcessRunnerTests
    {
        [Fact]
        public void RunWaitsForTheGivenProcessThenStartsTheNamedOne()
        {
            var directory = Path.Combine(Path.GetTempPath(), "runner-" + Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            var marker = Path.Combine(directory, "started");
            var script = Path.Combine(directory, "next.sh");
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + marker + "'\n");
            Process.Start("chmod", "+x '" + script + "'").WaitForExit();

            // The awaited process is not this process's child, as when the app that started the
            // runner exits: the shell starts it in the background, prints its id and reaps it.
            var shell = Process.Start(new ProcessStartInfo("sh", "-c 'sleep 1 & echo $!; wait'") { UseShellExecute = false, RedirectStandardOutput = true });
            // The first line the shell prints is the id of the background sleep.
            var waitedFor = int.Parse(shell.StandardOutput.ReadLine());
            var watch = Stopwatch.StartNew();
            var runner = new Thread(() => ProcessRunner.Run(new[] { "processId=" + waitedFor, "processName=" + script }, "ignored")) { IsBackground = true };
            runner.Start();

            Assert.True(runner.Join(10000), "the runner still waits after the process has exited");
            // At least 500 ms must pass, showing the runner waited for the one-second sleep
            // instead of returning at once.
            Assert.True(watch.ElapsedMilliseconds >= 500);
            // The script runs on its own, so the marker is polled for up to 50 times 100 ms.
            for (var i = 0; i < 50 && !File.Exists(marker); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(marker));
            Directory.Delete(directory, true);
        }
    }
}
