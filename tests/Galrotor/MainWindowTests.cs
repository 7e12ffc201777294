using System;
using System.IO;
using System.Linq;
using Galrotor;
using Xunit;

namespace Tests.Galrotor
{
    public class MainWindowTests
    {
        [Fact]
        public void StartRestoresOpenFilesAndExitStoresThem()
        {
            var directory = Path.Combine(Path.GetTempPath(), "galrotor-" + Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            var previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(directory);
            try
            {
                var first = Path.Combine(directory, "a.st4");
                var second = Path.Combine(directory, "b.txt");
                var third = Path.Combine(directory, "c.st3");
                File.WriteAllText(first, "MOVE 1");
                File.WriteAllText(second, "WAIT");
                App.ReadSettings();
                App.Settings.OpenFiles.AddRange(new[] { first, second, Path.Combine(directory, "gone.st4") });
                App.Settings.ActiveFile = first;
                App.SaveSettings();

                using (var form = new Velvilor4MainForm())
                {
                    Assert.Equal(new[] { first, second }, form.Editors.Select(editor => editor.FilePath));
                    Assert.Equal(first, form.ActiveEditor.FilePath);
                    Assert.Equal("MOVE 1", form.ActiveEditor.Text);
                    Assert.Contains("a.st4", form.Text);

                    var created = form.NewTab();
                    Assert.Equal("program 1", created.FileNameOrUnsaved);
                    created.Text = "NEW";
                    Assert.True(form.SaveTo(created, third));
                    Assert.Equal("NEW", File.ReadAllText(third));
                    form.OpenFile(second);
                    Assert.Equal(second, form.ActiveEditor.FilePath);
                    form.CloseTab(form.Editors.First());
                    form.Show();
                    form.Close();
                }

                App.ReadSettings();
                Assert.Equal(new[] { second, third }, App.Settings.OpenFiles);
                Assert.Equal(second, App.Settings.ActiveFile);
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(directory, true);
            }
        }
    }
}
