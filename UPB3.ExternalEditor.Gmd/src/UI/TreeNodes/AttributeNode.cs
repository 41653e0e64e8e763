/*
 * Shows a GmdAttribute as its name and value and redraws whenever the model raises StateChanged.
 * Byte arrays of 8 or 16 bytes are read as two or four 32-bit integers, other lengths as hex.
 * Remark describes the chosen reading.
 */
using System;

namespace UPB3.ExternalEditor.Gmd.UI.TreeNodes
{
    class AttributeNode : NodeBase
    {
        public AttributeNode(GmdFile file, GmdNodeBase node) : base(file, node)
        {
            RefreshValue();
            // The subscription keeps the text in step with later changes to the attribute.
            node.StateChanged += node_StateChanged;
        }

        private void node_StateChanged(object sender, EventArgs e)
        {
            RefreshValue();
        }

        protected override void RefreshValue()
        {
            var attr = (Node as GmdAttribute);
            var val = "";
            if (attr.Value is byte[])
            {
                var buf = attr.Value as byte[];

                if (buf.Length == 8)
                {
                    // BitConverter reads in machine byte order, at offsets 0 and 4.
                    val = $"({BitConverter.ToInt32(buf, 0)}, {BitConverter.ToInt32(buf, 4)})";
                    Remark = "这是个8字节数据。软件猜测这是大小或位置的数据，带有两个数据项。";
                }
                else if (buf.Length == 16)
                {
                    val = $"({BitConverter.ToInt32(buf, 0)}, {BitConverter.ToInt32(buf, 4)}, {BitConverter.ToInt32(buf, 8)}, {BitConverter.ToInt32(buf, 12)})";
                    Remark = "这是个16字节数据。软件猜测这是margin或padding的数据，带有四个数据项。";
                }
                else
                {
                    // E.g. bytes 0x0A, 0xFF, 0x01 give "0x0AFF01": BitConverter's dashes are
                    // removed.
                    val = "0x" + BitConverter.ToString(buf).Replace("-", "").ToUpper();
                    Remark = "这是个{0}字节数据，暂时未知具体内容，请自行判断。".FormatWith(buf.Length);
                }
            }
            else
            {
                val = attr.Value.ToString();
                Remark = "这是常规的数据。";
            }
            // Names starting with "<" are shown as they are, other names in brackets, with three
            // spaces before the value, e.g. "size" gives "[size]   (1, 2)".
            Text = $"{(Node.NodeName.StartsWith("<") ? "" : "[")}{Node.NodeName}{(Node.NodeName.StartsWith("<") ? "" : "]")}   {val}";
        }
    }
}
