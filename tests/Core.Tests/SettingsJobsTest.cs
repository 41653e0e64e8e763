/*
 * Tests settings held in the shared Config.Current, along with the dialogs and services that read
 * them. These cover saved window placement, natural sorting of the tree, external editor matching
 * and storage, when an update check is due, the check itself against a local HTTP listener, and
 * the add-in list. UI steps run on the main window's thread through App.Ui. Several assertions
 * compare against the program's Chinese UI texts, so those strings must match what the code shows.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Configuration;
using UniversalPackageBuilder3.Processor;
using Xunit;

namespace Core.Tests
{
    /// <summary>Options, external editors, the update check and the add-in list.</summary>
    public class SettingsJobsTest
    {
        [Fact]
        public void FormPlaceIsKeptOnlyWithTheOption()
        {
            var config = Config.Current;
            // Touching App.Form starts the main window and loads Config.Current before it is used.
            Assert.NotNull(App.Form);
            App.Ui(() =>
            {
                using (var form = new Form { Size = new System.Drawing.Size(321, 234), Location = new System.Drawing.Point(12, 34) })
                {
                    config.PreserveDialogPosition = true;
                    // With the option on, the size and location saved from one form are applied to
                    // a different form.
                    config.SaveFormStat(form);
                    using (var other = new Form())
                    {
                        config.RestoreFormStat(other);
                        Assert.Equal(new System.Drawing.Size(321, 234), other.Size);
                        Assert.Equal(new System.Drawing.Point(12, 34), other.Location);
                    }
                    // With the option off, RestoreFormStat leaves the form's own size.
                    config.PreserveDialogPosition = false;
                    using (var other = new Form { Size = new System.Drawing.Size(200, 100) })
                    {
                        config.RestoreFormStat(other);
                        Assert.Equal(new System.Drawing.Size(200, 100), other.Size);
                    }
                }
            });
        }

        [Theory]
        [InlineData(true, new[] { "a2", "a10", "B1" })]
        [InlineData(false, new[] { "a10", "a2", "B1" })]
        public void NaturalSortingOptionOrdersTheTree(bool natural, string[] expected)
        {
            App.Ui(() =>
            {
                // The option page is added to its dialog and shown before its check box is set, as
                // a user would see it.
                using (var form = new FSLib.Windows.Forms.OptionConfigForm())
                {
                    var page = new UniversalPackageBuilder3.UI.Dialogs.OptionPanel.GeneralOption();
                    form.AddOptionPage(page);
                    form.Show();
                    // The natural sorting check box is found by the start of its label text.
                    page.Controls.OfType<CheckBox>().Single(s => s.Text.StartsWith("文件列表使用自然排序")).Checked = natural;
                    // Save writes the choice into Config.Current, which the assertion below reads.
                    Assert.True(page.Save());
                }
            });
            Assert.Equal(natural, Config.Current.UsingNaturalSorting);
            var package = Env.CreatePackage();
            foreach (var name in new[] { "B1", "a10", "a2" })
                package.SelectPath(name);
            // Names are added as B1, a10, a2; natural order compares the digits as numbers and
            // puts a2 before a10, plain order puts a10 first, and both put B1 last, so case is
            // ignored.
            Assert.Equal(expected, package.SubList.Select(s => s.FileName).ToArray());
        }

        [Theory]
        [InlineData("htm*;txt", "html", true)]
        [InlineData("htm*;txt", "htm", false)]
        [InlineData("htm*;txt", "TXT", true)]
        [InlineData("b?p, gif", "bmp", true)]
        [InlineData("b?p, gif", "gif", true)]
        [InlineData("b?p gif", "bp", false)]
        public void EditorExtensionPatterns(string pattern, string extension, bool supported)
        {
            // '*' needs at least one more character ("htm*" takes html, not htm), '?' exactly one
            // ("b?p" takes bmp, not bp), case is ignored, and ';' and ',' separate patterns; an
            // editor with no pattern supports nothing.
            Assert.Equal(supported, new ExternalEditor { Extension = pattern }.IsExtensionSupport(extension));
            Assert.False(new ExternalEditor().IsExtensionSupport(extension));
        }

        [Fact]
        public void EditorsAreMatchedStoredAndGetNewIds()
        {
            var manager = Config.Current.ExternalEditorManager;
            var txt = new ExternalEditor { Extension = "txt", ExecuteFile = "\"/bin/echo\"" };
            var html = new ExternalEditor(-1, "/bin/cat", "-n {0}") { Extension = "htm*" };
            manager.Add(txt);
            manager.Add(html);
            // Each added editor takes the next ID.
            Assert.Equal(txt.ID + 1, html.ID);
            // Config may already hold other editors, so the result is narrowed to the two added
            // here; ".txt" with its dot matches txt, not htm*.
            Assert.Equal(new[] { txt }, manager.GetEditor(".txt").Where(s => s == txt || s == html).ToArray());
            // An editor with no argument template gets the quoted file path, so a name with a
            // space stays one argument.
            Assert.Equal("\"a b.txt\"", ((ProcessStartInfo)txt).Arguments.FormatWith("a b.txt"));
            // The quotes around ExecuteFile are removed when it is set.
            Assert.Equal("/bin/echo", txt.ExecuteFile);

            // Unload writes the editors into Config.Current.Cfg; a new manager loading from it
            // must find html with its ID, argument and pattern.
            typeof(Config).GetMethod("Unload", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Config.Current, null);
            var reloaded = new ExternalEditorManager(Config.Current.Cfg);
            typeof(ExternalEditorManager).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(reloaded, null);
            Assert.Contains(reloaded.List, s => s.ID == html.ID && s.Argument == "-n {0}" && s.Extension == "htm*");

            manager.Remove(html);
            manager.Remove(txt);
            var next = new ExternalEditor { Extension = "x", ExecuteFile = "/bin/true" };
            manager.Add(next);
            // IDs are not reused after removal: the next editor takes html.ID + 1 although both
            // are gone.
            Assert.Equal(html.ID + 1, next.ID);
            manager.Remove(next);
        }

        [Fact]
        public void UpdateMethodDecidesWhetherToCheck()
        {
            var config = Config.Current;
            var method = config.UpdateMethod;
            try
            {
                // With the last check three days back, methods 0 and 2 ask for no check and 1 and
                // 3 ask for one.
                config.LastUpdateTime = DateTime.Now.AddDays(-3);
                var expected = new[] { false, true, false, true };
                for (int i = 0; i < 4; i++)
                {
                    config.UpdateMethod = i;
                    Assert.Equal(expected[i], config.IsUpdateRequired);
                }
                // With no recorded check, method 2 asks for one.
                config.LastUpdateTime = null;
                config.UpdateMethod = 2;
                Assert.True(config.IsUpdateRequired);
            }
            finally
            {
                // App sets UpdateMethod to 0, and the previous value is put back for the tests
                // that follow.
                config.UpdateMethod = method;
            }
        }

        [Fact]
        public void UpdateCheckReportsNewerEqualAndFailure()
        {
            // A random port from 18000 to 18999 makes a clash with a port already in use less
            // likely.
            var port = 18000 + new Random().Next(1000);
            // Serving the running file version must give the up-to-date text, and 99.0 the
            // newer-version text.
            var version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // The variable points the update check at the local listener, with {0} left as the
                // placeholder in the address.
                Environment.SetEnvironmentVariable("UPB3_UPDATE_URL", "http://127.0.0.1:" + port + "/{0}");
                Assert.Equal("发现软件新版本：99.0", CheckWith(listener, "99.0"));
                Assert.Equal("您使用的是最新版.", CheckWith(listener, version));
            }
            // With the listener disposed the request fails, which must give the problem text.
            Assert.StartsWith("检查更新时遇到问题：", CheckWith(null, null));
        }

        private static string CheckWith(HttpListener listener, string version)
        {
            var status = App.Form.StatusLabel;
            // Clearing the status first keeps an earlier check's message from ending the wait.
            App.Ui(() => status.Text = "");
            if (listener != null)
            {
                // Answers one request with an UpdateInfo XML holding the given version;
                // exceptions, such as from a listener closed before any request, are ignored.
                listener.BeginGetContext(result =>
                {
                    try
                    {
                        var context = listener.EndGetContext(result);
                        var body = Encoding.UTF8.GetBytes("<UpdateInfo><AppVersion>" + version + "</AppVersion></UpdateInfo>");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }, null);
            }
            // The result arrives later in the status label, so the wait ends on any of the three
            // message prefixes.
            App.Ui(() => AutoUpdateManager.Current.CheckUpdate(true));
            App.WaitUntil(() => new[] { "发现", "您使用", "检查更新时" }.Any(status.Text.StartsWith));
            return App.Ui(() => status.Text);
        }

        [Fact]
        public void AddinListShowsEveryLoadedAddinByCategory()
        {
            var rows = App.Ui(() =>
            {
                using (var dlg = new UniversalPackageBuilder3.UI.Dialogs.AddinList())
                {
                    dlg.Show();
                    // Each row becomes its group header and its subitem texts joined by '|'.
                    return dlg.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                        .Select(s => s.Group.Header + "|" + string.Join("|", s.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(t => t.Text))).ToArray();
                }
            });
            // Every loaded file handler must appear in the file handler group.
            Assert.Equal(ProcessorManager.FileHandlers.Length, rows.Count(s => s.StartsWith("文件处理器|")));
            Assert.Contains(rows, s => s.StartsWith("预览处理器|文件夹|"));
            Assert.Contains(rows, s => s.StartsWith("外壳扩展|包对比同步|"));
            // The loader row must end with its version and author columns.
            Assert.Contains(rows, s => s.StartsWith("文件加载器|") && s.EndsWith("|3.0.0.0|示例作者"));
        }
    }
}
