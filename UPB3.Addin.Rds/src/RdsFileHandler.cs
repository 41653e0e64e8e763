/*
 * Reads and writes a package format made of a fixed byte signature, a 4-byte file count, two
 * 8-byte offsets (to the entry table and to the data area), an entry table and the file contents
 * stored back to back. VerifyFilePath matches the signature. Load parses the table, registers each
 * entry on the package with its absolute data offset and extracts every file under the package's
 * temporary root. CreateCore walks that root and writes the same layout back. Both directions rely
 * on the data area holding files in the same order as the table entries, and the IFileHandler
 * members only forward to the base class.
 */
using FSLib.Threading;
using UniversalPackageBuilder3.Processor;
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

namespace UPB3.Addin.Rds
{
    public class RdsFileHandler:AbstractFileHandler, IFileHandler, IBasicInfo
    {
        /// <summary>
        /// Signature written at offset 0 by CreateCore and compared byte for byte by
        /// VerifyFilePath; its 42-byte length is also where Load and CreateCore place the file
        /// count.
        /// </summary>
        byte[] headerByte = new byte[] { 0xFF,0xFE,0x46,0x00,0x58,0x00,0x52,0x00,0x45,0x00,0x53,0x00,0x4D,0x00,0x41,0x00,0x47,0x00,0x49,0x00,0x43,0x00,0x03,0x00,0x00,0x00,0x31,0x00,0x2E,0x00,0x30,0x00,0x03,0x00,0x00,0x00,0x34,0x00,0x2E,0x00,0x30,0x00 };
        public RdsFileHandler():
            base()
        {

        }

        public override bool VerifyFilePath(Stream stream)
        {
            base.VerifyFilePath(stream);

            // Shorter streams cannot hold the signature. ReadByte returns -1 at end of stream,
            // which never equals a table byte. The stream is left past the bytes read, so Load
            // seeks explicitly.
            if (stream.Length < headerByte.Length)
                return false;

            int index=0;
            while (index < headerByte.Length)
            {
                int curByte = stream.ReadByte();
                if (curByte != headerByte[index++])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Always true, since CreateCore writes this format.
        /// </summary>
        public override bool SupportPack
        {
            get { return true; }
        }

        

        public override Image Icon
        {
            get
            {
                return Properties.Resources.fetion;
            }
        }

        /// <summary>
        /// Expects e.Argument to be a PackageOperationEventArgs. Works in two passes: first the
        /// whole entry table, keeping each name and size, then the data area read sequentially.
        /// </summary>
        protected override void Load(FSLib.Threading.RunworkEventArgs e)
        {
            PackageOperationEventArgs arg = e.Argument as PackageOperationEventArgs;

            Stream stream = arg.Stream;

            IPackage package=arg.Package;
            // The working path becomes the package's temp root, which CreateCore later enumerates
            // to rebuild the package.
            string workpath=package.TempRoot = base.GetWorkingPath();
            
            // The count and the two offsets follow directly after the signature.
            stream.Seek(headerByte.Length, SeekOrigin.Begin);
            int FileCount = stream.ReadInt32();

            long FileEntryOffset = StreamUtility.ReadLong(stream);
            long FileDataOffset = StreamUtility.ReadLong(stream);
            
            e.ReportProgress(FileCount, 0, "正在读取索引...");
            stream.Seek(FileEntryOffset, SeekOrigin.Begin);
            List<KeyValuePair<string, long>> EntryList = new List<KeyValuePair<string, long>>(FileCount);
            for (int i = 0; i < FileCount; i++)
            {
                e.ReportProgress(i + 1);
                //获取当前条目在数据中的偏移量
                long ThisOffset = StreamUtility.ReadLong(stream);
                long Size = StreamUtility.ReadLong(stream);
                string ThisEntryFileName = StreamUtility.ReadUnicodeStringWithLengthPrefix(stream);

                IPackageEntry entry = package.SelectPath(ThisEntryFileName);
                // Stored offsets are relative to the data area. For example, with data at 300,
                // entries at relative 0 and 100 get DataOffset 300 and 400.
                entry.DataOffset = ThisOffset + FileDataOffset;
                entry.Size = Size;

                EntryList.Add(new KeyValuePair<string, long>(ThisEntryFileName, Size));
            }
            //正读取数据
            e.ReportProgress(FileCount, 0, "正在读取文件数据...");
            // Extraction ignores per-entry offsets and reads sizes one after another from the data
            // start. It is therefore correct only when data is stored in table order without gaps,
            // as CreateCore writes it.
            stream.Seek(FileDataOffset, SeekOrigin.Begin);
            for (int i = 0; i < FileCount; i++)
            {
                e.ReportProgress(i+1);
                string FilePath = ResolveEntryPath(workpath, EntryList[i].Key);
                FSLib.IOUtility.WriteAllBytes(FilePath, StreamUtility.ReadFileContent(stream, (int)EntryList[i].Value));
            }
        }

        /// <summary>
        /// Combines an entry name with the working path and throws InvalidDataException when the
        /// normalized result lies outside the working root. An empty working path falls back to the
        /// current directory.
        /// </summary>
        private static string ResolveEntryPath(string workpath, string entryName)
        {
            string basePath = string.IsNullOrEmpty(workpath) ? "." : workpath;
            string root = Path.GetFullPath(basePath);
            // The trailing separator keeps a sibling directory from passing the prefix test: with
            // root C:\work, a path like C:\work2\a would otherwise match. The comparison ignores
            // case.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;

            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("文件索引中的路径无效: " + entryName);

            return fullPath;
        }

        /// <summary>
        /// Writes the header with a zero placeholder for the data offset, then the entry table,
        /// then the file contents. It finally seeks back to patch the placeholder once the data
        /// start is known.
        /// </summary>
        protected override void CreateCore(FSLib.Threading.RunworkEventArgs e, UniversalPackageBuilder3.Processor.IPackage package, System.IO.Stream stream)
        {
            string workpath = package.TempRoot.EnsureEndWith("\\");
            stream.Seek(0, SeekOrigin.Begin);
            stream.Write(headerByte, 0, headerByte.Length);

            e.ReportProgress(0, "正在准备文件列表....");
            string[] files = System.IO.Directory.GetFiles(workpath, "*.*", System.IO.SearchOption.AllDirectories);

            // This is the signature plus the 4-byte count and two 8-byte offsets. With the 42-byte
            // signature the table starts at 62, which is where the stream stands once the
            // placeholder is written.
            long FileEntryOffset = headerByte.Length + 4 + 8 + 8;
            long offsetInData = 0;

            StreamUtility.WriteToStream(files.Length, stream);
            StreamUtility.WriteToStream(FileEntryOffset, stream);//记录当前记录文件偏移量

            // Remembers where the data-offset field starts so it can be overwritten after the
            // table size is known.
            long positionAfterEntryPointer = stream.Position;
            StreamUtility.WriteToStream((long)0, stream);//记录数据文件头偏移量
            
            e.ReportProgress(files.Length, 0, "正在写入文件索引...");
            for (int i = 0; i < files.Length; i++)
            {
                string fileName = files[i];
                // Entry names are relative to workpath, use backslash separators and have no
                // leading or trailing backslash, e.g. img\a.png. Remove assumes every enumerated
                // path begins with exactly workpath.
                string slicefilename = fileName.Remove(0, workpath.Length).Replace(Path.DirectorySeparatorChar, '\\').Trim('\\');
                
                long fileLength = new FileInfo(fileName).Length;

                e.ReportProgress(i+1, slicefilename);
                // Offsets accumulate file lengths: files of 100 and 50 bytes get relative offsets
                // 0 and 100.
                StreamUtility.WriteToStream(offsetInData, stream);
                offsetInData += fileLength;
                StreamUtility.WriteToStream(fileLength, stream);
                StreamUtility.WriteToStreamAsUnicodeWithLengthPrefix(slicefilename, stream);
            }
            // The end of the table is where data begins; this value goes into the placeholder.
            long positionAfterFilePointer=stream.Position;

            e.ReportProgress(files.Length, 0, "正在写入文件数据...");
            // Files are written in the same order as their table entries, which Load's sequential
            // read depends on.
            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                e.ReportProgress(i + 1, System.IO.Path.GetFileName(file));
                byte[] fileData = System.IO.File.ReadAllBytes(file);
                stream.Write(fileData, 0, fileData.Length);
            }
            // Afterwards the stream is left just after the patched field, not at its end.
            stream.Seek(positionAfterEntryPointer, SeekOrigin.Begin);
            StreamUtility.WriteToStream(positionAfterFilePointer, stream);
        }

        #region IFileHandler 成员

        public string Name
        {
            get { return "飞信资源文件(*.rds)"; }
        }

        public string Description
        {
            get { return "提供对飞信使用的资源文件包(*.rds)的支持"; }
        }

        public override string DefaultExtension
        {
            get { return "rds"; }
        }

        /// <summary>
        /// This explicit member and the event accessors below forward to the base class, so
        /// handlers attached through the interface land on the base's events.
        /// </summary>
        string IFileHandler.TargetPath
        {
            get
            {
                return base.TargetPath;
            }
            set
            {
                base.TargetPath=value;
            }
        }

        event EventHandler IFileHandler.OperationStart
        {
            add { base.OperationStart += value; }
            remove { base.OperationStart -= value; }
        }

        event EventHandler<RunworkEventArgs> IFileHandler.OperationProgressChanged
        {
            add { base.OperationProgressChanged += value; }
            remove { base.OperationProgressChanged -= value; }
        }

        event EventHandler IFileHandler.OperationFinished
        {
            add { base.OperationFinished += value; }
            remove { base.OperationFinished -= value; }
        }

        event EventHandler IFileHandler.Error
        {
            add { base.Error += value; }
            remove { base.Error -= value; }
        }

        event EventHandler<DataEventArgs> IFileHandler.DataLoad
        {
            add { base.DataLoad += value; }
            remove { base.DataLoad -= value; }
        }

        event EventHandler<DataEventArgs> IFileHandler.DataLoaded
        {
            add { base.DataLoaded += value; }
            remove { base.DataLoaded -= value; }
        }

        event EventHandler<DataEventArgs> IFileHandler.DataWrite
        {
            add { base.DataWrite += value; }
            remove { base.DataWrite -= value; }
        }

        event EventHandler<DataEventArgs> IFileHandler.DataWrited
        {
            add { base.DataWrited += value; }
            remove { base.DataWrited -= value; }
        }

        event EventHandler<PackageOperationEventArgs> IFileHandler.PackageOpen
        {
            add { base.PackageOpen += value; }
            remove { base.PackageOpen -= value; }
        }

        event EventHandler<PackageOperationEventArgs> IFileHandler.PackageOpened
        {
            add { base.PackageOpened += value; }
            remove { base.PackageOpened -= value; }
        }

        event EventHandler<PackageOperationEventArgs> IFileHandler.PackageOpenFailed
        {
            add { base.PackageOpenFailed += value; }
            remove { base.PackageOpenFailed -= value; }
        }

        event EventHandler<PackageOperationEventArgs> IFileHandler.PackageCreateFailed
        {
            add { base.PackageCreateFailed += value; }
            remove { base.PackageCreateFailed -= value; }
        }

        event EventHandler<PackageOperationEventArgs> IFileHandler.PackageCreateBegin
        {
            add { base.PackageCreateBegin += value; }
            remove { base.PackageCreateBegin -= value; }
        }

        event EventHandler<PackageOperationEventArgs> IFileHandler.PackageCreateEnd
        {
            add { base.PackageCreateEnd += value; }
            remove { base.PackageCreateEnd -= value; }
        }

        #endregion
    }
}
