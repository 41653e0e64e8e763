/*
 * Loads a whole file into one root block, chosen by the 4-byte marker at its start, and saves that
 * root back without a tag header, since the file body begins directly with the marker.
 */
using System;
using System.IO;

namespace UPB3.ExternalEditor.Gmd
{
	public class GmdFile
	{

		public string FilePath { get; set; }
		public GmdNodeBase Root { get; set; }

		public GmdFile() { }

		public GmdFile(string filePath)
		{
			this.FilePath = filePath;
			// An empty path or missing file leaves Root null instead of throwing.
			if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
			{
				using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					LoadFromStream(fs);
				}
			}
		}
		public void LoadFromStream(Stream stream)
		{
			var marker = stream.ReadInt32();
			// Rewinds after peeking so the root's loader reads the marker again; the stream must
			// be seekable and the root must start at offset 0.
			stream.Position = 0;
			if (marker == 0x01014454)
			{
				var node = new GmdNode();
				node.LoadFromStream(stream, (int)stream.Length);
				Root = node;
			}
			else if (marker == 0x01014154)
			{
				var array = new GmdArray();
				array.LoadFromStream(stream, (int)stream.Length);
				Root = array;
			}
			else
			{
				throw new InvalidOperationException("无法识别的文件结构");
			}


		}

		public void Save(Stream stream)
		{
			// A null Root or any other root type writes nothing.
			if (this.Root is GmdNode)
			{
				((GmdNode)Root).WriteToStream(stream, false);
			}
			else if (this.Root is GmdArray)
			{
				((GmdArray)Root).WriteToStream(stream, false);
			}
		}
		public void Save(string filePath)
		{
			using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				Save(fs);
			}
		}
	}
}
