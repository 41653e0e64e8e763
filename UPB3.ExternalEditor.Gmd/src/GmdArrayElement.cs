/*
 * One element of an array: a fixed 4-byte marker, a 4-byte child count, then that many child
 * blocks decoded by the base class. Children are attached through AddNode so that their
 * StateChanged recomputes this element's IsChanged, which then passes on to the owning array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UPB3.ExternalEditor.Gmd
{
	public class GmdArrayElement : GmdNodeBase
	{

		public GmdArrayElement() : base("", GmdNodeType.Array)
		{
			this.Nodes = new List<GmdNodeBase>();
		}

		public List<GmdNodeBase> Nodes
		{
			get;
			private set;
		}


		public void LoadFromStream(Stream stream)
		{
			if (stream == null) throw new ArgumentNullException(nameof(stream));
			if (!stream.CanRead) throw new InvalidOperationException();
			this.DataBeginAddress = stream.Position;

			// The marker must match before anything else is read; otherwise an
			// ApplicationException stops the load.
			Assert(stream.ReadInt32() == 0x01014154, "纳尼？居然不是TA？？");
			var nodeCount = stream.ReadInt32();
			for (int i = 0; i < nodeCount; i++)
			{
				// true marks the children as array members, so a Data child gets an empty name
				// instead of one read from the stream.
				var block = DecodeBlock(stream, true);
				AddNode(block);
			}
			this.DataEndAddress = stream.Position - 1;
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
				return
					+8 //节头长度
					+ Nodes.Sum(s => s.DataBytesLength);
			}
		}

		public override void WriteToStream(Stream stream)
		{
			Trace.TraceInformation($"开始写入当前数组节点【{NodeName.DefaultForEmpty("<无名称节点>")}】，写入前位置：0x{stream.GetPositionString()}");
			stream.Write(0x01014154);
			stream.Write(Nodes.Count);

			Nodes.ForEach(s => s.WriteToStream(stream));
			Trace.TraceInformation($"结束写入当前数组节点【{NodeName.DefaultForEmpty("<无名称节点>")}】，写入后位置：0x{stream.GetPositionString()}");
		}

		public override object Clone()
		{
			var arr = new GmdArrayElement();
			foreach (var x in this.Nodes)
			{
				arr.AddNode(x.Clone() as GmdNodeBase);
			}
			return arr;
		}
	}
}
