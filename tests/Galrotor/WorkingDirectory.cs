using System;
using System.IO;
using Galrotor;

namespace Tests.Galrotor
{
    /// <summary>
    /// A fresh temp directory made the current one, so App's relative settings file is read and
    /// written there; App.Settings starts from defaults.
    /// </summary>
    internal sealed class WorkingDirectory : IDisposable
    {
        private readonly string previous = Directory.GetCurrentDirectory();

        public WorkingDirectory()
        {
            FullPath = Path.Combine(Path.GetTempPath(), "galrotor-" + Path.GetRandomFileName());
            Directory.CreateDirectory(FullPath);
            Directory.SetCurrentDirectory(FullPath);
            App.ReadSettings();
        }

        public string FullPath { get; private set; }

        public string Write(string fileName, string text)
        {
            var path = Path.Combine(FullPath, fileName);
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(FullPath, true);
        }
    }
}
