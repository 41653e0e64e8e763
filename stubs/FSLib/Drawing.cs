// Stand-in for the FSLib library's FSLib.Windows.Utility (image helpers), not served by any
// package registry.
using System.Drawing;

namespace FSLib.Windows
{
    public static class Utility
    {
        /// <summary>A 20x20 image with the 16x16 image drawn in its middle.</summary>
        public static Image Get20PxImageFrom16PxImg(Image image)
        {
            var result = new Bitmap(20, 20);
            using (var g = Graphics.FromImage(result))
                g.DrawImage(image, new Rectangle(2, 2, 16, 16));
            return result;
        }
    }
}
