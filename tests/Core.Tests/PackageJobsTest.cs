/*
 * Drives the main window's package jobs end to end on its own thread through App.Ui. MakePackage
 * creates, fills, saves and closes a package and returns its path, so each test starts from a file
 * on disk that it opens through App.Open. Packages are then edited, saved and reopened, searched,
 * previewed, handed to an external editor or closed. Several tests reach private MainForm fields
 * (editorMenu, previewTab, packageInfo) and the protected OnDragOver by reflection. Each test
 * closes what it opens, since the window and its list of open packages are shared by all tests.
 */
using System.IO;
using System.Linq;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Configuration;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.UI.Controls;
using Xunit;

namespace Core.Tests
{
    /// <summary>The main window's jobs on packages: new, edit, save, open, browse, search, revert, close.</summary>
    public class PackageJobsTest
    {
        /// <summary>Makes a package of the given handler from a folder of files and saves it.</summary>
        private static string MakePackage(string handler, string ext, params string[] files)
        {
            // MakeFiles arguments alternate a relative path and its content.
            var source = App.MakeFiles(files);
            // The package and its tree belong to the window's thread, so creation and filling both
            // run through App.Ui.
            var package = App.Ui(() => App.Form.CreateNewPackage(App.Handler(handler)));
            // With false as the third argument, the folder's content is added without the folder's
            // own name, so "a.txt" lands at the package root; the nulls pass no replace or
            // missing-file callbacks.
            App.Ui(() => package.AddDirectory(null, source, false, null, false, null, App.Form.AddDirectoryCallback));
            var path = Path.Combine(App.NewFolder(), "p." + ext);
            // Save waits for the handler's saved or failed event; once saved, the package must
            // take the new path as its own.
            Assert.True(App.Save(package, path));
            Assert.Equal(path, package.Path);
            Assert.True(App.Close(package));
            return path;
        }

        [Theory]
        [InlineData("ZipFileHandler", "zip")]
        [InlineData("RdsFileHandler", "rds")]
        [InlineData("RdbFileHandler", "rdb")]
        public void NewEditSaveAndReopenKeepsTreeAndBytes(string handler, string ext)
        {
            // A 134-character name, kept next to a non-ASCII name, must survive each format's
            // round trip.
            var longName = new string('l', 130) + ".txt";
            var path = MakePackage(handler, ext, "a.txt", "A", "dir/sub/b.txt", "B", "dir/中文.txt", "C", "old.txt", "O", "dir/" + longName, "L");
            var package = App.Open(path);
            // Finding dir\sub\b.txt with its content shows both folder levels were created and the
            // file was extracted.
            Assert.Equal("B", File.ReadAllText(package.GetNodeByPath(@"dir\sub\b.txt").CurrentFilePath));

            var extra = App.MakeFiles("new.txt", "N", "z.txt", "Z");
            App.Ui(() =>
            {
                // new.txt goes under dir, a.txt gets z.txt as its replacement, and old.txt is only
                // marked removed until the save.
                Assert.True(App.Form.AddFileNode(package, package.GetNodeByPath("dir"), Path.Combine(extra, "new.txt"), false));
                package.GetNodeByPath("a.txt").ReplacedFilePath = Path.Combine(extra, "z.txt");
                package.GetNodeByPath("old.txt").MarkRemove();
            });
            // Saving back to the path it was opened from writes the edits into that same file.
            Assert.True(App.Save(package, path));
            App.Close(package);

            package = App.Open(path);
            // GetNodesList yields file entries only, so the expected list holds no folders; after
            // reopening, old.txt is gone and new.txt is present.
            var names = package.GetNodesList().Select(s => s.FullPath).OrderBy(s => s).ToArray();
            Assert.Equal(new[] { "a.txt", @"dir\" + longName, @"dir\new.txt", @"dir\sub\b.txt", @"dir\中文.txt" }, names);
            Assert.Equal("Z", File.ReadAllText(package.GetNodeByPath("a.txt").CurrentFilePath));
            Assert.Equal("N", File.ReadAllText(package.GetNodeByPath(@"dir\new.txt").CurrentFilePath));
            // dir\sub still comes back as a folder node in the tree although folders are absent
            // from the file list.
            Assert.Equal(NodeType.FolderNode, App.Ui(() => App.Form.FileList.FindNode(package, @"dir\sub").NodeType));
            Assert.True(App.Close(package));
        }

        [Fact]
        public void OpenIsOnceAndTreeNodesAreFoundByPath()
        {
            var path = MakePackage("ZipFileHandler", "zip", "d/Sub/x.txt", "1");
            var package = App.Open(path);
            // Opening makes the package current.
            Assert.Same(package, App.Ui(() => App.Form.CurrentPackage));
            // A second open of the same path still reports true, but the package must be listed
            // only once.
            Assert.True(App.Ui(() => App.Form.OpenPackage(path)));
            Assert.Equal(1, App.Ui(() => App.Form.AllPackages.Count(s => s == package)));
            App.Ui(() =>
            {
                var list = App.Form.FileList;
                // Tree lookup ignores case, accepts both '/' and '\' and ignores leading and
                // trailing separators, so "/D\sub/X.TXT/" finds x.txt stored under d\Sub.
                Assert.Equal("x.txt", list.FindNode(package, "/D\\sub/X.TXT/").Text);
                // Lookup by package node and lookup by path must give the same tree node.
                Assert.Same(list.FindNode(package, package.GetNodeByPath(@"d\Sub")), list.FindNode(package, "d/sub"));
                // An empty path gives the package's own tree node.
                Assert.IsType<PackageNode>(list.FindNode(package, ""));
                Assert.Null(list.FindNode(package, "d/none"));
            });
            App.Close(package);
        }

        [Fact]
        public void SearchStepsThroughMatchesWithinBounds()
        {
            var package = App.Open(MakePackage("ZipFileHandler", "zip", "key1.txt", "1", "d/key2.txt", "2", "other.txt", "3"));
            App.Ui(() =>
            {
                var list = App.Form.FileList;
                // Folders come before files in the tree, so d\key2.txt is the first match.
                list.SearchNext("KEY");
                // "KEY" matches key1.txt and key2.txt regardless of case; at the first match only
                // a next one exists.
                Assert.Equal("key2.txt", list.SelectedNode.Text);
                Assert.True(list.HasNextSearchResult);
                Assert.False(list.HasPrevSearchResult);
                list.SearchNext("KEY");
                // The second call reaches key1.txt, the last match, and the third stays on it
                // rather than wrapping back.
                list.SearchNext("KEY");
                Assert.Equal("key1.txt", list.SelectedNode.Text);
                Assert.False(list.HasNextSearchResult);
                list.SearchPrev("KEY");
                Assert.Equal("key2.txt", list.SelectedNode.Text);
                // A search with no match clears both the next and previous flags.
                list.SearchNext("nothing");
                Assert.False(list.HasNextSearchResult || list.HasPrevSearchResult);
            });
            App.Close(package);
        }

        [Fact]
        public void CloseRemovesNodeAndWorkFolder()
        {
            var package = App.Open(MakePackage("ZipFileHandler", "zip", "x.txt", "1"));
            Assert.True(Directory.Exists(package.TempRoot));
            Assert.True(App.Close(package));
            // TempRoot can still be read on the closed package, so the folder's removal is checked
            // after Close.
            Assert.False(Directory.Exists(package.TempRoot));
            Assert.DoesNotContain(package, App.Ui(() => App.Form.AllPackages));
        }

        [Fact]
        public void EditorGetsTheFileOfAnEntryInAFolder()
        {
            var package = App.Open(MakePackage("ZipFileHandler", "zip", "sub/e.txt", "E"));
            var copy = Path.Combine(App.NewFolder(), "copy.txt");
            // The template puts the entry's extracted path in place of {0} and has /bin/cp copy it
            // to copy.txt, so the test sees which file the editor was given; Extension "txt"
            // offers this editor for e.txt.
            var editor = new ExternalEditor(-1, "/bin/cp", "\"{0}\" \"" + copy + "\"") { Extension = "txt" };
            // Config.Current is shared by all tests, so the editor is taken out again in finally.
            Config.Current.ExternalEditorManager.Add(editor);
            try
            {
                App.Ui(() =>
                {
                    App.Form.FileList.SelectedNode = App.Form.FileList.FindNode(package, @"sub\e.txt");
                    // editorMenu is private; this editor's item is found by its Tag and clicked as
                    // a user would.
                    var menu = (ExternalEditorMenuItem)typeof(MainForm).GetField("editorMenu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(App.Form);
                    menu.DropDownItems.Cast<System.Windows.Forms.ToolStripItem>().First(s => s.Tag == editor).PerformClick();
                });
                // The editor runs as a separate process, so the test waits until the copy exists
                // and has content.
                App.WaitUntil(() => File.Exists(copy) && new FileInfo(copy).Length > 0);
                Assert.Equal("E", File.ReadAllText(copy));
            }
            finally
            {
                Config.Current.ExternalEditorManager.Remove(editor);
                App.Close(package);
            }
        }

        [Fact]
        public void ClosingWithAnEntrySelectedLeavesNothingShown()
        {
            var package = App.Open(MakePackage("ZipFileHandler", "zip", "d/x.txt", "1"));
            App.Ui(() =>
            {
                var list = App.Form.FileList;
                list.SelectedNode = list.FindNode(package, @"d\x.txt");
                // ClosePackage with no argument closes the current package, the one holding the
                // selected entry.
                Assert.True(list.ClosePackage());
                Assert.Null(App.Form.CurrentPackage);
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                // Even with an entry selected, closing must leave no preview tab and hide the
                // package info panel.
                Assert.Empty(((PreviewTabControl)typeof(MainForm).GetField("previewTab", flags).GetValue(App.Form)).TabPages);
                Assert.False(((System.Windows.Forms.Control)typeof(MainForm).GetField("packageInfo", flags).GetValue(App.Form)).Visible);
            });
        }

        [Fact]
        public void CtrlDragOfAFileNotOnDiskOverARowIsRefused()
        {
            var package = App.Open(MakePackage("ZipFileHandler", "zip", "x.txt", "1"));
            App.Ui(() =>
            {
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                var tabs = (PreviewTabControl)typeof(MainForm).GetField("previewTab", flags).GetValue(App.Form);
                // The selected preview tab of the opened package holds a FolderPreview whose
                // single ListView shows the rows.
                var preview = (UniversalPackageBuilder3.Processor.PreviewHandlers.FolderPreview)tabs.SelectedTab.Controls[0];
                var list = preview.Controls.OfType<System.Windows.Forms.ListView>().Single();
                // Drag coordinates are screen coordinates, so a point two pixels inside the second
                // row is converted from the list's own coordinates.
                var at = list.PointToScreen(new System.Drawing.Point(list.Items[1].Bounds.X + 2, list.Items[1].Bounds.Y + 2));
                // As the list offers a newly added entry: a path with no file behind it, with Ctrl (key state 8) held.
                var data = new System.Windows.Forms.DataObject();
                // NewFolder makes an empty folder, so new.txt names a file that is not on disk.
                data.SetFileDropList(new System.Collections.Specialized.StringCollection { Path.Combine(App.NewFolder(), "new.txt") });
                var e = new System.Windows.Forms.DragEventArgs(data, 8, at.X, at.Y, System.Windows.Forms.DragDropEffects.All, System.Windows.Forms.DragDropEffects.Copy);
                // OnDragOver is protected, so it is called on the preview by reflection, as a drag
                // over it would call it.
                typeof(System.Windows.Forms.Control).GetMethod("OnDragOver", flags).Invoke(preview, new object[] { e });
                // Such a drop with Ctrl held over a row must be refused.
                Assert.Equal(System.Windows.Forms.DragDropEffects.None, e.Effect);
            });
            App.Close(package);
        }

        [Fact]
        public void RestoreBringsBackTheSavedState()
        {
            var package = App.Open(MakePackage("ZipFileHandler", "zip", "x.txt", "1", "y.txt", "2"));
            var extra = App.MakeFiles("n.txt", "N");
            App.Ui(() =>
            {
                package.AddFile(null, Path.Combine(extra, "n.txt"), null);
                package.GetNodeByPath("x.txt").ReplacedFilePath = Path.Combine(extra, "n.txt");
                package.GetNodeByPath("y.txt").MarkRemove();
                package.Restore();
                // Restore on the package undoes every unsaved edit: the added n.txt is gone, every
                // top-level entry is Original again and x.txt reads its own content from the work
                // folder.
                Assert.Null(package.GetNodeByPath("n.txt"));
                Assert.All(package.SubList, s => Assert.Equal(NodeStatus.Original, s.Status));
                Assert.Equal("1", File.ReadAllText(package.GetNodeByPath("x.txt").CurrentFilePath));
            });
            App.Close(package);
        }
    }
}
