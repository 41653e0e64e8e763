/*
 * A named container of child blocks. Its body is a 4-byte marker, a 2-byte child count and the
 * children in order; when written as a child it is preceded by a tag byte, its name and a 4-byte
 * body length. Children are decoded through the base class's DecodeBlock and attached by AddNode,
 * whose subscription makes any child change recompute IsChanged here and pass it upward.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UPB3.ExternalEditor.Gmd
{
	public class GmdNode : GmdNodeBase
	{
		private List<GmdNodeBase> _nodes;

		public List<GmdNodeBase> Nodes { get { return _nodes ?? (_nodes = new List<GmdNodeBase>()); } set { _nodes = value; } }
		public GmdNode() : this(string.Empty) { }

		public GmdNode(string name) : base(name, Gmd.GmdNodeType.Data)
		{
		}

		/// <summary>
		/// Hides the settable base property, so through a GmdNode reference the type can only be
		/// read.
		/// </summary>
		public new GmdNodeType NodeType { get { return base.NodeType; } }
		public int NodeCount { get { return Nodes.Count; } }
		/// <summary>
		/// 读取一个字节区段长度
		/// </summary>
		/// <param name="stream"></param>
		public void LoadFromStream(Stream stream, int sizeLimit)
		{
			if (stream == null) { throw new System.ArgumentNullException("stream"); }
			if (!stream.CanRead) { throw new System.InvalidOperationException(); }
			this.DataBeginAddress = stream.Position;
			// sizeLimit is the body length stored before the marker; for two children totalling 20
			// bytes it is 6 + 20 = 26, and the final assert checks the reader stopped exactly that
			// far on.
			long endPosition = stream.Position + sizeLimit;
			//1.检查开始是否是指定的TAG
			var marker = stream.ReadInt32();
			Assert(marker == 0x01014454, "Oops....Tag居然不是TD？");

			//2.读取节点个数
			var nodeCount = stream.ReadInt16();

			//3.根据节点个数，读取每个节点
			for (int i = 0; i < nodeCount; i++)
			{
				var block = DecodeBlock(stream);
				AddNode(block);
			}

			this.DataEndAddress = stream.Position - 1;
			Assert(stream.Position == endPosition, "退出时位置不匹配");
		}
		public void AddNode(GmdNodeBase node)
		{
			node.StateChanged += this.node_StateChanged;
			this.Nodes.Add(node);
		}

		public void RemoveNode(GmdNodeBase node)
		{
			node.StateChanged -= this.node_StateChanged;
			this.Nodes.Remove(node);
		}
		private void node_StateChanged(object sender, System.EventArgs e)
		{
			IsChanged = Nodes.Any(s => s.IsChanged);
		}
		public override int DataBytesLength
		{
			get
			{
				// Tag byte, name, 4-byte body length, then the 4-byte marker and 2-byte count
				// ahead of the children; a node named "abc" (8 name bytes) with no children gives
				// 1 + 8 + 4 + 6 = 19.
				return 1//标签类型
					+ NodeNameBytesLength + 4
					+ 4 + 2
					+ Nodes.Sum(s => s.DataBytesLength);
			}
		}
		public override byte[] DataBytes
		{
			get
			{
				using (var ms = new MemoryStream())
				{
					WriteToStream(ms);
					ms.Close();
					return ms.ToArray();
				}
			}
		}
		public void WriteToStream(Stream stream, bool writeTagHeader)
		{
			Trace.TraceInformation($"开始写入当前对象【{NodeName.DefaultForEmpty("<无名称节点>")}】，写入前位置：0x{stream.GetPositionString()}");

			//如果是引用写入，则输出0xB作为标签头
			if (writeTagHeader)
			{
				stream.WriteByte((byte)GmdNodeType.Data);

				//作为子元素，不写入节点名，但是长度还是要写入
				if (!string.IsNullOrEmpty(NodeName))
				{
					stream.Write(Utility.EncryptString(NodeName));
				}
				// The 6 counts the marker and count written next, so this value equals the
				// sizeLimit the reader checks its end position against.
				stream.Write(6 + Nodes.Sum(s => s.DataBytesLength));
			}
			//写入TD标识与节点个数
			var buffer = System.BitConverter.GetBytes(0x01014454);
			stream.Write(buffer, 0, buffer.Length);
			// Written as a 2-byte short because the reader takes the count as 16 bits.
			buffer = System.BitConverter.GetBytes((short)Nodes.Count);
			stream.Write(buffer, 0, buffer.Length);
			//循环写入各个兄弟节点
			WriteNodeList(stream, this.Nodes);

			Trace.TraceInformation($"结束写入当前对象【{NodeName.DefaultForEmpty("<无名称节点>")}】，写入后位置：0x{stream.GetPositionString()}");

		}
		public override void WriteToStream(Stream stream)
		{
			WriteToStream(stream, true);
		}

		public override object Clone()
		{
			var node = new GmdNode(this.NodeName);
			foreach (var item in Nodes)
			{
				// Deep copy: each child is cloned and then subscribed through AddNode.
				node.AddNode(item.Clone() as GmdNodeBase);
			}
			return node;
		}
	}
}
