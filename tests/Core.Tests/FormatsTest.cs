/*
 * Checks two format rules against the handlers that ProcessorManager loads. Each handler's header
 * check accepts only its own format's leading bytes. Opening a zip or rdb file whose index names a
 * path with ".." leaves that entry out of both the work folder and the node tree. Files are opened
 * through the shared main window helpers in App, which wait until the package shows in the tree,
 * and each test closes the package it opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UniversalPackageBuilder3.Processor;
using Xunit;

namespace Core.Tests
{
    /// <summary>Rules of the package formats: header detection and index entries outside the work folder.</summary>
    public class FormatsTest
    {
        /// <summary>
        /// Leading bytes of each format, keyed by handler type name; the rdb test also writes its
        /// entry as the start of the file it builds.
        /// </summary>
        private static readonly Dictionary<string, byte[]> Headers = new Dictionary<string, byte[]>
        {
            { "ZipFileHandler", new byte[] { 0x50, 0x4B, 0x03, 0x04 } },
            { "RdsFileHandler", Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("FXRESMAGIC")).Concat(new byte[] { 3, 0, 0, 0 })
                .Concat(Encoding.Unicode.GetBytes("1.0")).Concat(new byte[] { 3, 0, 0, 0 }).Concat(Encoding.Unicode.GetBytes("4.0")).ToArray() },
            { "RdbFileHandler", Encoding.ASCII.GetBytes("531E98204F8542F0") }
        };

        [Fact]
        public void EachHandlerAcceptsOnlyItsOwnHeader()
        {
            // Touching App.Form runs App's static constructor, which initializes ProcessorManager
            // before its handler list is read.
            Assert.NotNull(App.Form);
            foreach (var handler in ProcessorManager.FileHandlers)
            {
                foreach (var sample in Headers)
                {
                    // The zero padding gives a handler that reads past the header more bytes to
                    // read; the expected result is true only where the sample's key is this
                    // handler's type name.
                    using (var stream = new MemoryStream(sample.Value.Concat(new byte[64]).ToArray()))
                        Assert.Equal(sample.Key == handler.GetType().Name, handler.VerifyFilePath(stream));
                }
                // Three bytes are shorter than any sample header, so every handler must refuse
                // them.
                using (var stream = new MemoryStream(new byte[3]))
                    Assert.False(handler.VerifyFilePath(stream));
            }
        }

        [Fact]
        public void ZipEntryOutsideTheWorkFolderIsSkipped()
        {
            var path = Path.Combine(App.NewFolder(), "evil.zip");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // The first entry name climbs one level out of the extraction folder; ok.txt must
                // still be extracted.
                foreach (var name in new[] { "../evil.txt", "ok.txt" })
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        writer.Write(name);
            }
            var package = App.Open(path);
            Assert.True(File.Exists(Path.Combine(package.TempRoot, "ok.txt")));
            // The parent of TempRoot is where "../evil.txt" would land if it were written.
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(package.TempRoot), "evil.txt")));
            Assert.Null(package.GetNodeByPath(@"..\evil.txt"));
            App.Close(package);
        }

        [Fact]
        public void RdbEntryOutsideTheWorkFolderIsSkipped()
        {
            var names = new[] { @"..\evil.txt", "ok.txt" };
            var index = new MemoryStream();
            var data = new MemoryStream();
            using (var writer = new BinaryWriter(index, Encoding.Unicode))
            {
                foreach (var name in names)
                {
                    // Each index record holds the UTF-16 name with a closing null, then the
                    // entry's offset in the data block and its length, both longs; "..\evil.txt"
                    // gets offset 0 and length 11, "ok.txt" offset 11 and length 6.
                    writer.Write(Encoding.Unicode.GetBytes(name + "\0"));
                    writer.Write(data.Length);
                    writer.Write((long)name.Length);
                    data.Write(Encoding.ASCII.GetBytes(name), 0, name.Length);
                }
            }
            var path = Path.Combine(App.NewFolder(), "evil.rdb");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Headers["RdbFileHandler"]);
                writer.Write(names.Length);
                // 36 is the 16 header bytes plus the 4-byte count and the two 8-byte longs written
                // here, the position where the index bytes begin.
                writer.Write(36L);
                writer.Write((long)index.ToArray().Length);
                // The using block closed index, but MemoryStream.ToArray still returns its bytes
                // after closing.
                writer.Write(index.ToArray());
                writer.Write(data.ToArray());
            }
            var package = App.Open(path);
            // Reading the content checks the offset and length taken from the index, not only that
            // the file exists.
            Assert.Equal("ok.txt", File.ReadAllText(Path.Combine(package.TempRoot, "ok.txt")));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(package.TempRoot), "evil.txt")));
            Assert.Null(package.GetNodeByPath(@"..\evil.txt"));
            App.Close(package);
        }
    }
}
