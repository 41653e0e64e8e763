/*
 * Codes strings and buffers for the stream format. Strings carry a 2-byte or 4-byte length and are
 * XOR'd with a key derived from that length; names wrapped in <> mean single-byte text, others
 * UTF-16. EncryptString produces bytes that DecryptString reads back, and Decode/Encode apply the
 * same length-keyed XOR to raw buffers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UPB3.ExternalEditor.Gmd
{
	public static class Utility
	{
		/// <summary>
		/// 从流中解密字符串
		/// </summary>
		/// <param name="stream">流</param>
		/// <returns></returns>
		public static string DecryptString(this Stream stream)
		{
			return DecryptString(stream, false, true);
		}

		/// <summary>
		/// 从流中解密字符串
		/// </summary>
		/// <param name="stream">流</param>
		/// <param name="isLongString">是否是长格式字符串</param>
		/// <param name="detectFlag">是否检测已加密标志，true:以<>包裹的字符串认为是未加密</param>
		/// <returns></returns>
		public static string DecryptString(this Stream stream, bool isLongString, bool detectFlag = true)
		{
			// The length counts bytes, not characters.
			int strLength = isLongString ? stream.ReadInt32() : stream.ReadInt16();
			var buffer = stream.ReadBuffer(strLength);

			// For a 4-byte string the key is 4 ^ 0xFF = 0xFB; XOR with it again restores the
			// original bytes.
			var key = buffer.Length ^ 0xFF;
			var decoded = new byte[buffer.Length];
			for (int i = 0; i < buffer.Length; i++)
			{
				decoded[i] = (byte)(buffer[i] ^ key);
			}
			if (detectFlag)
			{
				//检查是否有零，没有零的话就可以认为是没有加密
				if (!decoded.Any(s => s == 0))
				{
					// UTF-16 of Latin text leaves zero high bytes, so a result with no zero byte
					// is taken as single-byte text and marked with the <> wrapper.
					key = 0xFF - buffer.Length;
					for (int i = 0; i < buffer.Length; i++)
					{
						decoded[i] = (byte)(buffer[i] ^ key);
					}
					return "<" + Encoding.ASCII.GetString(decoded) + ">";
				}
			}
			return Encoding.Unicode.GetString(decoded);
		}

		/// <summary>
		/// 加密字符串
		/// </summary>
		public static byte[] EncryptString(string str)
		{
			return EncryptString(str, false, true);
		}

		/// <summary>
		/// 加密字符串
		/// </summary>
		public static byte[] EncryptString(string str, bool longString, bool detectFlag = true)
		{
			// Detection looks only at the leading <; the text encoded is everything between the
			// first and last character.
			int offsetFlag = detectFlag && str.StartsWith("<") ? 1 : 0;
			var buffer = ((offsetFlag == 1) ? Encoding.UTF8 : Encoding.Unicode).GetBytes(str.ToCharArray(), offsetFlag == 1 ? 1 : 0, offsetFlag == 1 ? str.Length - 2 : str.Length);
			var len = buffer.Length;
			// Uses the same keys as DecryptString, so both paths round-trip.
			var key = offsetFlag == 0 ? len ^ 0xFF : 0xFF - len;
			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = (byte)(buffer[i] ^ key);
			}
			// The header width must match the form the reader uses: 2 bytes for names, 4 for
			// String values.
			byte[] header = longString ? BitConverter.GetBytes(len) : BitConverter.GetBytes((short)len);

			return header.Concat(buffer).ToArray();
		}
		/// <summary>
		/// 解码
		/// </summary>
		public static byte[] Decode(this byte[] buffer)
		{
			// Works in place and returns the same array; Encode below writes to a new array
			// instead.
			var key = 0xFF ^ buffer.Length;
			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = (byte)(key ^ buffer[i]);
			}
			return buffer;
		}
		/// <summary>
		/// 编码
		/// </summary>
		public static byte[] Encode(this byte[] buffer)
		{

			var key = 0xFF ^ buffer.Length;
			var encoded = new byte[buffer.Length];
			for (int i = 0; i < buffer.Length; i++)
			{
				encoded[i] = (byte)(key ^ buffer[i]);
			}
			return encoded;
		}

		public static bool Compare(byte[] src, byte[] dest)
		{
			// Two nulls compare equal; exactly one null does not.
			if (src == null ^ dest == null) return false;
			if (src == null) return true;
			if (src.Length != dest.Length) return false;
			for (int i = 0; i < src.Length; i++)
			{
				if (src[i] != dest[i]) return false;
			}
			return true;
		}
	}
}
