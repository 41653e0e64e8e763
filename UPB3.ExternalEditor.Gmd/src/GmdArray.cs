/*
 * Holds a list of array elements and converts them to and from their stream form. LoadFromStream
 * reads elements one after another until a byte budget is used up. WriteToStream can emit a tag
 * byte, name and 4-byte body length before the elements' own bytes. Each element added through
 * AddNode is subscribed to, so a change anywhere below recomputes IsChanged here, which in turn
 * raises this array's own StateChanged for its parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;

namespace UPB3.ExternalEditor.Gmd
{
	public class GmdArray : GmdNodeBase
	{
		private List<GmdArrayElement> _nodes;
		/// <summary>
		/// Created empty on first read, so the getter never returns null; a list assigned through
		/// the setter bypasses AddNode, so its elements are not subscribed.
		/// </summary>
		public List<GmdArrayElement> Nodes { get { return _nodes ?? (_nodes = new List<GmdArrayElement>()); } set { _nodes = value; } }
		public int DataCount { get { return Nodes.Count; } }
		public GmdArray() : this(string.Empty) { }
		public GmdArray(string name) : base(name, GmdNodeType.Array) { }
		public new GmdNodeType NodeType { get { return base.NodeType; } }

		/// <summary>
		/// 根据字节区段长度，建立数组
		/// </summary>
		public void LoadFromStream(Stream stream, int sizeLimit)
		{
			this.DataBeginAddress = stream.Position;
			// sizeLimit is the body length read just before the elements, or the whole stream
			// length when GmdFile loads a root array from offset 0.
			long endPosition = stream.Position + sizeLimit;
			while (stream.Position < endPosition)
			{
				var node = new GmdArrayElement();
				node.LoadFromStream(stream);
				AddNode(node);
			}
			// The end address is inclusive: the last byte read, not the one after it.
			this.DataEndAddress = stream.Position - 1;
		}
		public void AddNode(GmdArrayElement ele)
		{
			ele.StateChanged += this.ele_StateChanged;
			this.Nodes.Add(ele);
		}
		public void RemoveNode(GmdArrayElement ele)
		{
			this.Nodes.Remove(ele);
			ele.StateChanged -= this.ele_StateChanged;
		}

		private void ele_StateChanged(object sender, System.EventArgs e)
		{
			// Recomputed from all elements rather than copied from the sender, so the array reads
			// as unchanged only when no element is still changed.
			this.IsChanged = this.Nodes.Any(s => s.IsChanged);
		}
		public override byte[] DataBytes
		{
			get
			{
				using (var ms = new MemoryStream())
				{
					WriteToStream(ms);
					ms.Close();
					// ToArray still returns the written bytes after a MemoryStream is closed.
					return ms.ToArray();
				}
			}
		}

		public override int DataBytesLength
		{
			get
			{
				// Tag byte, name (an unnamed array still takes the name's 2-byte length), a 4-byte
				// length, then the element bodies.
				return 1//标签类型
					+ (NodeName.IsNullOrEmpty() ? 2 : NodeNameBytesLength) + 4
					+ Nodes.Sum(s => s.DataBytesLength);
			}
		}
		public override void WriteToStream(Stream stream)
		{
			WriteToStream(stream, true);
		}

		public override object Clone()
		{
			var arr = new GmdArray(this.NodeName);
			foreach (var x in Nodes)
			{
				// AddNode subscribes the copy to each cloned element; the new array's IsChanged
				// starts false.
				arr.AddNode(x.Clone() as GmdArrayElement);
			}
			return arr;
		}
		public void WriteToStream(Stream stream, bool writeTagHeader)
		{
			Trace.TraceInformation($"开始写入当前数组【{NodeName.DefaultForEmpty("<无名称节点>")}】，写入前位置：0x{stream.GetPositionString()}");

			//如果是引用写入，则输出0xC作为标签头
			if (writeTagHeader)
			{
				stream.WriteByte((byte)GmdNodeType.Array);
				// The name and length are always written, as the reader always reads them; an
				// unnamed array gets an empty name, which reads back as "<>".
				stream.Write(Utility.EncryptString(NodeName ?? string.Empty));
				// Covers only the element bodies, each an 8-byte header plus its children, which
				// is the budget LoadFromStream later reads elements against.
				stream.Write(this.Nodes.Sum(s => s.DataBytesLength));
			}
			foreach (var node in Nodes)
			{
				node.WriteToStream(stream);
			}
			Trace.TraceInformation($"结束写入当前对象【{NodeName.DefaultForEmpty("<无名称节点>")}】，写入后位置：0x{stream.GetPositionString()}");
		}
	}
}
