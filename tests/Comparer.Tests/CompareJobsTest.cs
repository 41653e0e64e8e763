/*
 * Drives the program's package comparison end to end through its real main window. The static
 * constructor loads the configuration, sets up the processors and shows one MainForm that every
 * test here shares. Open builds a zip from given files and waits, pumping messages, until the main
 * window has opened it. ShowCompare clicks the Tools menu item while a timer handles each newly
 * visible dialog once: it hands CompareSetting to the test's callback, collects CompareResult's
 * rows, and closes and counts message boxes. The tests then check those rows, the message count
 * and the nodes of the packages, and Close restores and closes the packages they opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using Xunit;

namespace Comparer.Tests
{
    /// <summary>
    /// The package comparer as the program joins it: the shell's Tools menu item shows CompareSetting
    /// over the packages opened in the main window. A timer plays the user in the modal dialogs.
    /// </summary>
    public class CompareJobsTest
    {
        /// <summary>
        /// Created once and shared by every test in this class, so each test closes the packages it
        /// opened before it ends.
        /// </summary>
        static readonly MainForm Form;

        static CompareJobsTest()
        {
            // Config's Load is not public, so it is reached by reflection; it runs before the main
            // window is built.
            Config.Current.GetType().GetMethod("Load", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Config.Current, null);
            ProcessorManager.Initialize();
            Form = new MainForm();
            Form.Show();
        }

        /// <summary>Zips the files (relative path with '/', content) and opens the zip in the main window.</summary>
        static IPackage Open(string name, params string[] pathAndContent)
        {
            // A fresh folder named by a GUID for every call, so packages with the same name in
            // different tests never share files.
            var root = Path.Combine(Path.GetTempPath(), "upbtest", Guid.NewGuid().ToString("N"));
            // The arguments alternate path and content, e.g. ("a.txt", "1", "dir/b.txt", "2")
            // gives two files; an odd count would read past the end.
            for (int i = 0; i < pathAndContent.Length; i += 2)
            {
                var file = Path.Combine(root, "files", pathAndContent[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, pathAndContent[i + 1]);
            }
            var zip = Path.Combine(root, name + ".zip");
            // The zip holds the content of "files", so entry paths are relative, such as
            // dir/changed.txt.
            ZipFile.CreateFromDirectory(Path.Combine(root, "files"), zip);
            Assert.True(Form.OpenPackage(zip));
            var end = DateTime.Now.AddSeconds(20);
            // The package may appear in the file list only later, so messages are pumped until it
            // does, failing after 20 seconds.
            while (Form.FileList.GetOpenedPackage(zip) == null)
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return Form.FileList.GetOpenedPackage(zip);
        }

        /// <summary>
        /// Clicks the Tools menu item; onSetting acts in CompareSetting. Message boxes are closed and
        /// counted; CompareResult's rows come back as "group|path".
        /// </summary>
        static List<string> ShowCompare(Action<Form> onSetting, out int messages)
        {
            var rows = new List<string>();
            // HashSet.Add is false for a form handled already, so each form is handled once though
            // it stays open over several ticks.
            var seen = new HashSet<Form>();
            int shown = 0;
            // A Windows Forms timer ticks on the UI thread, also inside the message loop of a
            // modal dialog, so it can act on the dialogs shown during the click.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var frm in Application.OpenForms.Cast<Form>().Where(f => f.Visible && seen.Add(f)).ToArray())
                    {
                        switch (frm.GetType().Name)
                        {
                            case "CompareSetting":
                                // Later, so this tick ends before the dialogs the click opens.
                                frm.BeginInvoke(onSetting, frm);
                                break;
                            case "CompareResult":
                                // Each row becomes "group header|item text", e.g.
                                // "新增文件|dir\added.txt"; Single requires exactly one ListView on
                                // the form.
                                rows.AddRange(frm.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Group.Header + "|" + i.Text));
                                frm.Close();
                                break;
                            case "MessageBoxForm":
                                shown++;
                                frm.Close();
                                break;
                        }
                    }
                };
                timer.Start();
                // Single throws unless exactly one Tools item has this text.
                Form.ToolbarToolMenu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "包对比同步...").PerformClick();
            }
            // An out parameter cannot be used inside a lambda, so the count is kept in a local and
            // copied out here.
            messages = shown;
            return rows;
        }

        static ComboBox Combo(Form setting, string name)
        {
            // Searches all nested controls; Single throws if the name is missing or found twice.
            return (ComboBox)setting.Controls.Find(name, true).Single();
        }

        static void Close(params IPackage[] packages)
        {
            foreach (var package in packages)
            {
                package.Restore();
                Assert.True(Form.FileList.ClosePackage(package));
            }
        }

        /// <summary>
        /// Runs once comparing contents and once without.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SyncMakesTargetLikeReference(bool md5)
        {
            // "old" and "new" are both three characters long, so only comparing contents tells the
            // two changed.txt files apart.
            var target = Open("target", "same.txt", "S", "deleted.txt", "D", "dir/changed.txt", "old");
            var reference = Open("reference", "same.txt", "S", "dir/changed.txt", "new", "dir/added.txt", "A");
            int messages;
            var rows = ShowCompare(setting =>
            {
                // Items show the package name followed by a space; the reference goes into cbDest
                // and the target into cbSrc.
                Combo(setting, "cbDest").SelectedItem = Combo(setting, "cbDest").Items.Cast<object>().Single(s => s.ToString().StartsWith("reference "));
                Combo(setting, "cbSrc").SelectedItem = Combo(setting, "cbSrc").Items.Cast<object>().Single(s => s.ToString().StartsWith("target "));
                ((CheckBox)setting.Controls.Find("chkCompareContent", true).Single()).Checked = md5;
                ((Button)setting.Controls.Find("btnSync", true).Single()).PerformClick();
            }, out messages);

            var expected = new List<string> { @"新增文件|dir\added.txt", "已删除文件|deleted.txt" };
            if (md5)
                expected.Add(@"替换的文件|dir\changed.txt");
            Assert.Equal(expected, rows);
            // Exactly one message box shows during the sync.
            Assert.Equal(1, messages);
            // The added file is copied into the target as a new node with the reference's content,
            // and deleted.txt is marked deleted.
            Assert.Equal(NodeStatus.New, target.GetNodeByPath(@"dir\added.txt").Status);
            Assert.Equal("A", File.ReadAllText(target.GetNodeByPath(@"dir\added.txt").CurrentFilePath));
            Assert.Equal(NodeStatus.Deleted, target.GetNodeByPath("deleted.txt").Status);
            Assert.Equal(md5 ? "new" : "old", File.ReadAllText(target.GetNodeByPath(@"dir\changed.txt").CurrentFilePath));
            Assert.Equal(NodeStatus.Original, target.GetNodeByPath("same.txt").Status);
            // The sync only reads the reference, so all of its nodes stay Original.
            Assert.All(reference.SubList, s => Assert.Equal(NodeStatus.Original, s.Status));
            Close(target, reference);
        }

        [Fact]
        public void ChangedPackageIsNotOfferedAsTheOneToUpdate()
        {
            // Marking a node removed makes this package changed, so it may serve only as a
            // reference, not as the one to update.
            var changed = Open("changed", "dir/a.txt", "1");
            var unchanged = Open("unchanged", "a.txt", "1");
            changed.GetNodeByPath(@"dir\a.txt").MarkRemove();
            string[] toUpdate = null, references = null;
            int messages;
            ShowCompare(setting =>
            {
                toUpdate = Combo(setting, "cbSrc").Items.Cast<object>().Select(s => s.ToString().Split(' ')[0]).ToArray();
                references = Combo(setting, "cbDest").Items.Cast<object>().Select(s => s.ToString().Split(' ')[0]).ToArray();
                // Closing the window without syncing ends the click with no result rows.
                setting.Close();
            }, out messages);
            Assert.Equal(new[] { "unchanged" }, toUpdate);
            Assert.Equal(new[] { "changed", "unchanged" }, references);
            Assert.Equal(0, messages);

            // With no unchanged package left, the window closes at once with its message.
            unchanged.GetNodeByPath("a.txt").MarkRemove();
            ShowCompare(setting => { }, out messages);
            Assert.Equal(1, messages);
            Close(changed, unchanged);
        }
    }
}
