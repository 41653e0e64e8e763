/*
 * Tests the package model without the main window. A package from Env.CreatePackage gets a work
 * folder in TempRoot and nodes from SelectPath, as a handler leaves it after loading, and each
 * test then edits it directly. The tests pin how status moves between Original, New, Modified and
 * Deleted, how AddFile and AddDirectory treat names already present, and how AcceptChanges and
 * Restore end an edit.
 */
using System.IO;
using System.Linq;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using Xunit;

namespace Core.Tests
{
    /// <summary>The package model's rules that the edit jobs rest on.</summary>
    public class PackageModelTest
    {
        /// <summary>A package with x.txt and d\y.txt in its work folder, as a handler leaves it after loading.</summary>
        private static IPackage Loaded()
        {
            // SelectPath builds nodes for the files that MakeFiles wrote under TempRoot.
            var package = Env.CreatePackage();
            package.TempRoot = App.MakeFiles("x.txt", "x", "d/y.txt", "y");
            package.SelectPath("x.txt");
            package.SelectPath(@"d\y.txt");
            return package;
        }

        [Fact]
        public void EntryStatusFollowsEachEdit()
        {
            var package = Loaded();
            var file = package.GetNodeByPath("x.txt");
            var folder = package.GetNodeByPath("d");
            Assert.Equal(NodeStatus.Original, file.Status);

            var source = App.MakeFiles("n.txt", "n");
            package.AddFile(folder, Path.Combine(source, "n.txt"), null);
            // Adding a file inside d marks the new entry New and its folder Modified.
            Assert.Equal(NodeStatus.New, package.GetNodeByPath(@"d\n.txt").Status);
            Assert.Equal(NodeStatus.Modified, folder.Status);

            // A replacement marks the file Modified; removal then marks it Deleted, and Restore
            // returns it to Original, dropping both edits.
            file.ReplacedFilePath = Path.Combine(source, "n.txt");
            Assert.Equal(NodeStatus.Modified, file.Status);
            file.MarkRemove();
            Assert.Equal(NodeStatus.Deleted, file.Status);
            file.Restore();
            Assert.Equal(NodeStatus.Original, file.Status);

            // Removing a folder marks each of its children Deleted as well.
            folder.MarkRemove();
            Assert.Equal(NodeStatus.Deleted, folder.Status);
            Assert.Equal(NodeStatus.Deleted, package.GetNodeByPath(@"d\y.txt").Status);
            // Restoring the folder drops the entry added to it, since a New entry has no saved
            // state to return to.
            folder.Restore();
            Assert.Null(package.GetNodeByPath(@"d\n.txt"));
            Assert.Equal(NodeStatus.Original, folder.Status);

            // AcceptChanges copies the replacement into the work folder file and sets the entry
            // back to Original, and removes the deleted d\y.txt from both the tree and the work
            // folder.
            file.ReplacedFilePath = Path.Combine(source, "n.txt");
            package.GetNodeByPath(@"d\y.txt").MarkRemove();
            package.AcceptChanges();
            Assert.Equal("n", File.ReadAllText(file.LocalFilePath));
            Assert.Equal(NodeStatus.Original, file.Status);
            Assert.Null(package.GetNodeByPath(@"d\y.txt"));
            Assert.False(File.Exists(Path.Combine(package.TempRoot, "d", "y.txt")));
        }

        [Fact]
        public void AddFileAsksBeforeReplacingAnExistingName()
        {
            var package = Loaded();
            var source = App.MakeFiles("x.txt", "new");
            // With no callback an existing name is refused, a callback returning false refuses it
            // too, and the old entry stays Original.
            Assert.False(package.AddFile(null, Path.Combine(source, "x.txt"), null));
            Assert.False(package.AddFile(null, Path.Combine(source, "x.txt"), () => false));
            Assert.Equal(NodeStatus.Original, package.GetNodeByPath("x.txt").Status);
            // A file node given as parent places the new file in that file's folder, so the result
            // is d\x.txt, a new name.
            Assert.True(package.AddFile(package.GetNodeByPath(@"d\y.txt"), Path.Combine(source, "x.txt"), () => true));
            Assert.Equal(NodeStatus.New, package.GetNodeByPath(@"d\x.txt").Status);
            // Once the callback agrees, the existing x.txt becomes a Modified replacement.
            Assert.True(package.AddFile(null, Path.Combine(source, "x.txt"), () => true));
            Assert.Equal(NodeStatus.Modified, package.GetNodeByPath("x.txt").Status);
        }

        [Theory]
        [InlineData(true, @"src\d\y.txt")]
        [InlineData(false, @"d\y.txt")]
        public void AddDirectoryKeepsOrDropsTheFolderName(bool includeSelf, string expected)
        {
            var package = Env.CreatePackage();
            package.TempRoot = App.NewFolder();
            var root = App.MakeFiles("src/d/y.txt", "y");
            package.AddDirectory(null, Path.Combine(root, "src"), includeSelf, null, false, null, null);
            // The third AddDirectory argument decides whether src itself becomes a folder: true
            // gives src\d\y.txt, false gives d\y.txt.
            Assert.Equal(expected, package.GetNodesList().Single().FullPath);
        }

        [Fact]
        public void AddDirectoryReplacesFolderContentAndMarksMissingFiles()
        {
            var package = Loaded();
            var source = App.MakeFiles("y.txt", "Y", "z.txt", "Z");
            // Collects every name offered for removal as missing from the source.
            var offered = new System.Collections.Generic.List<string>();
            package.AddDirectory(package.GetNodeByPath("d"), source, false, (target, file) => true, true, s => { offered.Add(s); return true; }, null);
            // d already holds y.txt, which the replace callback accepts, and z.txt is new; nothing
            // in d is missing from the source, so no removal is offered.
            Assert.Empty(offered);
            Assert.Equal(NodeStatus.Modified, package.GetNodeByPath(@"d\y.txt").Status);
            Assert.Equal(NodeStatus.New, package.GetNodeByPath(@"d\z.txt").Status);

            package.AddDirectory(null, App.MakeFiles("d/y.txt", "Y"), false, (target, file) => false, true, s => { offered.Add(s); return true; }, null);
            Assert.Equal(new[] { @"d\z.txt", "x.txt" }, offered.OrderBy(s => s).ToArray());
            Assert.Equal(NodeStatus.Deleted, package.GetNodeByPath("x.txt").Status);
        }

        [Fact]
        public void OnlyChildIsMarkedRemovedAndFolderReplaceStaysInTheFolder()
        {
            var package = Loaded();
            package.GetNodeByPath(@"d\y.txt").MarkRemove();
            // d\y.txt is d's only child, so removing it marks d Deleted too.
            Assert.Equal(NodeStatus.Deleted, package.GetNodeByPath("d").Status);

            package.GetNodeByPath("d").ReplaceWith(App.MakeFiles("y.txt", "Y"), false);
            // Replacing folder d puts y.txt inside d, not at the package root, and writes it into
            // d in the work folder.
            Assert.Null(package.GetNodeByPath("y.txt"));
            Assert.Equal("Y", File.ReadAllText(Path.Combine(package.TempRoot, "d", "y.txt")));
        }

        [Fact]
        public void SelectPathCreatesFoldersAndGetNodeByPathOnlyFinds()
        {
            var package = Env.CreatePackage();
            // SelectPath creates the missing folders a and a\b on the way and returns the file
            // entry.
            var entry = package.SelectPath(@"a\b\c.txt");
            Assert.Equal(@"a\b", entry.DirectoryName);
            Assert.False(entry.IsDirectory);
            Assert.True(package.GetNodeByPath("a").IsDirectory);
            // Leading and doubled separators are ignored, so the same entry comes back instead of
            // a second one.
            Assert.Same(entry, package.SelectPath(@"\a\\b\c.txt"));
            // GetNodeByPath ignores case and takes '/' and ';' as separators here.
            Assert.Same(entry, package.GetNodeByPath("A/B;c.txt"));
            // GetNodeByPath never creates folders, so a missing one gives null; an empty path
            // gives null from SelectPath.
            Assert.Null(package.GetNodeByPath(@"a\x\c.txt"));
            Assert.Null(package.SelectPath(""));
        }
    }
}
