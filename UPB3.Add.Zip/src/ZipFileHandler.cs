/*
 * Reads and writes ZIP packages for the package builder. VerifyFilePath checks the first four
 * bytes of a stream against Header. Load extracts every file entry into a fresh working folder,
 * records its size and offset on the matching package node and raises OnDataLoad/OnDataLoaded
 * around each write. Create goes the other way, reading each node's current file and streaming it
 * into a new archive between OnDataWrite and OnDataWrited.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using FSLib.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UPB3.Add.Zip.Properties;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
namespace UPB3.Add.Zip
{
    public class ZipFileHandler : AbstractFileHandler, IFileHandler, IBasicInfo
    {
        /// <summary>
        /// ZIP文件的文件头
        /// </summary>
        private const string Header = "504B0304";

        /// <summary>
        /// 获取这个文件格式的名称。
        /// </summary>
        public string Name
        {
            get {return "ZIP压缩文件";}
        }

        public string Description
        {
            get { return "提供对ZIP文件格式的支持"; }
        }

        public override Image Icon
        {
            get
            {
                return Resources.drawer;
            }
        }

        public override bool SupportPack
        {
            get
            {
                return true;
            }
        }

        public override string DefaultExtension
        {
            get { return "zip"; }
        }

        public override bool VerifyFilePath(Stream stream)
        {
            base.VerifyFilePath(stream);
            // Header.Length counts the characters of the hex text, not bytes.
            if (stream.Length < Header.Length) { return false; }
            stream.Seek(0, SeekOrigin.Begin);
            byte[] head = new byte[4];
            stream.Read(head, 0, head.Length);
            // The four bytes are turned into text by the ToString(false) extension and compared
            // with Header ignoring case.
            return string.Compare(Header, head.ToString(false), true) == 0;
        }

        protected override void Load(RunworkEventArgs e)
        {
            PackageOperationEventArgs args = e.Argument as PackageOperationEventArgs;
            Stream stream = args.Stream;
            IPackage package = args.Package;
            // The package keeps this folder as its TempRoot, so later steps find the extracted
            // files there.
            string tempRoot = package.TempRoot = this.GetWorkingPath();
            ZipFile zip = new ZipFile(stream);
            e.ReportProgress((int)zip.Count, 0, "正在解开"+DefaultExtension.ToUpper()+"包...");
            package.FileCount = (int)zip.Count;
            for (int i = 0; i < zip.Count; i++)
            {
                ZipEntry entry = zip[i];
                e.ReportProgress(i + 1, "解压 " + entry.Name + " 中....");
                // Entries whose names end in a slash are folders and carry no data.
                if (entry.Name.EndsWith("/") || entry.Name.EndsWith("\\")) { continue; }
                string targetFileName = Path.Combine(tempRoot, entry.Name);
                // An entry whose combined path resolves outside tempRoot, for example "..\x.txt",
                // is skipped and never written.
                if (!IsInsideFolder(tempRoot, targetFileName)) { continue; }
                // ZIP names use "/", while package paths use "\".
                IPackageEntry node = package.SelectPath(entry.Name.Replace("/", @"\"));
                node.Size = entry.Size;
                node.DataOffset = entry.Offset;
                using (Stream entryStream = zip.GetInputStream(entry))
                {
                    // The buffer is sized from the entry header, and ReadFully fills exactly that
                    // many bytes.
                    byte[] data = new byte[node.Size];
                    Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));
                    ICSharpCode.SharpZipLib.Core.StreamUtils.ReadFully(entryStream, data);
                    DataEventArgs dataE = new DataEventArgs(args.Package, node, data);
                    this.OnDataLoad(dataE);
                    // A cancelled entry is neither written to disk nor reported through
                    // OnDataLoaded.
                    if (dataE.IsCanceled) { continue; }
                    // The array written here is the same one handlers saw in OnDataLoad.
                    IOUtility.WriteAllBytes(targetFileName, data);
                    this.OnDataLoaded(dataE);
                }
            }
        }

        private static bool IsInsideFolder(string root, string path)
        {
            // An empty root means the current directory. The trailing separator keeps "C:\pkg2\a"
            // from matching the root "C:\pkg".
            string rootFull = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(rootFull, StringComparison.OrdinalIgnoreCase);
        }

        protected override void Create(RunworkEventArgs e)
        {
            PackageOperationEventArgs args = e.Argument as PackageOperationEventArgs;
            Stream stream = args.Stream;
            IPackageEntry[] entries = args.Package.GetNodesList().ToArray();
            entries.ToDictionary(s=>s.FullPath);
            e.ReportProgress(entries.Length, 0, "正在创建ZIP包...");
            // Entries are written without Zip64 extensions.
            ZipOutputStream zip = new ZipOutputStream(stream) { UseZip64 = UseZip64.Off };
            for (int i = 0; i < entries.Length; i++)
            {
                IPackageEntry node = entries[i];
                byte[] data = File.ReadAllBytes(node.CurrentFilePath);
                e.ReportProgress(i + 1, "压缩 " + node + " 中....");
                DataEventArgs dataE = new DataEventArgs(args.Package, node, data);
                this.OnDataWrite(dataE);
                // A cancelled node gets no ZipEntry, so it is left out of the archive.
                if (dataE.IsCanceled) { continue; }
                //先填入新建的一个ZipEntry，内容包括该对象记录在压缩包的具体位置
                ZipEntry newEntry = new ZipEntry(node.FullPath.Replace("\\","/"));
                zip.PutNextEntry(newEntry);
                zip.Write(data, 0, data.Length);
                // OnDataWrited is raised before CloseEntry, while the entry is still open.
                this.OnDataWrited(dataE);
                zip.CloseEntry();
            }
            zip.Flush();
            zip.Close();
        }
    }
}
