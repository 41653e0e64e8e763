/*
 * Base for every block in the tree. It keeps a block's name, type and the inclusive byte range it
 * was read from, computes fixed sizes for scalar types, and decodes one block from a stream by its
 * leading tag byte into a GmdNode, GmdArray or GmdAttribute. It also carries change tracking:
 * setting IsChanged raises StateChanged only when the value flips, and containers subscribe to
 * that event to recompute their own flag from their children.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UPB3.ExternalEditor.Gmd
{
	public abstract class GmdNodeBase : System.ICloneable
	{
		private bool _isChanged;

		public abstract object Clone();

		public GmdNodeBase(string name, GmdNodeType nodeType)
		{
			this.NodeName = name;
			this.NodeType = nodeType;
		}

		/// <summary>
		/// 节点名称
		/// </summary>
		public string NodeName { get; set; }
		/// <summary>
		/// 节点名称在文件内所占的长度（包括头部的长度信息）
		/// </summary>
		protected int NodeNameBytesLength
		{
			get
			{
				if (NodeName.IsNullOrEmpty()) return 0;
				// Two length bytes plus the text: a name wrapped in <> is stored as single-byte
				// text without the brackets, any other name as UTF-16. "abc" takes 2 + 6 = 8 bytes
				// and "<abc>" takes 2 + 3 = 5; an empty or null name takes 0.
				return 2 + (NodeName.StartsWith("<") ? NodeName.Length - 2 : NodeName.Length * 2);
			}
		}

		public GmdNodeType NodeType { get; set; }
		/// <summary>
		/// 数据在文件中的开始地址，包括数据的起始字节
		/// </summary>
		public long DataBeginAddress { get; protected set; }
		/// <summary>
		/// 数据在文件中结束的地址，包括数据的结束字节
		/// </summary>
		public long DataEndAddress { get; protected set; }

		public virtual int DataBytesLength
		{
			get
			{
				var length = 1//标签类型
					+ NodeNameBytesLength;
				// Each scalar adds a 4-byte stored length plus its value: Bool 4 + 4, Byte 4 + 1,
				// Char/Word/Short 4 + 2, DWord/Int 4 + 4, Int64/UInt64/Double 4 + 8. Any other
				// type, String and Buffer included, throws here unless a subclass overrides this
				// property.
				switch (NodeType)
				{
					case GmdNodeType.Bool: length += 8; break;
					case GmdNodeType.Byte: length += 5; break;
					case GmdNodeType.Char: length += 6; break;
					case GmdNodeType.Word: length += 6; break;
					case GmdNodeType.Short: length += 6; break;
					case GmdNodeType.DWord: length += 8; break;
					case GmdNodeType.Int: length += 8; break;
					case GmdNodeType.Int64: length += 12; break;
					case GmdNodeType.UInt64: length += 12; break;
					case GmdNodeType.Double: length += 12; break;
					default: throw new Exception();
				}
				return length;
			}
		}
		public virtual byte[] DataBytes
		{
			// The base has no bytes, so WriteToStream below depends on a subclass overriding this
			// property.
			get { return null; }
		}
		public virtual void WriteToStream(Stream stream)
		{
			Trace.TraceInformation($"开始写入当前对象【{NodeName.DefaultForEmpty("<无名称节点>")}】，写入前位置：0x{stream.GetPositionString()}");
			var buffer = this.DataBytes;
			stream.Write(buffer, 0, buffer.Length);
			Trace.TraceInformation($"结束写入当前对象【{NodeName.DefaultForEmpty("<无名称节点>")}】，写入后位置：0x{stream.GetPositionString()}");
		}
		protected void WriteNodeList(Stream stream, List<GmdNodeBase> list)
		{
			foreach (var item in list)
			{
				item.WriteToStream(stream);
			}
		}
		/// <summary>
		/// 获取或设置当前条目是否是已更改（此属性只有内部设置，外部只有获取功能）
		/// </summary>
		public bool IsChanged { get { return _isChanged; } protected set { if (_isChanged == value) return; _isChanged = value;OnStateChanged(); } }
		/// <summary>
		/// Only ever sets the flag to true; since the setter raises StateChanged only on a real
		/// change, repeated calls notify once.
		/// </summary>
		public void MarkChanged()
		{
			this.IsChanged = true;
		}

		protected virtual void OnStateChanged()
		{
			// A container listening here recomputes its own IsChanged, which raises its own event
			// in turn, so a change climbs to the root.
			StateChanged?.Invoke(this, System.EventArgs.Empty);
		}
		public event System.EventHandler StateChanged;
		/// <summary>
		/// 解析节点
		/// </summary>
		/// <param name="stream">流</param>
		/// <returns></returns>
		protected GmdNodeBase DecodeBlock(Stream stream)
		{
			return DecodeBlock(stream, false);
		}

		/// <summary>
		/// 解析数据块
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="isArrayElement">是否是阵列元素，阵列元素不包含结点名称</param>
		/// <returns></returns>
		protected GmdNodeBase DecodeBlock(Stream stream, bool isArrayElement)
		{
			//以免出错，记录位置
			var addr = stream.Position;
			// The start address is kept so assert messages and the attribute's byte range can
			// point back to the tag byte.
			Trace.WriteLine("DecodeBlock BEGIN at address 0x" + stream.Position.ToString("X8"));
			//First, the tagtype
			var tagType = stream.ReadByte();
			//If this is type 0xB, it's a node list
			switch (tagType)
			{
				// Container tags read their own name and length and hand the rest to the child's
				// loader; a Data block inside an array element has no name on disk.
				case (int)GmdNodeType.Data:
					{
						var node = new GmdNode(isArrayElement ? "" : stream.DecryptString());
						//The length in type 0xB is a Node Byte Length.
						node.LoadFromStream(stream, stream.ReadInt32());
						this.DataEndAddress = stream.Position - 1;
						return node;
					}
				case (int)GmdNodeType.Array:
					{
						var arr = new GmdArray(stream.DecryptString());
						arr.LoadFromStream(stream, stream.ReadInt32());
						this.DataEndAddress = stream.Position - 1;
						return arr;
					}
			}
			//Next, the node name if it has one
			string nodeName = stream.DecryptString(false);

			GmdAttribute attribute;
			// Each scalar tag has a 4-byte length that must equal the type's width, followed by
			// the value.
			switch (tagType)
			{
				case (int)GmdNodeType.Bool:
					Assert(stream.ReadInt32() == 4, "0x1标签类型，但长度不为4字节，位置：0x" + addr.ToString("X8"));
					// A Bool is stored as 4 bytes; only 1 reads as true, any other value as false.
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = (stream.ReadInt32() == 1) };
					break;
				case (int)GmdNodeType.Byte:
					Assert(stream.ReadInt32() == 1, "0x2标签类型，但长度不为2字节，位置：0x" + addr.ToString("X8"));
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = (byte)stream.ReadByte() };
					break;
				case (int)GmdNodeType.Char:
					Assert(stream.ReadInt32() == 2, "0x3标签类型，但长度不为2字节，位置：0x" + addr.ToString("X8"));
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = (char)stream.ReadInt16() };
					break;
				case (int)GmdNodeType.Word:
					Assert(stream.ReadInt32() == 2, "0x4标签类型，但长度不为2字节，位置：0x" + addr.ToString("X8"));
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = stream.ReadUInt16() };
					break;
				case (int)GmdNodeType.Short:
					Assert(stream.ReadInt32() == 2, "0x5标签类型，但长度不为2字节，位置：0x" + addr.ToString("X8"));
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = stream.ReadInt16() };
					break;
				case (int)GmdNodeType.DWord:
					Assert(stream.ReadInt32() == 4, "0x6标签类型，但长度不为4字节，位置：0x" + addr.ToString("X8"));
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = stream.ReadUInt32() };
					break;
				case (int)GmdNodeType.Int:
					Assert(stream.ReadInt32() == 4, "0x7标签类型，但长度不为4字节，位置：0x" + addr.ToString("X8"));
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = stream.ReadInt32() };
					break;
				case (int)GmdNodeType.String:
					// A String value uses the 4-byte length form and skips the <> detection, so it
					// always decodes as UTF-16.
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = stream.DecryptString(true, false) };
					break;
				case (int)GmdNodeType.Buffer:
					// A Buffer has a 4-byte length, then bytes XOR-decoded in place with a key
					// taken from that length.
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = stream.ReadBuffer(stream.ReadInt32()).Decode() };
					break;
				case (int)GmdNodeType.Int64:
					Assert(stream.ReadInt32() == 8, "0xe标签类型，但长度不为8字节，位置：0x" + addr.ToString("X8"));
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = stream.ReadInt64() };
					break;
				case (int)GmdNodeType.UInt64:
					Assert(stream.ReadInt32() == 8, "0x11标签类型，但长度不为8字节，位置：0x" + addr.ToString("X8"));
					// Read as 8 raw bytes and converted with BitConverter, in the machine's byte
					// order.
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = BitConverter.ToUInt64(stream.ReadBuffer(8), 0) };
					break;

				case (int)GmdNodeType.Double:
					Assert(stream.ReadInt32() == 8, "0xF标签类型，但长度不为4字节，位置：0x" + addr.ToString("X8"));
					attribute = new GmdAttribute(nodeName, (GmdNodeType)(byte)tagType) { Value = stream.ReadDouble() };
					break;
				default:
					// ReadByte returns -1 at end of stream, which also ends up here.
					throw new Exception("不支持的标签类型：0x" + tagType.ToString("X2"));
			}
			// Scalar attributes get their byte range here; containers set theirs inside their own
			// loaders.
			attribute.DataBeginAddress = addr;
			attribute.DataEndAddress = stream.Position - 1;
			return attribute;
		}
		protected void Assert(bool condition, string message)
		{
			if (!condition)
			{
				// Any failed check aborts the whole load; a bad block is not skipped.
				throw new ApplicationException(message);
			}
		}
	}
}
