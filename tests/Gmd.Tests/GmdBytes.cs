/*
 * Writes GMD bytes by hand from small combinators and holds the text lines the editor should show
 * for them. Name keys a string; Attr, Group and Array each put a tag and a 32-bit length in front;
 * List and Element each put a marker and a count in front. Sample and Rows put these together into
 * whole files. SampleLines is the expected tree text for Sample.
 */
using System;
using System.Linq;
using System.Text;

namespace Gmd.Tests
{
    /// <summary>
    /// Writes GMD bytes by hand after the file layout (keyed names and text, TD/TA markers), so the
    /// model is checked against the layout and not against its own writer.
    /// </summary>
    static class GmdBytes
    {
        /// <summary>
        /// Concatenates the parts in the order given.
        /// </summary>
        public static byte[] Cat(params byte[][] parts) { return parts.SelectMany(p => p).ToArray(); }
        /// <summary>
        /// Uses the machine's byte order, which is little-endian on x86 and x64, the order the hex
        /// strings in RuleTests expect.
        /// </summary>
        public static byte[] I(int v) { return BitConverter.GetBytes(v); }
        /// <summary>
        /// XORs each byte with (length ^ 0xFF), so applying Key twice to data of the same length
        /// restores it. For "A" in UTF-16 (41 00), length 2 gives key 0xFD, and the result is BC
        /// FD.
        /// </summary>
        static byte[] Key(byte[] b) { return b.Select(x => (byte)(x ^ (b.Length ^ 0xFF))).ToArray(); }

        static byte[] Name(string s)
        {
            // A name in angle brackets is written as single-byte ASCII with the brackets stripped;
            // any other name is written as UTF-16. For example, "<ab>" gives 02 00 9C 9F and "ab"
            // gives 04 00 9A FB 99 FB.
            var b = s.StartsWith("<") ? Encoding.ASCII.GetBytes(s.Substring(1, s.Length - 2)) : Encoding.Unicode.GetBytes(s);
            // A 16-bit byte count comes first, then the keyed bytes.
            return Cat(BitConverter.GetBytes((short)b.Length), Key(b));
        }

        /// <summary>
        /// Writes the type byte, the name, the 32-bit data length and then the data. Only tags 8
        /// and 9 (text and buffers in Sample) have their data keyed, with the key taken from the
        /// data's own length.
        /// </summary>
        public static byte[] Attr(int tag, string name, byte[] data) { return Cat(new[] { (byte)tag }, Name(name), I(data.Length), tag == 8 || tag == 9 ? Key(data) : data); }
        /// <summary>
        /// A list marker, a 16-bit child count, then the children.
        /// </summary>
        public static byte[] List(params byte[][] children) { return Cat(I(0x01014454), BitConverter.GetBytes((short)children.Length), Cat(children)); }
        /// <summary>
        /// An element marker takes a 32-bit count, unlike a list's 16-bit count.
        /// </summary>
        public static byte[] Element(params byte[][] children) { return Cat(I(0x01014154), I(children.Length), Cat(children)); }

        public static byte[] Group(string name, params byte[][] children)
        {
            var body = List(children);
            // Tag 0xB; a null name writes no name bytes at all, as in the unnamed groups inside
            // array elements; the length covers the whole list body, marker and count included.
            return Cat(new byte[] { 0xB }, name == null ? new byte[0] : Name(name), I(body.Length), body);
        }

        public static byte[] Array(string name, params byte[][] elements)
        {
            var body = Cat(elements);
            // Tag 0xC; the elements follow the length with no count in front of them.
            return Cat(new byte[] { 0xC }, Name(name), I(body.Length), body);
        }

        /// <summary>A node list root with a nested group, an array of two elements and one attribute of each type.</summary>
        public static byte[] Sample()
        {
            // The root is a bare list, with no tag or length in front of it.
            return List(
                Group("Settings",
                    Attr(1, "Visible", I(1)),
                    Attr(2, "Alpha", new byte[] { 200 }),
                    Attr(3, "Letter", BitConverter.GetBytes('A')),
                    Attr(4, "Width", BitConverter.GetBytes((ushort)640)),
                    Attr(5, "Offset", BitConverter.GetBytes((short)-12)),
                    Attr(6, "Color", BitConverter.GetBytes(0xFF00FF00u)),
                    Attr(7, "Count", I(-42)),
                    Attr(8, "Title", Encoding.Unicode.GetBytes("你好")),
                    Attr(9, "Size", Cat(I(100), I(50))),
                    Attr(9, "Margin", Cat(I(1), I(2), I(3), I(4))),
                    Attr(9, "Data", new byte[] { 0x0A, 0xFF, 0x12 }),
                    Attr(14, "BigNum", BitConverter.GetBytes(1234567890123L)),
                    Attr(15, "Ratio", BitConverter.GetBytes(1.5)),
                    Attr(7, "<Id>", I(7)),
                    Group("Inner", Attr(7, "Depth", I(2)))),
                Array("Items",
                    Element(Group(null, Attr(7, "Index", I(0)))),
                    Element(Group(null, Attr(7, "Index", I(1))))),
                Attr(7, "Version", I(3)));
        }

        /// <summary>
        /// Expected tree text for Sample loaded as "sample.gmd". Attributes show as "[Name]
        /// value" with three spaces, and a single-byte name keeps its angle brackets. Color shows
        /// unsigned, buffers of two or four ints show as tuples, and other buffers show as
        /// 0x-prefixed hex.
        /// </summary>
        public static readonly string[] SampleLines =
        {
            "sample.gmd",
            "\tSettings",
            "\t\t[Visible]   True",
            "\t\t[Alpha]   200",
            "\t\t[Letter]   A",
            "\t\t[Width]   640",
            "\t\t[Offset]   -12",
            "\t\t[Color]   4278255360",
            "\t\t[Count]   -42",
            "\t\t[Title]   你好",
            "\t\t[Size]   (100, 50)",
            "\t\t[Margin]   (1, 2, 3, 4)",
            "\t\t[Data]   0x0AFF12",
            "\t\t[BigNum]   1234567890123",
            "\t\t[Ratio]   1.5",
            "\t\t<Id>   7",
            "\t\tInner",
            "\t\t\t[Depth]   2",
            "\tItems",
            "\t\t<数组节点>",
            "\t\t\t<数组节点>",
            "\t\t\t\t[Index]   0",
            "\t\t<数组节点>",
            "\t\t\t<数组节点>",
            "\t\t\t\t[Index]   1",
            "\t[Version]   3",
        };

        /// <summary>
        /// One array element holding an unnamed group with an Int attribute Row set to n.
        /// </summary>
        public static byte[] Row(int n) { return Element(Group(null, Attr(7, "Row", I(n)))); }

        /// <summary>A file whose root is an array: just its elements.</summary>
        public static byte[] Rows() { return Cat(Row(1), Row(2)); }
    }
}
