/*
 * Drives the script engine and the script generator against ZIP packages made in temporary
 * folders, through the shared running program. Scripts run with App.Run, which waits until the
 * engine has dropped its temporary variables, and results are read back with App.ZipContent.
 * Generator tests either edit a package opened in the main window or build one with
 * Env.CreatePackage, marking its contents as original before applying changes. They then generate
 * a script, point its bare Open line at an untouched copy, run it and compare that copy with the
 * expected contents.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using UPB.ScriptEngine;
using Xunit;

namespace ScriptEngine.Tests
{
    /// <summary>The two jobs: run an edit script on a package, and generate one from a package's changes.</summary>
    [Collection("program")]
    public class ScriptJobsTest
    {
        [Fact]
        public void ScriptEditsExportsSavesAndClosesPackage()
        {
            // The script is written into this folder, so relative names such as pkg.zip, new.txt
            // and dir1 resolve next to it.
            var folder = App.MakeFiles("new.txt", "NEW", "repl.txt", "REPL", "dir1/d1.txt", "D1");
            var zip = Path.Combine(folder, "pkg.zip");
            App.MakeZip(zip, "a.txt", "AAA", "b.txt", "BBB", "c.txt", "CCC");

            // Push followed by AddFile "" "{0}" adds new.txt at the root by popping the pushed
            // name. Goto 1 skips the one command after it, so Delete "a.txt" does not run and
            // a.txt survives the Save.
            App.Run(folder, "# 注释|Open \"pkg.zip\"|Delete \"c.txt\"|Push \"new.txt\"|AddFile \"\" \"{0}\"|AddFolder \"\" \"dir1\"|Replace \"b.txt\" \"repl.txt\"" +
                "|Export \"a.txt\" \"${scriptPath}/exp\"|ExportAll \"all\"|Goto 1|Delete \"a.txt\"|Save|Close");

            // c.txt is gone, b.txt has the replacement text, dir1 came in as a folder and new.txt
            // was added.
            Assert.Equal(new[] { "a.txt=AAA", "b.txt=REPL", "dir1/d1.txt=D1", "new.txt=NEW" }, App.ZipContent(zip));
            // Close took the package off the file list.
            Assert.Null(App.Ui(() => App.Form.FileList.GetOpenedPackage(zip)));
            // ${scriptPath} expands to the script's folder, so Export wrote exp/a.txt there.
            Assert.Equal("AAA", File.ReadAllText(Path.Combine(folder, "exp", "a.txt")));
            // ExportAll "all" writes into all/pkg, named after the package; it holds a.txt, b.txt
            // and c.txt but not new.txt.
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, Directory.GetFiles(Path.Combine(folder, "all", "pkg")).Select(Path.GetFileName).OrderBy(s => s));
        }

        [Fact]
        public void GeneratedScriptTurnsOriginalIntoChangedPackage()
        {
            var folder = App.MakeFiles("src/n.txt", "N", "src/a2.txt", "A2");
            var changed = Path.Combine(folder, "changed.zip");
            var target = Path.Combine(folder, "target.zip");
            App.MakeZip(changed, "a.txt", "A", "b.txt", "B", "c.txt", "C");
            // target is a byte copy of changed, taken before any edit.
            File.Copy(changed, target);

            App.Form.Invoke(new Action(() => App.Form.OpenPackage(changed)));
            App.WaitUntil(() => App.Form.FileList.GetOpenedPackage(changed) != null);
            var package = App.Ui(() => App.Form.FileList.GetOpenedPackage(changed));
            // The edits run on the window's thread: n.txt is added at the root, a.txt is replaced
            // with a2.txt and b.txt is marked for removal. The lambda returns true only because Ui
            // needs a result.
            App.Ui(() =>
            {
                package.AddFile(null, Path.Combine(folder, "src", "n.txt"), null);
                package.GetNodeByPath("a.txt").ReplacedFilePath = Path.Combine(folder, "src", "a2.txt");
                package.GetNodeByPath("b.txt").MarkRemove();
                return true;
            });
            var script = Path.Combine(folder, "gen", "gen.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(script));
            // With every option on, the generator writes gen/gen.txt from the pending changes.
            // OptCopyLocal also puts copies of the sources beside it.
            new CodeGenerator(package)
            {
                IncludeNew = true, IncludeMod = true, IncludeDel = true,
                OptPrompt = true, OptCopyLocal = true, OptComment = true, AutoSave = true,
                Desc = "说明", SavePath = script
            }.Generate();
            // Saving applies the same edits to changed.zip so it can serve as the expected result;
            // closing it follows.
            Assert.True(App.Save(package, changed));
            App.Ui(() => App.Form.FileList.ClosePackage(package));

            // The generated Open asks for the file; here it is given the original instead.
            File.WriteAllText(script, Regex.Replace(File.ReadAllText(script), "^Open$", "Open \"" + target + "\"", RegexOptions.Multiline));
            App.Run(script);

            // target now matches the saved package: a.txt replaced, b.txt removed and n.txt added.
            Assert.Equal(new[] { "a.txt=A2", "c.txt=C", "n.txt=N" }, App.ZipContent(target));
            Assert.Equal(App.ZipContent(changed), App.ZipContent(target));
        }

        [Fact]
        public void GeneratedScriptAddsFileInNewFolder()
        {
            var folder = App.MakeFiles("src/newdir/sub/n.txt", "N");
            var target = Path.Combine(folder, "target.zip");
            App.MakeZip(target, "a.txt", "A");
            // The package is built by hand. a.txt is selected from TempRoot and marked as the
            // original state, so the directory added afterwards counts as new.
            var package = Env.CreatePackage();
            package.TempRoot = App.MakeFiles("a.txt", "A");
            package.SelectPath("a.txt");
            package.MarkAsOrginal();
            package.AddDirectory(null, Path.Combine(folder, "src", "newdir"), true, null, false, null, null);
            var script = Path.Combine(App.MakeFiles(), "gen.txt");
            // Only new entries are written, with copies beside the script; the added folder's
            // nested file must arrive under newdir/sub.
            new CodeGenerator(package) { IncludeNew = true, OptCopyLocal = true, AutoSave = true, SavePath = script }.Generate();

            File.WriteAllText(script, Regex.Replace(File.ReadAllText(script), "^Open$", "Open \"" + target + "\"", RegexOptions.Multiline));
            App.Run(script);

            Assert.Equal(new[] { "a.txt=A", "newdir/sub/n.txt=N" }, App.ZipContent(target));
        }

        [Fact]
        public void GeneratedScriptAddsSameNamedFilesAndCanBeGeneratedAgain()
        {
            // The script goes into the folder that already holds x\n.txt where its copy belongs.
            var folder = App.MakeFiles("x/n.txt", "NX", "src/n.txt", "NY", "src/a2.txt", "A2", "src/k.txt", "K2");
            var target = Path.Combine(folder, "target.zip");
            App.MakeZip(target, "a.txt", "A", "x/k.txt", "K", "y/k.txt", "K");
            var package = Env.CreatePackage();
            package.TempRoot = App.MakeFiles("a.txt", "A", "x/k.txt", "K", "y/k.txt", "K");
            new[] { "a.txt", @"x\k.txt", @"y\k.txt" }.ToList().ForEach(s => package.SelectPath(s));
            package.MarkAsOrginal();
            package.AddFile(package.GetNodeByPath("x"), Path.Combine(folder, "x", "n.txt"), null);
            package.AddFile(package.GetNodeByPath("y"), Path.Combine(folder, "src", "n.txt"), null);
            package.GetNodeByPath("a.txt").ReplacedFilePath = Path.Combine(folder, "src", "a2.txt");
            package.GetNodeByPath(@"x\k.txt").ReplacedFilePath = Path.Combine(folder, "src", "k.txt");
            var generator = new CodeGenerator(package) { IncludeNew = true, IncludeMod = true, OptCopyLocal = true, AutoSave = true, SavePath = Path.Combine(folder, "gen.txt") };
            generator.Generate();
            // Generated again into the same folder after the copy of a.txt there was edited and taken.
            File.WriteAllText(Path.Combine(folder, "a.txt"), "A3");
            package.GetNodeByPath("a.txt").ReplacedFilePath = Path.Combine(folder, "a.txt");
            // The second run writes to the same SavePath, where a.txt is now both the local copy
            // and the replacement source.
            generator.Generate();

            File.WriteAllText(generator.SavePath, Regex.Replace(File.ReadAllText(generator.SavePath), "^Open$", "Open \"" + target + "\"", RegexOptions.Multiline));
            App.Run(generator.SavePath);

            // x/n.txt and y/n.txt keep their own text, x/k.txt got K2 while y/k.txt stays K, and
            // a.txt has the A3 taken on the second run.
            Assert.Equal(new[] { "a.txt=A3", "x/k.txt=K2", "x/n.txt=NX", "y/k.txt=K", "y/n.txt=NY" }, App.ZipContent(target));
        }

        [Fact]
        public void ExportAllWithoutFolderWritesIntoScriptFolder()
        {
            var folder = App.MakeFiles();
            App.MakeZip(Path.Combine(folder, "pkg.zip"), "a.txt", "AAA");

            // ExportAll with no folder writes into a folder named after the package beside the
            // script.
            App.Run(folder, "Open \"pkg.zip\"|ExportAll|Close");

            Assert.Equal("AAA", File.ReadAllText(Path.Combine(folder, "pkg", "a.txt")));
        }

        [Fact]
        public void GeneratedDescriptionIsCommentedOnEveryLine()
        {
            // The description mixes \r, \r\n and \n breaks; each part becomes its own "# " line
            // before Open, since no option is set.
            var generator = new CodeGenerator(Env.CreatePackage()) { Desc = "一\r二\r\n三\n四", SavePath = Path.Combine(App.MakeFiles(), "s.txt") };
            generator.Generate();

            Assert.Equal(new[] { "# 一", "# 二", "# 三", "# 四", "Open" }, File.ReadAllLines(generator.SavePath));
        }

        /// <summary>
        /// Each row turns on the named options and lists the non-comment lines joined by '|'.
        /// Without OptCopyLocal, AddFile and Replace carry no source. OptPrompt adds a MessageBox
        /// whose text escapes quotes, backslashes and the newline. AutoSave appends Save and Close.
        /// </summary>
        [Theory]
        [InlineData("", "Open", 1)]
        [InlineData("IncludeNew", "Open|AddFile \"\"", 1)]
        [InlineData("IncludeMod", "Open|Replace \"d\\\\e.txt\"|Replace \"a.txt\"", 1)]
        [InlineData("IncludeDel", "Open|Delete \"b.txt\"", 1)]
        [InlineData("IncludeNew,IncludeMod,OptCopyLocal", "Open|AddFile \"\" \"n.txt\"|Replace \"d\\\\e.txt\" \"d_e.txt\"|Replace \"a.txt\" \"a.txt\"", 1)]
        [InlineData("OptPrompt", "MessageBox \"第一行 \\\"引号\\\" C:\\\\new\\n第二行\"|Open", 2)]
        [InlineData("OptComment", "Open", 7)]
        [InlineData("AutoSave", "Open|Save|Close", 1)]
        public void GeneratorWritesCommandsForChangesAndOptions(string options, string commands, int commentLines)
        {
            var root = App.MakeFiles("a.txt", "A", "b.txt", "B", "c.txt", "C", "d/e.txt", "E");
            var changes = App.MakeFiles("n.txt", "N", "x.txt", "X");
            var package = Env.CreatePackage();
            package.TempRoot = root;
            // Four files are marked original. Then n.txt is added, a.txt and d\e.txt both take
            // x.txt as their replacement, b.txt is removed and c.txt stays unchanged.
            new[] { "a.txt", "b.txt", "c.txt", @"d\e.txt" }.ToList().ForEach(s => package.SelectPath(s));
            package.MarkAsOrginal();
            package.AddFile(null, Path.Combine(changes, "n.txt"), null);
            package.GetNodeByPath("a.txt").ReplacedFilePath = Path.Combine(changes, "x.txt");
            package.GetNodeByPath(@"d\e.txt").ReplacedFilePath = Path.Combine(changes, "x.txt");
            package.GetNodeByPath("b.txt").MarkRemove();

            var generator = new CodeGenerator(package) { SavePath = Path.Combine(App.MakeFiles(), "s.txt") };
            // Options are set by property name through reflection, so a row's names must match
            // CodeGenerator's bool properties exactly.
            foreach (var option in options.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                typeof(CodeGenerator).GetProperty(option).SetValue(generator, true);
            // The description is set only for OptPrompt, where it becomes the message text.
            if (generator.OptPrompt)
                generator.Desc = "第一行 \"引号\" C:\\new\n第二行";
            generator.Generate();

            var lines = File.ReadAllLines(generator.SavePath);
            Assert.Equal(commands, string.Join("|", lines.Where(s => !s.StartsWith("#"))));
            // Comment lines are counted apart from commands: one by default, two with the prompt
            // and seven with OptComment.
            Assert.Equal(commentLines, lines.Count(s => s.StartsWith("#")));
            if (generator.OptCopyLocal)
                Assert.Equal(new[] { "a.txt", "d_e.txt", "n.txt", "s.txt" }, Directory.GetFiles(generator.SaveDirectory).Select(Path.GetFileName).OrderBy(s => s));
        }
    }
}
