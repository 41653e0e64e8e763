/*
 * Collects a node name, a node type and, for property types, a value that is kept in two
 * synchronized forms: typed text and space-separated hex bytes. The combo box index picks the type
 * through AssignNodeType. The checked radio button decides which text box is the source, and that
 * box's TextChanged handler parses it with AssignNodeValue or ParseBuffer into the shared Value
 * and Buffer properties, then rewrites the other box. The OK button re-parses with the final type
 * before closing with DialogResult.OK, so callers read NodeName, NodeType, Value and Buffer after
 * that result.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using FSLib.Extension;
using FSLib.Windows.Forms;

namespace UPB3.ExternalEditor.Gmd.UI.Dialogs
{
    public partial class AddGmdNode: Form
    {
        public AddGmdNode()
        {
            InitializeComponent();

            // Both radio buttons sit in the same panel, so checking one unchecks the other and
            // both handlers run. Each handler enables only its own box and re-parses it, and the
            // handler of the box that lost the check returns at its guard.
            radHex.CheckedChanged += (s, e) =>
                                        {
                                            txtHex.Enabled = radHex.Checked;
                                            TxtHex_TextChanged(null, null);
                                        };
            radValue.CheckedChanged += (s, e) =>
                                        {
                                            txtValue.Enabled = radValue.Checked;
                                            TxtValue_TextChanged(null, null);
                                        };
            // Handlers are attached before the index is set below, so setting it to 0 runs
            // CbType_SelectedIndexChanged and disables the value panel for the default node type.
            cbType.SelectedIndexChanged += CbType_SelectedIndexChanged;

            txtHex.TextChanged += TxtHex_TextChanged;
            txtValue.TextChanged += TxtValue_TextChanged;

            cbType.SelectedIndex = 0;

            // btnOk has no DialogResult of its own and is the AcceptButton, so both a click and
            // Enter go through the checks in BtnOk_Click; only that method closes the dialog with
            // OK.
            btnOk.Click += BtnOk_Click;
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            if (NodeName.IsNullOrEmpty())
            {
                MessageDialog.Information(this, "请输入节点名...");
                return;
            }

            // The type and the active box are parsed again here so that Value matches the type
            // selected at this moment rather than the one in effect at the last text edit.
            AssignNodeType();
            if (radValue.Checked)
                TxtValue_TextChanged(null, null);
            else if (radHex.Checked)
                TxtHex_TextChanged(null, null);
            // Plain nodes and arrays carry no value, so only the property types require a parsed
            // Value; a null Value leaves the dialog open.
            if (NodeType != GmdNodeType.Data && NodeType != GmdNodeType.Array)
            {
                if (Value == null)
                {
                    MessageDialog.Information(this, "看起来阁下输入的内容不怎么对劲...");
                    return;
                }
            }

            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void TxtValue_TextChanged(object sender, EventArgs e)
        {
            // The guard also stops feedback: writing txtHex.Text below fires TxtHex_TextChanged,
            // which returns at once because radHex is unchecked.
            if (!radValue.Checked) return;

            MarkError(false);

            // The hex box is cleared first so that after an empty or failed parse it shows no
            // stale bytes.
            txtHex.Clear();

            if (txtValue.TextLength == 0)
                return;

            AssignNodeValue(txtValue.Text);
            if (Value == null)
            {
                MarkError(true);
                return;
            }

            // For example, with the INT entry the text 258 gives the bytes 02 01 00 00 in
            // little-endian machine order, shown as "02 01 00 00".
            txtHex.Text = Buffer.Select(s => s.ToString("X2")).JoinAsString(" ");
        }

        /// <summary>
        /// Its runtime type depends on NodeType and on which parser ran: for the coordinate entry
        /// it is an int array from the value box but a Point from the hex box. It is null when
        /// parsing failed or produced nothing.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Holds the bytes that encode Value, trimmed to the width of the type, or null when
        /// parsing failed.
        /// </summary>
        public byte[] Buffer { get; private set; }

        public string NodeName
        {
            get { return txtName.Text; }
        }

        /// <summary>
        /// Set by AssignNodeType from the combo index. Entries 13 to 15 all become Buffer, and the
        /// parsers tell them apart by SelectedIndex.
        /// </summary>
        public GmdNodeType NodeType { get; private set; }

        private void AssignNodeType()
        {
            // Cases follow the order of the combo box items. With no item selected (-1) no case
            // matches, and NodeType keeps its previous value.
            switch (cbType.SelectedIndex)
            {
                case 0:
                    NodeType = GmdNodeType.Data;
                    break;
                case 1:
                    NodeType = GmdNodeType.Array;
                    break;
                case 2:
                    NodeType = GmdNodeType.Bool;
                    break;
                case 3:
                    NodeType = GmdNodeType.Byte;
                    break;
                case 4:
                    NodeType = GmdNodeType.Char;
                    break;
                case 5:
                    NodeType = GmdNodeType.Word;
                    break;
                case 6:
                    NodeType = GmdNodeType.Short;
                    break;
                case 7:
                    NodeType = GmdNodeType.DWord;
                    break;
                case 8:
                    NodeType = GmdNodeType.Int;
                    break;
                case 9:
                    NodeType = GmdNodeType.Int64;
                    break;
                case 10:
                    NodeType = GmdNodeType.UInt64;
                    break;
                case 11:
                    NodeType = GmdNodeType.String;
                    break;
                case 12:
                    NodeType = GmdNodeType.Double;
                    break;
                case 13:
                case 14:
                case 15:
                    NodeType = GmdNodeType.Buffer;
                    break;
            }
        }

        public void ParseBuffer(string value)
        {
            // Both results are reset first, so an early return, or an exception thrown before
            // Value is assigned, leaves Value null.
            Value = null;
            Buffer = null;
            if (value.IsNullOrEmpty())
                return;
            AssignNodeType();
            try
            {
                // Every pair of hex digits becomes a byte and anything else is skipped, so "0a-1B
                // zz" yields 0A 1B and an odd trailing digit is dropped. No matches gives an empty
                // array, which makes the indexers below throw and lands in the catch.
                Buffer = Regex.Matches(value, "[a-f\\d]{2}", RegexOptions.IgnoreCase).Cast<Match>().Select(
                    s => byte.Parse(s.Value, System.Globalization.NumberStyles.AllowHexSpecifier)).ToArray();
                switch (NodeType)
                {
                    case GmdNodeType.Bool:
                        // Any non-zero first byte is true, and extra bytes are dropped so that
                        // Buffer keeps one byte.
                        Value = Buffer[0] != 0;
                        Buffer = Buffer.Take(1).ToArray();
                        break;
                    case GmdNodeType.Byte:
                        Value = Buffer[0];
                        Buffer = Buffer.Take(1).ToArray();
                        break;
                    case GmdNodeType.Char:
                        Value = BitConverter.ToChar(Buffer, 0);
                        Buffer = Buffer.Take(2).ToArray();
                        break;
                    case GmdNodeType.Word:
                        // Fixed-width types read from the start and drop extra bytes, and too few
                        // bytes make BitConverter throw. For example, "34 12 FF" gives 0x1234 =
                        // 4660 on a little-endian machine and Buffer 34 12.
                        Value = BitConverter.ToUInt16(Buffer, 0);
                        Buffer = Buffer.Take(2).ToArray();
                        break;
                    case GmdNodeType.Short:
                        Value = BitConverter.ToInt16(Buffer, 0);
                        Buffer = Buffer.Take(2).ToArray();
                        break;
                    case GmdNodeType.DWord:
                        Value = BitConverter.ToUInt32(Buffer, 0);
                        Buffer = Buffer.Take(4).ToArray();
                        break;
                    case GmdNodeType.Int:
                        Value = BitConverter.ToInt32(Buffer, 0);
                        Buffer = Buffer.Take(4).ToArray();
                        break;
                    case GmdNodeType.String:
                        // The whole buffer is decoded as UTF-16 little-endian, with no trimming.
                        Value = Encoding.Unicode.GetString(Buffer);
                        break;
                    case GmdNodeType.Buffer:
                        // Index 13 needs exactly 8 bytes (two Int32) and index 14 exactly 16 (four
                        // Int32); any other length clears Buffer, which TxtHex_TextChanged reports
                        // as an error. Index 15 keeps every byte and stores them re-formatted as
                        // upper-case hex text.
                        if (cbType.SelectedIndex == 13)
                        {
                            if (Buffer.Length == 8)
                                Value = new Point(BitConverter.ToInt32(Buffer, 0),
                                                  BitConverter.ToInt32(Buffer, 4));
                            else
                                Buffer = null;
                        }
                        else if (cbType.SelectedIndex == 14)
                        {
                            if (Buffer.Length == 16)
                                Value = new Padding(BitConverter.ToInt32(Buffer, 0), BitConverter.ToInt32(Buffer, 4),
                                                            BitConverter.ToInt32(Buffer, 8), BitConverter.ToInt32(Buffer, 12));
                            else
                                Buffer = null;
                        }
                        else
                            Value = Buffer.Select(s => s.ToString("X2")).JoinAsString(" ");
                        break;
                    case GmdNodeType.Int64:
                        Value = BitConverter.ToInt64(Buffer, 0);
                        Buffer = Buffer.Take(8).ToArray();
                        break;
                    case GmdNodeType.Double:
                        Value = BitConverter.ToDouble(Buffer, 0);
                        Buffer = Buffer.Take(8).ToArray();
                        break;
                    case GmdNodeType.UInt64:
                        Buffer = Buffer.Take(8).ToArray();
                        Value = BitConverter.ToUInt64(Buffer, 0);
                        break;
                }
            }
            catch (Exception)
            {
                // Short input and empty matches end here with Buffer null; Value was not assigned
                // on those paths.
                Buffer = null;
            }
        }

        public void AssignNodeValue(string value)
        {
            Value = null;
            Buffer = null;
            if (value.IsNullOrEmpty())
                return;
            AssignNodeType();
            try
            {
                switch (NodeType)
                {
                    case GmdNodeType.Bool:
                        // Only "1" or "true" in any letter case gives true, and every other text
                        // gives false, so this type never fails to parse.
                        Value = value == "1" || value.IsIgnoreCaseEqualTo("true");
                        Buffer = new byte[] {(byte)((bool)Value ? 1 : 0)};
                        break;
                    case GmdNodeType.Byte:
                        Value = byte.Parse(value);
                        Buffer = new[] {(byte)Value};
                        break;
                    case GmdNodeType.Char:
                        // The text is a number, not a character: "65" gives 'A' and the bytes 41
                        // 00, and a negative short such as -1 wraps to U+FFFF.
                        Value = (char)short.Parse(value);
                        Buffer = BitConverter.GetBytes((char)Value);
                        break;
                    case GmdNodeType.Word:
                        Value = ushort.Parse(value);
                        Buffer = BitConverter.GetBytes((ushort)Value);
                        break;
                    case GmdNodeType.Short:
                        Value = short.Parse(value);
                        Buffer = BitConverter.GetBytes((short)Value);
                        break;
                    case GmdNodeType.DWord:
                        Value = uint.Parse(value);
                        Buffer = BitConverter.GetBytes((uint)Value);
                        break;
                    case GmdNodeType.Int:
                        Value = int.Parse(value);
                        Buffer = BitConverter.GetBytes((int)Value);
                        break;
                    case GmdNodeType.String:
                        Value = value;
                        Buffer = Encoding.Unicode.GetBytes(value);
                        break;
                    case GmdNodeType.Buffer:
                        // Numbers may be separated by commas, spaces, semicolons or slashes, so
                        // "10, 20" and "10/20" both give two Int32 values.
                        var numbers =
                            value.Split(new[] {',', ' ', ';', '/', '\\'}, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s)).ToArray();
                        // Only the count that matches the entry (2 for index 13, 4 for index 14)
                        // sets Value, here to the int array itself. A wrong count, or index 15
                        // whose value box is disabled, leaves Value null.
                        if (cbType.SelectedIndex == 13 && numbers.Length == 2)
                        {
                            Value = numbers;
                            Buffer = numbers.SelectMany(BitConverter.GetBytes).ToArray();
                        }
                        else if (cbType.SelectedIndex == 14 && numbers.Length == 4)
                        {
                            Value = numbers;
                            Buffer = numbers.SelectMany(BitConverter.GetBytes).ToArray();
                        }
                        break;
                    case GmdNodeType.Int64:
                        Value = long.Parse(value);
                        Buffer = BitConverter.GetBytes((long)Value);
                        break;
                    case GmdNodeType.Double:
                        // Parsing uses the current culture's number format.
                        Value = double.Parse(value);
                        Buffer = BitConverter.GetBytes((double)Value);
                        break;
                    case GmdNodeType.UInt64:
                        Value = ulong.Parse(value);
                        Buffer = BitConverter.GetBytes((ulong)Value);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        void MarkError(bool error)
        {
            // Both boxes share one colour, so the error shows whichever side is being edited.
            txtHex.ForeColor = txtValue.ForeColor = error ? Color.Red : SystemColors.ControlText;
        }

        private void TxtHex_TextChanged(object sender, EventArgs e)
        {
            if (!radHex.Checked) return;

            MarkError(false);

            // Clearing the value box fires TxtValue_TextChanged, which returns because radValue is
            // unchecked.
            txtValue.Clear();

            if (txtHex.TextLength == 0)
                return;

            ParseBuffer(txtHex.Text);
            // A null Buffer is the failure signal here, since each failing path in ParseBuffer
            // leaves Buffer null.
            if (Buffer == null)
            {
                MarkError(true);
                return;
            }
            // The value box gets text that AssignNodeValue reads back to the same bytes: a char as
            // its number, a point or padding as its Int32 values, a double in round-trip form.
            txtValue.Text = Value is char ? ((short)(char)Value).ToString()
                : Value is Point || Value is Padding ? string.Join(", ", Enumerable.Range(0, Buffer.Length / 4).Select(i => BitConverter.ToInt32(Buffer, i * 4)))
                : Value is double ? ((double)Value).ToString("R") : Value.ToString();
        }

        private void CbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (cbType.SelectedIndex)
            {
                case 0:
                case 1:
                    // The node and array entries take no value, so the whole value panel is
                    // disabled.
                    panel1.Enabled = false;
                    break;
                default:
                    panel1.Enabled = true;
                    // The raw buffer entry has no typed form, so only hex input is allowed.
                    if (cbType.SelectedIndex == 15)
                    {
                        radValue.Checked = false;
                        radValue.Enabled = false;
                        radHex.Checked = true;
                    }
                    else
                    {
                        // Any other type switches back to the value box, enabling it again after
                        // the raw buffer entry.
                        radValue.Enabled = true;
                        radValue.Checked = true;
                        radHex.Checked = false;
                    }
                    break;
            }

            // The active box is parsed again under the new type, since the same text can decode
            // differently. This is also the only re-parse when radValue was already checked,
            // because assigning Checked its current value raises no event.
            if (radValue.Checked)
                TxtValue_TextChanged(null, null);
            else if (radHex.Checked)
                TxtHex_TextChanged(null, null);
        }
    }
}
