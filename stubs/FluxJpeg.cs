// Stand-in for FluxJpeg.Core (a JPEG decoder not served by any package registry): decodes by
// handing on to System.Drawing.
using System.Drawing;
using System.IO;

namespace FluxJpeg.Core
{
    /// <summary>A decoded image.</summary>
    public class DecodedJpeg
    {
        public DecodedJpeg(Image image) { Image = new JpegImage(image); }
        public JpegImage Image { get; private set; }
    }

    public class JpegImage
    {
        private readonly Image _image;

        public JpegImage(Image image) { _image = image; }

        public Bitmap ToBitmap() { return new Bitmap(_image); }
    }
}

namespace FluxJpeg.Core.Decoder
{
    public class JpegDecoder
    {
        private readonly Stream _input;

        public JpegDecoder(Stream input) { _input = input; }

        public DecodedJpeg Decode()
        {
            using (var image = Image.FromStream(_input))
                return new DecodedJpeg(new Bitmap(image));
        }
    }
}
