/*
 * Represents a typed leaf value in a Gmd tree and turns it into bytes. The Value setter guards its
 * type and change state: it rejects null and changes of type, ignores values equal to the current
 * one, and sets IsChanged only when an existing value is replaced. DataBytes builds the record as
 * a type byte, the encoded name, an optional four-byte length and the value bytes. DataBytesLength
 * works out that size itself for strings and buffers and uses the base class value for the other
 * types.
 */
using System;
using System.Linq;

namespace UPB3.ExternalEditor.Gmd
{
    public class GmdAttribute : GmdNodeBase
    {
        /// <summary>
        /// Null until the first assignment; the setter uses this null to tell a first assignment
        /// from an edit.
        /// </summary>
        private object _value;

        /// <summary>
        /// Leaves Value null, so ToString and DataBytes need Value to be set before they are used.
        /// </summary>
        public GmdAttribute(string name, GmdNodeType type)
            : base(name, type)
        {
        }

        public GmdAttribute(string name, GmdNodeType type, object value)
            : base(name, type)
        {
            Value = value;
        }

        public object Value
        {
            get { return _value; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                // The runtime type is fixed by the first value, so assigning an int where a short
                // was stored throws; this keeps the casts in DataBytes valid.
                if (_value != null && value.GetType() != _value.GetType()) throw new ArrayTypeMismatchException();
                // Byte arrays and strings get their own comparisons because object Equals on
                // arrays compares references; an equal value returns early, so nothing is marked
                // changed.
                if (_value is byte[])
                {
                    if (Utility.Compare((byte[])value, (byte[])_value)) return;
                }
                else if (_value is string)
                {
                    if (string.CompareOrdinal(_value.ToString(), value.ToString()) == 0) return;
                }
                else if (Equals(_value, value)) return;
                // The first assignment, including the one from the constructor, does not mark the
                // attribute changed.
                if (_value == null)
                {
                    _value = value;
                }
                else
                {
                    _value = value;
                    // An item already marked changed gets no StateChanged from IsChanged, so it is
                    // raised here for the views that show the value.
                    if (IsChanged) OnStateChanged(); else IsChanged = true;
                }
            }
        }

        public int PositionID { get; set; }

        public override string ToString()
        {
            return Value.ToString();
        }

        public override byte[] DataBytes
        {
            get
            {
                byte[] data = null;

                // Each cast unboxes, so the runtime type of Value must match NodeType exactly; for
                // example, Word needs a ushort. Bool is written as a four-byte int holding 1 or 0.
                switch (NodeType)
                {
                    case GmdNodeType.Bool:
                        data = BitConverter.GetBytes(((bool)Value) ? 1 : 0);
                        break;
                    case GmdNodeType.Byte:
                        data = new[] { (byte)Value };
                        break;
                    case GmdNodeType.Char:
                        data = BitConverter.GetBytes((char)Value);
                        break;
                    case GmdNodeType.Word:
                        data = BitConverter.GetBytes((ushort)Value);
                        break;
                    case GmdNodeType.Short:
                        data = BitConverter.GetBytes((short)Value);
                        break;
                    case GmdNodeType.DWord:
                        data = BitConverter.GetBytes((uint)Value);
                        break;
                    case GmdNodeType.Int:
                        data = BitConverter.GetBytes((int)Value);
                        break;
                    case GmdNodeType.String:
                        data = Utility.EncryptString((string)Value, true, false);
                        break;
                    case GmdNodeType.Buffer:
                        data = Utility.Encode((byte[])Value);
                        break;
                    case GmdNodeType.Int64:
                        data = BitConverter.GetBytes((long)Value);
                        break;
                    case GmdNodeType.UInt64:
                        data = BitConverter.GetBytes((ulong)Value);
                        break;
                    case GmdNodeType.Double:
                        data = BitConverter.GetBytes((double)Value);
                        break;
                }

                var nodeTypeBytes = new[] { (byte)NodeType };
                var nodeNameBytes = Utility.EncryptString(NodeName);
                // String data is written with no separate length field, while every other type
                // gets a four-byte Int32 length. For Int 5 on a little-endian machine, the record
                // is the type byte, the name bytes, 04 00 00 00, then 05 00 00 00.
                var valueByteLengthBytes = NodeType == GmdNodeType.String ? new byte[0] : BitConverter.GetBytes(data.Length);

                var src = new[] { nodeTypeBytes, nodeNameBytes, valueByteLengthBytes, data };
                return src.SelectMany(s => s).ToArray();
            }
        }

        public override object Clone()
        {
            return new GmdAttribute(NodeName, NodeType, Value);
        }

        public override int DataBytesLength
        {
            get
            {
                // One byte for the type plus the length of the encoded name.
                var length = 1 + NodeNameBytesLength;

                switch (NodeType)
                {
                    case GmdNodeType.String:
                        // Counts two bytes per character plus four, so "abc" adds 10.
                        length += 4 + ((string)Value).Length * 2; //NodeTypeBytes + NodeNameBytes + ValueByteLengthBytes + Data;
                        break;
                    case GmdNodeType.Buffer:
                        // A 10-byte buffer adds 14: four length bytes plus the raw length of
                        // Value.
                        length += 4 + ((byte[])Value).Length; //NodeTypeBytes + NodeNameBytes + ValueByteLengthBytes + Data;
                        break;
                    default:
                        // Fixed-size types replace the whole sum with the base class value instead
                        // of adding to it.
                        length = base.DataBytesLength;
                        break;
                }

                return length;
            }
        }
    }
}
