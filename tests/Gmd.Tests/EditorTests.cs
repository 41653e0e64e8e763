/*
 * Drives the GMD editor the way the host program hosts it. Each test builds a package in its own
 * temp folder, writes one entry's extracted bytes there, and hands the editor a node that selects
 * that entry. The tree the editor shows is then flattened into tab-indented text lines and
 * compared with expected lines from GmdBytes. The tests cover preview, editing and saving back
 * into the entry, text export, and the standalone editor's save and reload. The helpers share no
 * state, so the tests do not depend on each other's files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder3.UI.Controls;
using UPB3.ExternalEditor.Gmd;
using UPB3.ExternalEditor.Gmd.UI;
using UPB3.ExternalEditor.Gmd.UI.TreeNodes;
using Xunit;

// Controls are made on one thread at a time; Mono's drawing libraries fail when test classes make them in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gmd.Tests
{
    /// <summary>
    /// One test per job, through the editor as the program joins it.
    /// </summary>
    public class EditorTests
    {
        /// <summary>
        /// Minimal file node that carries one package entry and is typed as a detail file node, so
        /// the editor can be given a selection without the program's own file tree.
        /// </summary>
        class EntryNode : FileNodeBase
        {
            public EntryNode(IPackageEntry entry)
            {
                PackageEntry = entry;
                NodeType = UniversalPackageBuilder3.UI.Controls.NodeType.DetailFileNode;
            }
        }

        static string NewDirectory()
        {
            // A fresh GUID-named folder under the temp path on each call, so two tests never write
            // the same file; the folders are left in place afterwards.
            var dir = Path.Combine(Path.GetTempPath(), "gmdtests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A package whose extracted copy of the entry is the given bytes, and the tree node that selects it.</summary>
        static FileNodeBase Entry(string name, byte[] content, out IPackage package)
        {
            package = Env.CreatePackage();
            package.TempRoot = NewDirectory();
            var entry = package.CreateEntry();
            entry.FileName = name;
            package.AddEntry(entry);
            // The target path comes from the package for this entry, so it is looked up only after
            // TempRoot is set and the entry is added; writing the bytes there gives the entry its
            // content without any package file on disk.
            File.WriteAllBytes(package.GetFullPhysicsPath(entry), content);
            return new EntryNode(entry);
        }

        /// <summary>
        /// Single throws when the editor holds no tree view or more than one, which fails the test
        /// instead of reading the wrong tree.
        /// </summary>
        static FileTreeView Tree(Control editor) { return editor.Controls.OfType<FileTreeView>().Single(); }

        /// <summary>
        /// Flattens the tree depth first, each node before its children, one line per node with one
        /// tab per level: the root gives "sample.gmd", its child "\tSettings", and that node's
        /// first attribute "\t\t[Visible]   True". It is lazy, so the nodes are read only when
        /// Assert.Equal enumerates the lines.
        /// </summary>
        static IEnumerable<string> Lines(TreeNodeCollection nodes, string prefix = "")
        {
            foreach (TreeNode node in nodes)
            {
                yield return prefix + node.Text;
                foreach (var line in Lines(node.Nodes, prefix + "\t"))
                    yield return line;
            }
        }

        /// <summary>
        /// Matches by prefix because attribute texts carry the value after the name, so "[Alpha]"
        /// finds "[Alpha]   200"; Single throws on zero or several matches, so the prefix must be
        /// unique among the siblings.
        /// </summary>
        static NodeBase Child(TreeNode parent, string text) { return parent.Nodes.Cast<NodeBase>().Single(s => s.Text.StartsWith(text)); }

        [Fact]
        public void PreviewShowsTheSelectedEntryAsATree()
        {
            IPackage package;
            var node = Entry("sample.gmd", GmdBytes.Sample(), out package);
            using (var editor = new FileEditor { PreviewHandler = new GmdFileHandler() })
            {
                editor.UpdatePreview(package, node);

                // The whole Sample tree, with one attribute of each type, must render exactly as
                // SampleLines, with the root named after the entry's file name.
                Assert.Equal(GmdBytes.SampleLines, Lines(Tree(editor).Nodes));
            }
        }

        [Fact]
        public void EditsInThePreviewAreSavedIntoTheEntry()
        {
            IPackage package;
            var node = Entry("sample.gmd", GmdBytes.Sample(), out package);
            using (var editor = new FileEditor { PreviewHandler = new GmdFileHandler() })
            {
                editor.UpdatePreview(package, node);
                var root = (NodeBase)Tree(editor).Nodes[0];
                var settings = Child(root, "Settings");
                var alpha = Child(settings, "[Alpha]");

                // Renaming to "Total" keeps the square brackets, so the line becomes "[Total]
                // -42".
                Child(settings, "[Count]").Rename("Total");
                ((GmdAttribute)alpha.Node).Value = (byte)1;
                ((GmdAttribute)alpha.Node).Value = (byte)2;
                // The copy is taken after the value was set twice, so the copy pasted into Inner
                // carries the last value, 2.
                var pasted = Child(settings, "Inner").AcceptAdd(alpha.Copy());
                Child(root, "[Version]").Remove();

                // The text shows only the last assigned value.
                Assert.Equal("[Alpha]   2", alpha.Text);
                // The root, the edited attribute and the pasted copy are all marked red before
                // saving.
                Assert.Equal(new[] { Color.Red, Color.Red, Color.Red }, new[] { root.ForeColor, alpha.ForeColor, pasted.ForeColor });
                // Clicks the toolbar's tsSave item as a user would, which writes the edited tree
                // into the package entry.
                editor.Controls.OfType<ToolStrip>().Single().Items["tsSave"].PerformClick();

                // Take(25) drops the last sample line, the removed [Version]; Alpha's new value
                // and Count's new name are replaced in the remaining lines.
                var expected = GmdBytes.SampleLines.Take(25).Select(s => s.Replace("[Alpha]   200", "[Alpha]   2").Replace("[Count]", "[Total]")).ToList();
                // Index 18 follows "[Depth]" at 17, so the pasted copy becomes Inner's last child,
                // at three tabs.
                expected.Insert(18, "\t\t\t[Alpha]   2");
                Assert.Equal(NodeStatus.Modified, node.PackageEntry.Status);
                Assert.Equal(expected, Lines(Tree(editor).Nodes));
            }
        }

        [Fact]
        public void ExportWritesOneLinePerNodeIndentedByLevel()
        {
            var path = Path.Combine(NewDirectory(), "rows.txd");
            File.WriteAllBytes(path, GmdBytes.Rows());
            // The tree view is used on its own, without an editor, by giving it a GmdFile
            // directly.
            var tree = new FileTreeView { File = new GmdFile(path) };

            tree.ExportToFile(path + ".txt");

            // A file whose root is an array shows the file name, then each element as "<数组节点>"
            // with its unnamed group beneath it under the same text, then the Row attribute.
            Assert.Equal(new[] { "rows.txd", "\t<数组节点>", "\t\t<数组节点>", "\t\t\t[Row]   1", "\t<数组节点>", "\t\t<数组节点>", "\t\t\t[Row]   2" },
                File.ReadAllLines(path + ".txt"));
        }

        [Fact]
        public void StandaloneEditorSavesTheFileAndLoadsItAgain()
        {
            var path = Path.Combine(NewDirectory(), "rows.txd");
            File.WriteAllBytes(path, GmdBytes.Rows());
            using (var editor = new FileEditor { ShowToolbar = false, File = path })
            {
                ((NodeBase)Tree(editor).Nodes[0].Nodes[0]).Remove();
                editor.Save(path);

                // The saved file must equal the hand-written bytes of the second row alone. A file
                // whose root is an array is therefore written as bare elements, with no marker or
                // count in front.
                Assert.Equal(GmdBytes.Row(2), File.ReadAllBytes(path));
                Assert.Equal(new[] { "rows.txd", "\t<数组节点>", "\t\t<数组节点>", "\t\t\t[Row]   2" }, Lines(Tree(editor).Nodes));
                // After saving, the root is no longer shown as changed.
                Assert.NotEqual(Color.Red, Tree(editor).Nodes[0].ForeColor);
            }
        }
    }
}
