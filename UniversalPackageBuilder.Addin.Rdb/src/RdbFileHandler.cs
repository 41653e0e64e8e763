/*
 * Reads and writes RDB packages laid out as a 36-byte header, then index records, then the joined
 * file data. The header holds a 16-character ASCII signature, an Int32 entry count, an Int64 index
 * offset and an Int64 index length. Each index record is a path with a two-byte terminator, then
 * an Int64 data offset and an Int64 size; the offset counts from the end of the index. Load parses
 * the index, then extracts each entry into a working folder, raising data events around each
 * write. Create works out offsets and the index length first, then writes header, index and data
 * in one node order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using FSLib.Extension;
using FSLib.Threading;
using UniversalPackageBuilder.Addin.Rdb.Properties;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;

namespace UniversalPackageBuilder.Addin.Rdb
{
    public class RdbFileHandler : AbstractFileHandler, IFileHandler, IBasicInfo
    {
        /// <summary>
        /// 获取当前所支持的特征码
        /// </summary>
        private const string Header = "531E98204F8542F0";

        /// <summary>
        /// 获取该处理器的名称
        /// </summary>
        public string Name { get { return "RDB文件(*.rdb)"; } }

        /// <summary>
        /// 获取该处理器的描述
        /// </summary>
        public string Description { get { return "提供对QQ2009（或更新版本）中引入的RDB文件的打包和解包支持"; } }


        /// <summary>
        /// 获取包类型图标
        /// </summary>
        public override Image Icon { get { return Resources.icon; } }

        /// <summary>
        /// 获取默认文件扩展名
        /// </summary>
        public override string DefaultExtension { get { return "rdb"; } }

        /// <summary>
        /// 判断包的完整性
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override bool VerifyFilePath(Stream stream)
        {
            base.VerifyFilePath(stream);

            // Rejects a stream shorter than the 36-byte header before comparing its first 16
            // characters with the signature.
            return stream.Length >= GetHeaderLength() && ReadAnsiString(stream, 16) == Header;
        }

        /// <summary>
        /// 获取该文件处理器是否支持将文件打包为该包类型
        /// </summary>
        public override bool SupportPack { get { return true; } }

        /// <summary>
        /// 加载包
        /// </summary>
        /// <param name="e"></param>
        protected override void Load(RunworkEventArgs e)
        {
            PackageOperationEventArgs arg = e.Argument as PackageOperationEventArgs;
            Stream stream = arg.Stream;
            var package = arg.Package;

            // Entries are extracted under this working folder, which also becomes the package's
            // TempRoot.
            string tempPath = package.TempRoot = GetWorkingPath();

            // Skips the 16-byte signature already checked by VerifyFilePath; the count and the two
            // Int64 fields follow it.
            stream.Seek(0x10, SeekOrigin.Begin);

            package.FileCount = ReadInt32(stream);

            package.HeaderOffset = ReadInt64(stream);

            // Entry offsets are relative to the data area that follows the header and index, so a
            // 36-byte header and a 200-byte index put data at 236.
            long indexLength = ReadInt64(stream);

            package.DataOffset = indexLength + package.HeaderOffset;

            List<IPackageEntry> fileNodes = new List<IPackageEntry>(package.FileCount);

            e.ReportProgress(package.FileCount, 0, "正在读取索引....");
            for (int fileIndex = 0; fileIndex < package.FileCount; fileIndex++)
            {
                e.ReportProgress(fileIndex + 1);
                string fileName = ReadUnicodeString(stream);
                long dataOffset = ReadInt64(stream);
                long size = ReadInt64(stream);
                // All three fields are read before this check, so skipping an entry whose path
                // resolves outside the working folder (e.g. one starting with ..) still leaves the
                // stream at the next record.
                if (!IsInsideDirectory(tempPath, Path.Combine(tempPath, fileName)))
                {
                    continue;
                }
                var entry = package.SelectPath(fileName);
                entry.DataOffset = dataOffset;
                entry.Size = size;

                fileNodes.Add(entry);
            }
            e.ReportProgress(package.FileCount, 0, "正在读取数据....");

            for (int fileIndex = 0; fileIndex < fileNodes.Count; fileIndex++)
            {
                e.ReportProgress(fileIndex + 1, "正在读取 {0} ....".FormatWith(fileNodes[fileIndex].FileName));

                var eventArg = new DataEventArgs(package, fileNodes[fileIndex], null)
                {
                    FilePath = Path.Combine(fileNodes[fileIndex].DirectoryName, fileNodes[fileIndex].FileName)
                };

                // Handlers may cancel an entry at the load, loaded or write stage, and a cancelled
                // entry is skipped without writing anything.
                OnDataLoad(eventArg);

                if (eventArg.IsCanceled)
                {
                    continue;
                }
                stream.Seek(fileNodes[fileIndex].DataOffset + package.DataOffset, SeekOrigin.Begin);
                byte[] data = ReadBuffer(stream, (int)fileNodes[fileIndex].Size);
                var dataFilePath = Path.Combine(tempPath, eventArg.FilePath);
                var dataDirectoryPath = Path.Combine(tempPath, fileNodes[fileIndex].DirectoryName);
                // Both target paths are checked again before writing because they are built from
                // eventArg.FilePath and the node's directory name.
                if (!IsInsideDirectory(tempPath, dataFilePath) || !IsInsideDirectory(tempPath, dataDirectoryPath))
                {
                    continue;
                }
                OnDataLoaded(eventArg);

                if (eventArg.IsCanceled)
                {
                    continue;
                }
                OnDataWrite(eventArg);

                if (eventArg.IsCanceled)
                {
                    continue;
                }
                Directory.CreateDirectory(dataDirectoryPath);
                File.WriteAllBytes(dataFilePath, data);
                OnDataWrited(eventArg);

            }
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="e"></param>
        protected override void Create(RunworkEventArgs e)
        {
            var arg = e.Argument as PackageOperationEventArgs;
            var stream = arg.Stream;
            var nodes = arg.Package.GetNodesList().ToArray();

            // ToDictionary throws if two nodes share a FullPath, so a duplicate stops packing
            // before anything is written.
            Dictionary<string, IPackageEntry>
                lookup = nodes.ToDictionary(s => s.FullPath);

            // 设置好各个文件的数据偏移

            e.ReportProgress(0, 0, "创建索引中.....");

            long currentOffset = 0;

            long indexLength = 0;
            for (int fileIndex = 0; fileIndex < nodes.Length; fileIndex++)
            {
                string fileFullPath = nodes[fileIndex].FullPath;
                var fileNode = lookup[fileFullPath];
                FileInfo fi = new FileInfo(fileNode.LocalFilePath);
                long fileSize = fi.Length;

                // Offsets build up in node order: sizes 100 and 50 give offsets 0 and 100. This
                // matches the data loop below, which writes the files in the same order.
                fileNode.DataOffset = currentOffset;
                fileNode.Size = fileSize;

                currentOffset += fileSize;

                indexLength += GetPackageEntryLength(fileNode);
            }

            e.ReportProgress(0, "写入文件索引....");

            // Disposing the writer also closes arg.Stream. Its Unicode encoding makes the '\0'
            // char below two bytes, matching the 2 in GetPackageEntryLength.
            using (BinaryWriter bw = new BinaryWriter(stream, Encoding.Unicode))
            {
                // 写入文件头
                bw.Write(Header.ToBytes(Encoding.ASCII));

                bw.Write(nodes.Length);

                // The index starts right after the header, so the header's own length is written
                // as the index offset.
                bw.Write(GetHeaderLength());

                bw.Write(indexLength);

                // 写入文件索引
                for (int fileIndex = 0; fileIndex < nodes.Length; fileIndex++)
                {
                    string fileFullPath = nodes[fileIndex].FullPath;
                    var fileNode = lookup[fileFullPath];

                    bw.Write(fileFullPath.ToBytes());
                    bw.Write('\0');
                    bw.Write(fileNode.DataOffset);
                    bw.Write(fileNode.Size);
                }
                // 写入实际的文件数据
                e.ReportProgress(nodes.Length, 0, "正在写入文件数据....");
                for (int fileIndex = 0; fileIndex < nodes.Length; fileIndex++)
                {
                    string fileFullPath = nodes[fileIndex].FullPath;
                    var fileNode = lookup[fileFullPath];

                    e.ReportProgress(fileIndex + 1, "正在写入 " + fileFullPath);
                    bw.Write(File.ReadAllBytes(fileNode.LocalFilePath));
                }
            }
            e.ReportProgress(0, 0, "文件数据写入完成.");
        }

        private int GetPackageEntryLength(IPackageEntry entry)
        {
            // Matches one index record as written in Create: the path bytes, a two-byte terminator
            // and two Int64 fields, so a 20-byte path gives 38.
            return entry.FullPath.GetByteCount() + 2 * 8 + 2;
        }
        private long GetHeaderLength()
        {
            // A 16-byte signature, a 4-byte entry count and two Int64 fields make 36 in all.
            return 4 + 2 * 8 + 16;
        }

        private static bool IsInsideDirectory(string basePath, string path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string root = Path.GetFullPath(basePath).TrimEnd(separators) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            // Both sides end with a separator, so a sibling such as work2 is not taken as inside
            // work, while the folder itself counts as inside; the comparison ignores case.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

    }
}
