using System.Diagnostics;
using System.IO;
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

            var waitedFor = Process.Start("sleep", "1");
            // Reaps the child when it ends, as the system does for a process that is not ours.
            new System.Threading.Thread(() => waitedFor.WaitForExit()).Start();
            var watch = Stopwatch.StartNew();
            ProcessRunner.Run(new[] { "processId=" + waitedFor.Id, "processName=" + script }, "ignored");

            Assert.True(waitedFor.HasExited);
            Assert.True(watch.ElapsedMilliseconds >= 500);
            for (var i = 0; i < 50 && !File.Exists(marker); i++)
                System.Threading.Thread.Sleep(100);
            Assert.True(File.Exists(marker));
            Directory.Delete(directory, true);
        }
    }
}
