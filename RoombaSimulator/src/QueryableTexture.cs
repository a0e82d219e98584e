using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Microsoft.DirectX.Direct3DX
{
    /// <summary>
    /// A floor image that is both drawn, as a texture, and read, as pixels, by the cliff sensors.
    /// </summary>
    class QueryableTexture
    {
        private string ImagePath;
        private Bitmap Image;

        public QueryableTexture(string Path)
        {
            ImagePath = Path;
            // Copy the pixels, so that the file is not kept open when the next environment is unzipped over it.
            using (Bitmap File = new Bitmap(Path))
            {
                Image = new Bitmap(File);
            }
        }

        /// <summary>
        /// Width of the image in pixels.
        /// </summary>
        public int Width
        {
            get { return Image.Width; }
        }

        /// <summary>
        /// Height of the image in pixels.
        /// </summary>
        public int Height
        {
            get { return Image.Height; }
        }

        /// <summary>
        /// A new texture of the image on the current device; the mesh that takes it disposes of it when the device is lost.
        /// </summary>
        public Texture Texture
        {
            // Each get creates a new texture by reading the file at ImagePath again, not the
            // copied pixels. The file must still be there.
            get { return TextureLoader.FromFile(Roomba_Simulator.Graphics.GraphicsDevice, ImagePath); }
        }

        /// <summary>
        /// The average colour of the pixels in Area.
        /// </summary>
        public Color GetTextureAreaAverageColor(Rectangle Area)
        {
            // The sums are kept as long so large areas cannot overflow them.
            long Red = 0, Green = 0, Blue = 0;
            for (int Y = Area.Top; Y < Area.Bottom; Y++)
            {
                for (int X = Area.Left; X < Area.Right; X++)
                {
                    // Area must lie inside the image, because GetPixel rejects points outside it.
                    Color Pixel = Image.GetPixel(X, Y);
                    Red += Pixel.R;
                    Green += Pixel.G;
                    Blue += Pixel.B;
                }
            }
            // Area must not be empty, or Count is 0. For example, a 2×2 area with reds 0, 0, 255
            // and 255 averages 510/4, which truncates to 127.
            int Count = Area.Width * Area.Height;
            return Color.FromArgb((int)(Red / Count), (int)(Green / Count), (int)(Blue / Count));
        }
    }
}
