/*
 * Loads files that carry common image extensions and checks whether their bytes start with a GFT
 * header. When they do, it pulls out the embedded image data and decodes it with ToImage, falling
 * back to a FluxJpeg decode. Files without the header, and any exception during extraction or
 * decoding, yield null.
 */
using System;
using System.Drawing;
using System.Text;
using UniversalPackageBuilder3.Processor;
using UniversalPackageBuilder.Addin.Rdb.Properties;
using UniversalPackageBuilder3;

namespace UniversalPackageBuilder.Addin.Rdb
{
    class GftImageLoader : LoaderBase
    {
        public GftImageLoader()
        {
            this.Name = "GFT图像自动识别";
            this.Description = "用于在图片预览中，自动识别伪装为常规图片文件的GFT图片";
            FileTypeFilter = new[] { "bmp", "png", "jpg", "gif", "ico", "jpeg" };
        }

        public override System.Drawing.Image Icon
        {
            get
            {
                return Resources.icon;
            }
        }

        public override object LoadFileContent(UniversalPackageBuilder3.Processor.LoaderContext context)
        {
            var buffer = System.IO.File.ReadAllBytes(context.FilePath);
            if (GftProcessor.IsHeaderMatches(buffer))
            {
                try
                {
                    // The buffer is replaced, so both decoders see only the extracted payload, not
                    // the whole file.
                    buffer = GftProcessor.GetImageData(buffer);
                    var img = buffer.ToImage();
                    if (img == null)
                    {
                        // Tried only when ToImage returns null.
                        img = DecodeUsingFjCore(buffer);
                    }
                    // The warning is logged even if both decoders returned null.
                    MainForm.InstanceForm.Log(UniversalPackageBuilder3.LogType.Warning, "正常尝试预览的文件是GFT文件，但是扩展名错误。");
                    return img;
                }
                catch (Exception)
                {
                }
            }
            // Reached when the header does not match or when any step in the try throws.
            return null;
        }

        private Image DecodeUsingFjCore(byte[] buffer)
        {
            try
            {
                using (var ms = new System.IO.MemoryStream(buffer))
                {
                    var decoder = new FluxJpeg.Core.Decoder.JpegDecoder(ms);
                    var img = decoder.Decode();
                    return img.Image.ToBitmap();
                }
            }
            catch (Exception)
            {
                // Decode failures become null, which matches how a failed ToImage result is
                // handled.
                return null;
            }
        }
    }
}
