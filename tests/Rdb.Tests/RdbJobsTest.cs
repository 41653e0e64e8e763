/*
 * Exercises the RDB add-in inside the running program. Packages are built on disk with the App
 * helpers and opened in the main window, and a node is selected. The preview tab, the GFT loader,
 * the export and batch export dialogs and the OpenQqRdb script command are then driven through
 * their controls, private members or the script engine. Tests that open a package in the file list
 * close it again at the end. Files flattens an output folder into sorted relative paths, so a
 * whole tree can be compared in one assertion.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder.Addin.Rdb;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.UI.Controls;
using UPB.ScriptEngine.Scripting;
using Xunit;

namespace Rdb.Tests
{
    /// <summary>The RDB add-in's jobs: GFT preview, GFT loader, GFT export, batch RDB export, OpenQqRdb.</summary>
    public class RdbJobsTest
    {
        private static ImageFormat Format(string ext)
        {
            // Any extension other than "png" gives BMP, so the two theory rows cover both
            // encodings.
            return ext == "png" ? ImageFormat.Png : ImageFormat.Bmp;
        }

        /// <summary>Relative paths (with '/') of all files under a folder, sorted.</summary>
        private static string[] Files(string root)
        {
            // Cutting root.Length + 1 characters drops the root and its separator, so
            // root\deep\b.bmp becomes "deep/b.bmp". Ordinal sorting gives the order the expected
            // arrays are written in.
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                .Select(s => s.Substring(root.Length + 1).Replace('\\', '/')).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        [Theory]
        [InlineData("png", "PNG")]
        [InlineData("bmp", "BMP")]
        public void SelectingGftShowsDecodedImageAndSavesItsData(string ext, string type)
        {
            App.Run(() =>
            {
                var data = App.Image(Format(ext), 40, 30);
                // The image is wrapped in a GFT stored at img/a.gft. The node is then looked up by
                // its backslash path, which makes the window show that file's preview.
                var package = App.Open(App.MakeRdb(Path.Combine(App.NewFolder(), "p.rdb"), "img/a.gft", App.Gft(data)));
                App.Form.SwitchNode(package, package.GetNodeByPath(@"img\a.gft"));

                var tabs = (PreviewTabControl)App.Get(App.Form, "previewTab");
                // The selected tab's first control must be the GFT preview; any other control
                // makes the cast throw and the test fail.
                var preview = (GftPreviewControl)tabs.SelectedTab.Controls[0];
                // The info label reports the decoded format in capitals and the 40 by 30 size, so
                // the GFT was parsed and not shown as raw data.
                Assert.Equal("格式：" + type + "，解析度：40像素x30像素", ((ToolStripItem)App.Get(preview, "tslInfo")).Text);
                Assert.True(((ToolStripItem)App.Get(preview, "tsSaveAs")).Enabled);
                string saveExt;
                // Converting the file the package unpacked to disk gives back exactly the image
                // bytes that went into the GFT, with the matching extension as the out value.
                Assert.Equal(data, GftProcessor.ConvertToDataBuffer(package.GetFullPhysicsPath(package.GetNodeByPath(@"img\a.gft")), out saveExt));
                Assert.Equal(ext, saveExt);
                App.Form.FileList.ClosePackage(package);
            });
        }

        /// <summary>
        /// Rows are truncation lengths of a GFT built from empty data: the first 0x12 bytes match,
        /// while 0x11 or 3 bytes do not. A real PNG does not match either.
        /// </summary>
        [Theory]
        [InlineData(0x12, true)]
        [InlineData(0x11, false)]
        [InlineData(3, false)]
        [InlineData(-1, false)]
        public void GftHeaderNeedsTgfAndRoomForTheDataOffset(int length, bool matches)
        {
            // A negative length stands for foreign data: a PNG image.
            var data = length < 0 ? App.Image(ImageFormat.Png, 4, 4) : App.Gft(new byte[0]).Take(length).ToArray();
            Assert.Equal(matches, GftProcessor.IsHeaderMatches(data));
        }

        [Fact]
        public void LoaderDecodesGftBehindImageNameAndPassesPlainImages()
        {
            App.Run(() =>
            {
                // gft.png holds a GFT-wrapped BMP despite its .png name, while plain.png is an
                // ordinary PNG; both are 8 by 6.
                var root = App.MakeFiles(App.NewFolder(), "gft.png", App.Gft(App.Image(ImageFormat.Bmp, 8, 6)), "plain.png", App.Image(ImageFormat.Png, 8, 6));
                // The loader looks past the name: the GFT content is decoded and yields an 8 by 6
                // image.
                using (var image = FileLoaderManager.LoadContent<Image>(Path.Combine(root, "gft.png")))
                    Assert.Equal(new Size(8, 6), image.Size);
                // Decoding a GFT under an image extension also logs a line about the wrong
                // extension; the wait lasts until that line is the last one.
                App.PumpUntil(() => App.LogLines().Last().EndsWith("正常尝试预览的文件是GFT文件，但是扩展名错误。"));
                // An ordinary PNG gives null from LoadContent here, so the GFT path does not claim
                // plain images.
                Assert.Null(FileLoaderManager.LoadContent<Image>(Path.Combine(root, "plain.png")));
            });
        }

        [Theory]
        [InlineData(false, new[] { "a.png", "deep/b.bmp" })]
        [InlineData(true, new[] { "a.png", "c.png", "deep/b.bmp" })]
        public void ExportWritesGftBelowFolderAsImagesKeepingSubfolders(bool includeImages, string[] expected)
        {
            App.Run(() =>
            {
                // Only img is selected. a.gft and deep/b.gft lie below it, c.png is a plain image
                // and d.txt is neither. e.gft sits outside img and is not exported.
                var package = App.Open(App.MakeRdb(Path.Combine(App.NewFolder(), "p.rdb"),
                    "img/a.gft", App.Gft(App.Image(ImageFormat.Png, 4, 4)), "img/deep/b.gft", App.Gft(App.Image(ImageFormat.Bmp, 4, 4)),
                    "img/c.png", App.Image(ImageFormat.Png, 4, 4), "img/d.txt", new byte[1], "e.gft", App.Gft(new byte[2])));
                App.Form.SwitchNode(package, package.GetNodeByPath("img"));
                var target = App.NewFolder();
                using (var dialog = new ExportGftFile())
                {
                    ((CheckBox)App.Get(dialog, "chkIncludeImages")).Checked = includeImages;
                    // DoExport returns the number of files written. With the check box on, c.png
                    // is copied as well, raising the count from 2 to 3, and subfolders such as
                    // deep are kept.
                    Assert.Equal(expected.Length, App.Call(dialog, "DoExport", target));
                }
                Assert.Equal(expected, Files(target));
                App.Form.FileList.ClosePackage(package);
            });
        }

        [Fact]
        public void ExportWithoutTargetFolderAsksForOneAndStaysOpen()
        {
            App.Run(() =>
            {
                var package = App.Open(App.MakeRdb(Path.Combine(App.NewFolder(), "p.rdb"), "img/a.gft", App.Gft(App.Image(ImageFormat.Png, 4, 4))));
                App.Form.SwitchNode(package, package.GetNodeByPath("img"));
                using (var answer = App.Answer(s => false))
                using (var dialog = new ExportGftFile())
                {
                    // The dialog is shown first so that its Visible state after the click can be
                    // checked.
                    dialog.Show();
                    // Pressing OK with no target folder set closes exactly one dialog through
                    // answer, and the export dialog itself stays visible.
                    App.Call(dialog, "btnOk_Click", dialog, EventArgs.Empty);
                    Assert.Equal(1, answer.Closed);
                    Assert.True(dialog.Visible);
                }
                App.Form.FileList.ClosePackage(package);
            });
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BatchExportUnpacksEveryRdbIntoNewFoldersAndConvertsGft(bool sameFolder)
        {
            App.Run(() =>
            {
                var source = App.NewFolder();
                App.MakeRdb(Path.Combine(source, "a.rdb"), "x.gft", App.Gft(App.Image(ImageFormat.Png, 4, 4)));
                App.MakeRdb(Path.Combine(source, "sub", "b.rdb"), "d/y.gft", App.Gft(App.Image(ImageFormat.Bmp, 4, 4)));
                // bad.rdb holds 24 bytes that are not a package, so opening it fails and adds one
                // message.
                App.MakeFiles(source, "bad.rdb", Enumerable.Repeat((byte)0xff, 24).ToArray());
                // With sameFolder the output goes next to the sources, otherwise into a fresh
                // folder; both rows expect the same tree.
                var target = sameFolder ? source : App.NewFolder();
                // An existing folder named a forces a.rdb to be unpacked into "a (1)" instead.
                Directory.CreateDirectory(Path.Combine(target, "a"));

                using (var answer = App.Answer(s => false))
                using (var dialog = new BatchExport())
                {
                    dialog.Show();
                    ((FSLib.Windows.Controls.FolderSelector)App.Get(dialog, "fsSrc")).SelectedPath = source;
                    ((RadioButton)App.Get(dialog, "rbDestSpec")).Checked = !sameFolder;
                    ((FSLib.Windows.Controls.FolderSelector)App.Get(dialog, "fsDest")).SelectedPath = target;
                    ((CheckBox)App.Get(dialog, "chkDeleteGft")).Checked = true;
                    // The whole batch has finished by the time the click returns, since the count
                    // is checked right after it.
                    App.Call(dialog, "btnRun_Click", dialog, EventArgs.Empty);
                    // One for the package that could not be opened, one at the end.
                    Assert.Equal(2, answer.Closed);
                }
                // Source .rdb files are filtered out so the sameFolder row compares only what was
                // written. With chkDeleteGft set, no .gft remains, and each one turns into .png or
                // .bmp after its decoded format. sub/b.rdb goes to sub/b, keeping its relative
                // place.
                var files = Files(target).Where(s => !s.EndsWith(".rdb")).ToArray();
                Assert.Equal(new[] { "a (1)/x.png", "sub/b/d/y.bmp" }, files);
            });
        }

        [Fact]
        public void OpenQqRdbOpensTheFileChosenInRdbSelector()
        {
            App.Run(() =>
            {
                var folder = App.NewFolder();
                App.MakeRdb(Path.Combine(folder, "x.rdb"), "a.txt", new byte[1]);
                var chosen = App.MakeRdb(Path.Combine(folder, "sub", "y.rdb"), "b.txt", new byte[1]);
                // The "qq" entry is set to the folder holding x.rdb and sub/y.rdb; the selector
                // list must reach into sub to contain y.rdb.
                RdbShell.PathCollection["qq"] = folder;
                var script = Path.Combine(App.NewFolder(), "s.txt");
                File.WriteAllText(script, "OpenQqRdb");

                using (App.Answer(form =>
                {
                    // Dialogs other than the selector are declined with false. For the selector,
                    // y.rdb is picked in the list, OK is set and true is returned.
                    var selector = form as RdbSelector;
                    if (selector == null)
                        return false;
                    var list = (ListBox)App.Get(selector, "lstFiles");
                    list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(s => s.ToString().EndsWith("y.rdb"));
                    selector.DialogResult = DialogResult.OK;
                    return true;
                }))
                {
                    new ExecuteEngine(script, script).Execute();
                    // The test waits for the log line the engine writes when the script has
                    // finished, and only then checks what was opened.
                    App.PumpUntil(() => App.LogLines().Last().EndsWith("脚本已经执行完毕。"));
                }
                var package = App.Form.FileList.GetOpenedPackage(chosen);
                Assert.NotNull(package);
                // Only the chosen file is opened; x.rdb, also in the folder, stays closed.
                Assert.Null(App.Form.FileList.GetOpenedPackage(Path.Combine(folder, "x.rdb")));
                App.Form.FileList.ClosePackage(package);
            });
        }
    }
}
