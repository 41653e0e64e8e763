using System;
using System.IO;
using System.Text;

namespace UniversalPackageBuilder3.Processor
{
    public static class StreamUtility
    {
        /// <summary>
        /// 读取一个表示文件名的字符串（前4字节表示字符串字符数，随后字节为一个 UCS-2 编码的字符串）
        /// </summary>
        /// <param name="fs">数据流</param>
        /// <returns>读取出的字符串</returns>
        public static string ReadUnicodeStringWithLengthPrefix(this Stream fs)
        {
            var nameLength = fs.ReadInt32(); //字符数
            // The prefix counts characters, and two bytes are read per character, e.g. a prefix of
            // 5 reads 10 bytes.
            return ReadString(fs, nameLength * 2);
        }

        /// <summary>
        /// 读取一个文件名(不带长度前缀)
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="length">字符串长度</param>
        /// <returns>一个文件名</returns>
        public static string ReadString(this Stream fs, int length)
        {
            // A length that is not positive or that runs past the end of the stream returns an
            // empty string without reading. A short read also returns an empty string.
            if (length <= 0 || !IsLengthAvailable(fs, length))
                return String.Empty;
            var nameBuffer = new byte[length];
            if (fs.Read(nameBuffer, 0, nameBuffer.Length) != nameBuffer.Length)
                return String.Empty;
            return Encoding.Unicode.GetString(nameBuffer);
        }

        public static long ReadLong(this Stream fs)
        {
            var longBuffer = new byte[8];
            if (fs.Read(longBuffer, 0, longBuffer.Length) != longBuffer.Length)
            {
                // A short read returns 0, which cannot be told apart from a stored zero.
                return 0;
            }
            return BitConverter.ToInt64(longBuffer, 0);
        }

        /// <summary>
        /// 读取文件内容
        /// </summary>
        /// <param name="fs">数据流</param>
        /// <param name="baseOffset">基础偏移</param>
        /// <param name="offset">从基础偏移开始的偏移量</param>
        /// <param name="length">要读取的数据量</param>
        /// <returns></returns>
        public static byte[] ReadFileContent(this Stream fs, long baseOffset, long offset, int length)
        {
            // The position is absolute, e.g. base 0x100 plus offset 0x20 reads from 0x120. The
            // method returns null when fewer than length bytes remain.
            fs.Seek(baseOffset + offset, SeekOrigin.Begin);
            if (!IsLengthAvailable(fs, length))
                return null; //读文件内容失败
            var contentBuffer = new byte[length];
            if (fs.Read(contentBuffer, 0, contentBuffer.Length) != contentBuffer.Length)
                return null; //读文件内容失败
            return contentBuffer;
        }
        public static byte[] ReadFileContent(this Stream fs, int length)
        {
            // Reads from the current position.
            if (!IsLengthAvailable(fs, length))
                return null; //读文件内容失败
            var contentBuffer = new byte[length];
            if (fs.Read(contentBuffer, 0, contentBuffer.Length) != contentBuffer.Length)
                return null; //读文件内容失败
            return contentBuffer;
        }
        /// <summary>
        /// 将一个表示文件名的字符串写入数据流（4字节头小端格式表示字符数，随后数据表示一个UCS-2字符串）
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="fs">数据流</param>
        public static void WriteToStreamAsUnicodeWithLengthPrefix(this string value, Stream fs)
        {
            var valueBuffer = Encoding.Unicode.GetBytes(value);
            // value.Length counts UTF-16 units, which is half the byte count, so this matches the
            // reader. For example, "ab" writes 2 and then 4 bytes.
            fs.Write(BitConverter.GetBytes(value.Length), 0, 4);
            fs.Write(valueBuffer, 0, valueBuffer.Length);
        }

        /// <summary>
        /// 将当前值写入作为8字节数据写入流
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="fs">数据流</param>
        public static void WriteToStream(this Int64 value, Stream fs)
        {
            // Uses machine byte order, as BitConverter does.
            fs.Write(BitConverter.GetBytes(value), 0, 8);
        }

        public static void WriteToStream(this Int32 value, Stream fs)
        {
            fs.Write(BitConverter.GetBytes(value), 0, 4);
        }

        private static bool IsLengthAvailable(Stream fs, int length)
        {
            if (length < 0)
                return false;
            // Negative lengths always fail. A stream that cannot seek always passes, and only the
            // read itself can then detect the end.
            return !fs.CanSeek || length <= fs.Length - fs.Position;
        }
    }
}
