/*
 * Checks the format rules and editing rules against hand-picked bytes and small trees. The checks
 * cover the encoding and round trip of each attribute type, name keying, and refusal of malformed
 * input. They also cover which node kinds each tree node accepts, renaming, clipboard shortcuts,
 * the add dialog's value and hex parsing, and the written length of nested arrays. Non-public UI
 * members are reached by reflection, so renaming them fails these tests only at run time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UPB3.ExternalEditor.Gmd;
using UPB3.ExternalEditor.Gmd.UI;
using UPB3.ExternalEditor.Gmd.UI.Dialogs;
using UPB3.ExternalEditor.Gmd.UI.TreeNodes;
using Xunit;

namespace Gmd.Tests
{
    /// <summary>
    /// The file format's rules and the editing rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Upper-case hex with an optional separator, for example 41 00 with " " gives "41 00".
        /// </summary>
        static string Hex(byte[] bytes, string separator = "") { return BitConverter.ToString(bytes).Replace("-", separator); }

        /// <summary>
        /// Reads two hex digits per byte; a trailing odd digit is dropped by the integer division.
        /// </summary>
        static byte[] Bytes(string hex) { return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray(); }

        /// <summary>The bytes after the type byte and the name "A" (02 00 BC FD): the length field, then the data.</summary>
        [Theory]
        [InlineData(GmdNodeType.Bool, true, "0400000001000000")]
        [InlineData(GmdNodeType.Byte, (byte)200, "01000000C8")]
        [InlineData(GmdNodeType.Char, 'A', "020000004100")]
        [InlineData(GmdNodeType.Word, (ushort)640, "020000008002")]
        [InlineData(GmdNodeType.Short, (short)-12, "02000000F4FF")]
        [InlineData(GmdNodeType.DWord, 0xFF00FF00u, "0400000000FF00FF")]
        [InlineData(GmdNodeType.Int, -42, "04000000D6FFFFFF")]
        [InlineData(GmdNodeType.Int64, 1L, "080000000100000000000000")]
        [InlineData(GmdNodeType.UInt64, ulong.MaxValue, "08000000FFFFFFFFFFFFFFFF")]
        [InlineData(GmdNodeType.Double, 1.5, "08000000000000000000F83F")]
        [InlineData(GmdNodeType.String, "Hi", "04000000B3FB92FB")]
        [InlineData(GmdNodeType.Buffer, new byte[] { 0x0A, 0xFF, 0x12 }, "03000000F603EE")]
        public void EachAttributeTypeIsWrittenAndReadBack(GmdNodeType type, object value, string tail)
        {
            // Worked case: String "Hi" is 48 00 69 00 in UTF-16, four bytes, so the key is 0xFB.
            // This gives the length 04000000 followed by B3 FB 92 FB. A Buffer of three bytes uses
            // key 0xFC.
            var attribute = new GmdAttribute("A", type, value);

            Assert.Equal(((byte)type).ToString("X2") + "0200BCFD" + tail, Hex(attribute.DataBytes));
            // DataBytesLength must agree with the bytes actually produced.
            Assert.Equal(attribute.DataBytes.Length, attribute.DataBytesLength);

            var root = new GmdNode();
            root.AddNode(attribute);
            var stream = new MemoryStream();
            // The attribute is wrapped in an unnamed root node, saved to memory, and loaded back.
            new GmdFile { Root = root }.Save(stream);
            stream.Position = 0;
            var file = new GmdFile();
            file.LoadFromStream(stream);
            // Assert.Equal on objects uses Equals, so the loaded value must have the same CLR type
            // as well as the same number, for example byte 200 and not int 200.
            Assert.Equal(value, ((GmdAttribute)((GmdNode)file.Root).Nodes.Single()).Value);
        }

        [Theory]
        [InlineData("<ab>", "02009C9F")]
        [InlineData("ab", "04009AFB99FB")]
        public void NamesAreCodedBothWays(string name, string hex)
        {
            // EncryptString and DecryptString must be inverses, the 16-bit length prefix included.
            Assert.Equal(hex, Hex(Utility.EncryptString(name)));
            Assert.Equal(name, new MemoryStream(Bytes(hex)).DecryptString());
        }

        [Theory]
        [InlineData("544401010100" + "0A" + "0000", "0x0A")]
        [InlineData("00000000", "无法识别的文件结构")]
        [InlineData("5441010100000000" + "5444010100000000", "TA")]
        [InlineData("544401010100" + "07" + "0000" + "02000000" + "0000", "0x7标签类型")]
        public void UnknownTagsAndWrongMarkersAreRefused(string hex, string message)
        {
            // Record.Exception returns null when nothing is thrown, so ex.Message then throws and
            // a load that accepts bad input still fails. The cases are an unknown tag 0x0A in a
            // list, a first marker of zeros, an element marker where a list belongs, and tag 7
            // with two data bytes.
            var ex = Record.Exception(() => new GmdFile().LoadFromStream(new MemoryStream(Bytes(hex))));

            Assert.Contains(message, ex.Message);
        }

        /// <summary>
        /// The default branch covers "element" and any other string.
        /// </summary>
        static GmdNodeBase Make(string kind)
        {
            switch (kind)
            {
                case "attribute": return new GmdAttribute("a", GmdNodeType.Int, 1);
                case "node": return new GmdNode("n");
                case "unnamed": return new GmdNode();
                case "array": return new GmdArray("r");
                default: return new GmdArrayElement();
            }
        }

        /// <summary>Expected answers, in order, for an attribute, a named node, an unnamed node, an array and an element.</summary>
        [Theory]
        [InlineData("node", "TTFTF")]
        [InlineData("unnamed", "TTFTF")]
        [InlineData("array", "FFFFT")]
        [InlineData("element", "FFTFF")]
        [InlineData("attribute", "FFFFF")]
        public void EachKindGoesOnlyWhereItBelongs(string target, string expected)
        {
            var node = new NodeBase(new GmdFile(), Make(target));

            // The answers are collected in the order attribute, named node, unnamed node, array,
            // element. A node takes attributes, named nodes and arrays, an array takes only
            // elements, an element takes only an unnamed node, and an attribute takes nothing.
            var answers = new[] { "attribute", "node", "unnamed", "array", "element" }.Select(s => node.CanAccept(Make(s)) ? 'T' : 'F');

            Assert.Equal(expected, new string(answers.ToArray()));
            // A null candidate is refused by every kind.
            Assert.False(node.CanAccept(null));
        }

        [Theory]
        [InlineData("<ab>", "cd", "<cd>")]
        [InlineData("ab", "cd", "cd")]
        [InlineData("ab", "", "ab")]
        public void RenameKeepsTheBracketsOfSingleByteNames(string name, string newName, string expected)
        {
            var node = new AttributeNode(new GmdFile(), new GmdAttribute(name, GmdNodeType.Int, 1));

            // Renaming "<ab>" to "cd" gives "<cd>", while an empty new name leaves the name as it
            // was and the node unchanged.
            node.Rename(newName);

            Assert.Equal(expected, node.Node.NodeName);
            Assert.Equal(newName.Length > 0, node.Node.IsChanged);
        }

        static void Key(FileTreeView tree, Keys keys)
        {
            // Calls the tree's non-public ProcessCmdKey with an empty Message, so shortcuts run
            // without showing the control or giving it focus.
            typeof(FileTreeView).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { new Message(), keys });
        }

        static FileTreeView SampleTree()
        {
            // GetTempFileName creates a new file on each call; it is not removed afterwards.
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, GmdBytes.Sample());
            return new FileTreeView { File = new GmdFile(path) };
        }

        [Fact]
        public void ShortcutKeysPasteOnlyWhereTheTargetTakesTheKind()
        {
            var tree = SampleTree();
            var settings = tree.Nodes[0].Nodes[0];
            var inner = settings.Nodes.Cast<TreeNode>().Single(s => s.Text == "Inner");
            // Nodes[1] under Settings is Alpha and Nodes[3] is Width, the indices following the
            // order in Sample.
            var width = settings.Nodes[3];

            tree.SelectedNode = settings.Nodes[1];
            Key(tree, Keys.Control | Keys.C);
            tree.SelectedNode = width;
            Key(tree, Keys.Control | Keys.V);
            tree.SelectedNode = inner;
            Key(tree, Keys.Control | Keys.V);

            // The paste onto an attribute is refused, so Width gains no children.
            Assert.Empty(width.Nodes);
            // The paste into Inner appends the copy after its existing child.
            Assert.Equal(new[] { "[Depth]   2", "[Alpha]   200" }, inner.Nodes.Cast<TreeNode>().Select(s => s.Text));
        }

        [Fact]
        public void ACutNodeIsNotPastedOntoItselfOrIntoItsSubtree()
        {
            var tree = SampleTree();
            var settings = tree.Nodes[0].Nodes[0];
            var inner = settings.Nodes.Cast<TreeNode>().Single(s => s.Text == "Inner");

            tree.SelectedNode = settings;
            Key(tree, Keys.Control | Keys.X);
            Key(tree, Keys.Control | Keys.V);
            tree.SelectedNode = inner;
            Key(tree, Keys.Control | Keys.V);

            // Pasting the cut node onto itself and into its own subtree are both refused. Settings
            // stays where it was, so a cut leaves the node in place until a paste is accepted.
            Assert.Equal(new[] { "Settings", "Items", "[Version]   3" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(s => s.Text));
            Assert.Equal(new[] { "[Depth]   2" }, inner.Nodes.Cast<TreeNode>().Select(s => s.Text));
        }

        /// <summary>
        /// GetField on the runtime type does not return private fields of base classes, so the
        /// field must be declared on the dialog class itself.
        /// </summary>
        static T Field<T>(object owner, string name) { return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner); }

        /// <summary>
        /// The value box and the hex box give the same bytes for each type in the list, and OK takes
        /// the hex input as it is.
        /// </summary>
        [Theory]
        [InlineData(2, "true", "01")]
        [InlineData(3, "200", "C8")]
        [InlineData(4, "65", "41 00")]
        [InlineData(5, "640", "80 02")]
        [InlineData(6, "-12", "F4 FF")]
        [InlineData(7, "4278255360", "00 FF 00 FF")]
        [InlineData(8, "-42", "D6 FF FF FF")]
        [InlineData(9, "1234567890123", "CB 04 FB 71 1F 01 00 00")]
        [InlineData(10, "18446744073709551615", "FF FF FF FF FF FF FF FF")]
        [InlineData(11, "Hi", "48 00 69 00")]
        [InlineData(12, "1.5", "00 00 00 00 00 00 F8 3F")]
        [InlineData(13, "100,50", "64 00 00 00 32 00 00 00")]
        [InlineData(14, "1 2 3 4", "01 00 00 00 02 00 00 00 03 00 00 00 04 00 00 00")]
        [InlineData(15, null, "DE AD")]
        public void AddDialogParsesValueAndHexForEachType(int typeIndex, string value, string hex)
        {
            using (var dialog = new AddGmdNode())
            {
                // The index is a position in cbType's list and not a GmdNodeType value: 2 is a
                // boolean, and 15 is tested with hex input only.
                Field<ComboBox>(dialog, "cbType").SelectedIndex = typeIndex;
                if (value != null)
                {
                    // Parses the text by the selected type into raw, unkeyed bytes. For example,
                    // "65" at index 4 gives 41 00, and "100,50" at index 13 gives two 32-bit ints.
                    dialog.AssignNodeValue(value);
                    Assert.Equal(hex, Hex(dialog.Buffer, " "));
                }

                Field<TextBox>(dialog, "txtName").Text = "N";
                Field<RadioButton>(dialog, "radHex").Checked = true;
                Field<TextBox>(dialog, "txtHex").Text = hex;
                // Raises btnOk's Click through Control.OnClick by reflection, with hex input
                // selected.
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<Button>(dialog, "btnOk"), new object[] { EventArgs.Empty });

                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                // OK keeps the hex bytes exactly as typed.
                Assert.Equal(hex, Hex(dialog.Buffer, " "));
            }
        }

        /// <summary>Hex input shown in the value box when switching to it reads back to the same bytes.</summary>
        [Theory]
        [InlineData(4, "41 00")]
        [InlineData(12, "34 33 33 33 33 33 D3 3F")]
        [InlineData(13, "64 00 00 00 32 00 00 00")]
        [InlineData(14, "01 00 00 00 02 00 00 00 03 00 00 00 FC FF FF FF")]
        public void HexInputSwitchedToTheValueBoxKeepsItsBytes(int typeIndex, string hex)
        {
            using (var dialog = new AddGmdNode())
            {
                Field<ComboBox>(dialog, "cbType").SelectedIndex = typeIndex;
                Field<RadioButton>(dialog, "radHex").Checked = true;
                Field<TextBox>(dialog, "txtHex").Text = hex;
                // Switching to the value box shows the bytes as a value and must parse that text
                // back to the same bytes, including a double whose text form has to round-trip
                // exactly.
                Field<RadioButton>(dialog, "radValue").Checked = true;

                Assert.Equal(hex, Hex(dialog.Buffer, " "));
            }
        }

        static GmdNodeBase Reload(GmdFile file)
        {
            var stream = new MemoryStream();
            file.Save(stream);
            // The position is reset to 0; without this the load would start reading at the end of
            // what was just written.
            stream.Position = 0;
            var loaded = new GmdFile();
            loaded.LoadFromStream(stream);
            return loaded.Root;
        }

        [Fact]
        public void AnUnnamedArrayInsideANodeIsWrittenAsItsLengthSays()
        {
            var element = new GmdArrayElement();
            element.AddNode(new GmdNode());
            var array = new GmdArray();
            array.AddNode(element);
            var root = new GmdNode();
            root.AddNode(array);
            root.AddNode(new GmdAttribute("A", GmdNodeType.Int, 5));

            Assert.Equal(array.DataBytesLength, array.DataBytes.Length);
            // The unnamed array reloads with the name "<>". The attribute after it is still read
            // as "A", which only works if the array's length field matched the bytes written.
            Assert.Equal(new[] { "<>", "A" }, ((GmdNode)Reload(new GmdFile { Root = root })).Nodes.Select(s => s.NodeName));
        }

        [Fact]
        public void TheFileRootEntryTakesWhatTheFilesRootItemTakes()
        {
            var tree = SampleTree();
            var root = (NodeBase)tree.Nodes[0];
            var alpha = ((NodeBase)root.Nodes[0].Nodes[1]).Copy();

            // The file's root is a list, so the root entry refuses an element and takes an
            // attribute.
            Assert.False(root.CanAccept(new GmdArrayElement()));
            Assert.True(root.CanAccept(alpha));
            root.AcceptAdd(alpha);

            // AcceptAdd appends, so the copy reloads after Version, as the last root child.
            Assert.Equal(new[] { "Settings", "Items", "Version", "Alpha" }, ((GmdNode)Reload(tree.File)).Nodes.Select(s => s.NodeName));
            // With no model given, the entry follows the file's root; an array root takes
            // elements.
            Assert.True(new NodeBase(new GmdFile { Root = new GmdArray() }, null).CanAccept(new GmdArrayElement()));
        }
    }
}
