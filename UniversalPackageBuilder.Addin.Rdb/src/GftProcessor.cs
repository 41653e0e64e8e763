/*
 * Extracts the PNG or BMP payload from GFT files. A file that is at least 0x12 bytes long and
 * whose first four bytes match the GFT signature has its payload found through an offset stored at
 * 0x10. Any other file is treated as a bare image. ConvertToImage decodes the payload for display,
 * and ConvertToDataBuffer returns its bytes for saving; both guess the extension from the
 * payload's first two bytes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using FSLib.Extension;

namespace UniversalPackageBuilder.Addin.Rdb
{
    /// <summary>
    /// gft图片专用处理器
    /// </summary>
    internal class GftProcessor
    {
        /// <summary>
        /// 转换GFT图片到普通图片
        /// </summary>
        /// <param name="filePath">GFT文件路径</param>
        /// <param name="imageType">图片类型（png或bmp等格式）</param>
        /// <returns>转换结果</returns>
        public static Image ConvertToImage(string filePath, out string imageType)
        {
            byte[] buffer = null;
            imageType = "";
            try
            {
                buffer = File.ReadAllBytes(filePath);
            }
            catch (Exception)
            {
                // An unreadable file yields null with imageType left empty, and callers treat null
                // as no image.
                return null;
            }

            if (!IsHeaderMatches(buffer))
            {
                try
                {
                    // A file without the signature, such as one already replaced by a plain PNG or
                    // BMP, is decoded whole.
                    imageType = GuessFileExtension(buffer);
                    return buffer.ToImage();
                }
                catch (Exception)
                {
                    return null;
                }
            }

            byte[] imageData = GetImageData(buffer);
            imageType = GuessFileExtension(imageData);
            try
            {
                return imageData.ToImage();
            }
            catch (Exception)
            {

            }
            return null;
        }

        public static byte[] ConvertToDataBuffer(string filePath, out string ext)
        {
            byte[] buffer = null;
            ext = "";
            try
            {
                buffer = File.ReadAllBytes(filePath);
            }
            catch (Exception)
            {
                return null;
            }

            if (IsHeaderMatches(buffer))
            {
                buffer = GetImageData(buffer);
            }
            ext = GuessFileExtension(buffer);
            return buffer;
        }

        /// <summary>
        /// 判断字节头是否GFT字样
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        internal static bool IsHeaderMatches(byte[] source)
        {
            // The 0x12 minimum keeps the two-byte offset that GetImageData reads at 0x10 inside
            // the buffer; the signature is compared as hyphenated hex text, ignoring case.
            return source.Length >= 0x12 && string.Compare(BitConverter.ToString(source, 0, 4), "54-47-46-00", true) == 0;
        }

        /// <summary>
        /// 获取图片数据
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        internal static byte[] GetImageData(byte[] source)
        {
            short dataOffset = BitConverter.ToInt16(source, 0x10);
            // Drops the first dataOffset bytes, so an offset of 0x40 returns everything from byte
            // 64 onward; an offset past the end gives an empty array.
            return source.Skip(dataOffset).ToArray();

        }

        /// <summary>
        /// 根据读取的字节猜测其文件扩展名
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        internal static string GuessFileExtension(byte[] buffer)
        {
            // 不足两个字节的数据不可能是BMP，按PNG处理
            return buffer.Length >= 2 && Encoding.Default.GetString(buffer, 0, 2) == "BM" ? "bmp" : "png";
        }
    }
}
