using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Roomba_Simulator
{
    /// <summary>
    /// The WPF control of the environment editor: a canvas showing the floor
    /// image and the obstacles, and a check box for each of the four walls.
    /// Positions and sizes are kept in pixels; the environment size in feet
    /// gives the scale between the two.
    /// </summary>
    class EnvWindow : UserControl
    {
        /// <summary>
        /// The size of the editor canvas in pixels.
        /// </summary>
        private const double CanvasSize = 500;

        /// <summary>
        /// The canvas the floor image and the obstacles are drawn on.
        /// </summary>
        private Canvas editorCanvas;

        /// <summary>
        /// The wall check boxes: top, bottom, left, right.
        /// </summary>
        private CheckBox[] wallBoxes;

        /// <summary>
        /// The floor image shown as the canvas background.
        /// </summary>
        private BitmapSource backgroundImage;

        /// <summary>
        /// The width of the environment in feet.
        /// </summary>
        private double environmentWidth = 10;

        /// <summary>
        /// The height of the environment in feet.
        /// </summary>
        private double environmentHeight = 10;

        /// <summary>
        /// The obstacles on the canvas; every one of them is a Rectangle
        /// (a circle is a Rectangle with rounded corners).
        /// </summary>
        public readonly UIElementCollection obstacles;

        /// <summary>
        /// Builds the wall check boxes and the canvas, with a plain white floor.
        /// </summary>
        public EnvWindow()
        {
            // The wall check boxes in a row along the top
            StackPanel WallPanel = new StackPanel();
            WallPanel.Orientation = Orientation.Horizontal;
            WallPanel.Margin = new Thickness(5);
            string[] WallNames = { "Top wall", "Bottom wall", "Left wall", "Right wall" };
            wallBoxes = new CheckBox[4];
            for (int i = 0; i < 4; i++)
            {
                wallBoxes[i] = new CheckBox();
                wallBoxes[i].Content = WallNames[i];
                wallBoxes[i].IsChecked = true;
                wallBoxes[i].Margin = new Thickness(0, 0, 15, 0);
                WallPanel.Children.Add(wallBoxes[i]);
            }

            // The canvas with a fixed pixel size below them
            editorCanvas = new Canvas();
            editorCanvas.Width = CanvasSize;
            editorCanvas.Height = CanvasSize;
            editorCanvas.ClipToBounds = true;
            editorCanvas.HorizontalAlignment = HorizontalAlignment.Left;
            editorCanvas.VerticalAlignment = VerticalAlignment.Top;
            editorCanvas.Margin = new Thickness(5);
            // This is the canvas's own child collection, so anything added to the canvas counts as
            // an obstacle, and every obstacle added shows on the canvas.
            obstacles = editorCanvas.Children;

            DockPanel Layout = new DockPanel();
            DockPanel.SetDock(WallPanel, Dock.Top);
            Layout.Children.Add(WallPanel);
            Layout.Children.Add(editorCanvas);
            Content = Layout;

            // A plain white floor, so a new environment can be saved too
            int Pixels = (int)CanvasSize;
            // Bgra32 uses 4 bytes per pixel, so 500 × 500 × 4 = 1,000,000 bytes. Setting every
            // byte to 255 gives opaque white.
            byte[] White = new byte[Pixels * Pixels * 4];
            for (int i = 0; i < White.Length; i++)
            {
                White[i] = 255;
            }
            // The stride is one row in bytes: 500 × 4 = 2000.
            setBackground(BitmapSource.Create(Pixels, Pixels, 96, 96, PixelFormats.Bgra32, null, White, Pixels * 4));
        }

        /// <summary>
        /// Sets the size of the environment. Only the width sets the scale
        /// (the canvas is square); the height is kept for the saver.
        /// </summary>
        /// <param name="Width">The width in feet.</param>
        /// <param name="Height">The height in feet.</param>
        public void setEnvironmentDimensions(double Width, double Height)
        {
            environmentWidth = Width;
            environmentHeight = Height;
        }

        /// <summary>
        /// Gets the width of the environment.
        /// </summary>
        /// <returns>The width in feet.</returns>
        public double getEnvironmentWidth()
        {
            return environmentWidth;
        }

        /// <summary>
        /// Gets the height of the environment.
        /// </summary>
        /// <returns>The height in feet.</returns>
        public double getEnvironmentHeight()
        {
            return environmentHeight;
        }

        /// <summary>
        /// Gets the width of the editor canvas.
        /// </summary>
        /// <returns>The width in pixels.</returns>
        public double getEditorCanvasWidth()
        {
            return editorCanvas.Width;
        }

        /// <summary>
        /// Loads an image file as the floor, fully into memory so the file is not kept open.
        /// </summary>
        /// <param name="Path">The path to the image file.</param>
        public void initializeBackgroundImage(string Path)
        {
            BitmapImage Image = new BitmapImage();
            Image.BeginInit();
            // OnLoad decodes the whole image in EndInit and then releases the file, so the same
            // path can later be overwritten by saveBackgroundImageToFile.
            Image.CacheOption = BitmapCacheOption.OnLoad;
            // A Uri needs an absolute path, and a relative one would throw, so the path is made
            // full first.
            Image.UriSource = new Uri(System.IO.Path.GetFullPath(Path));
            Image.EndInit();
            setBackground(Image);
        }

        /// <summary>
        /// Writes the floor image to a BMP file.
        /// </summary>
        /// <param name="FileName">The path of the BMP file.</param>
        public void saveBackgroundImageToFile(string FileName)
        {
            BmpBitmapEncoder Encoder = new BmpBitmapEncoder();
            Encoder.Frames.Add(BitmapFrame.Create(backgroundImage));
            using (FileStream Stream = File.Create(FileName))
            {
                Encoder.Save(Stream);
            }
        }

        /// <summary>
        /// Adds a rectangle obstacle.
        /// </summary>
        /// <param name="x">The left edge in feet.</param>
        /// <param name="y">The top edge in feet.</param>
        /// <param name="width">The width in feet.</param>
        /// <param name="height">The height in feet.</param>
        /// <param name="color">The fill color.</param>
        /// <param name="rotation">The rotation in radians.</param>
        public void addRectangle(double x, double y, double width, double height, Color color, double rotation)
        {
            // The ratio is in feet per pixel, so dividing by it gives pixels. With a 10 ft width
            // on the 500 px canvas it is 0.02, and a 2 ft side becomes 100 px.
            double Ratio = getPixelRatio();
            Rectangle Rect = new Rectangle();
            Rect.Width = width / Ratio;
            Rect.Height = height / Ratio;
            // The position comes from the top and left margins rather than Canvas.Left and
            // Canvas.Top, so code that reads positions back must read the Margin.
            Rect.Margin = new Thickness(x / Ratio, y / Ratio, 0, 0);
            Rect.Fill = new SolidColorBrush(color);
            // The saver reads the angle back in degrees
            Rect.RenderTransformOrigin = new Point(0.5, 0.5);
            Rect.RenderTransform = new RotateTransform(rotation * 180 / Math.PI);
            obstacles.Add(Rect);
        }

        /// <summary>
        /// Adds a circle obstacle: a Rectangle whose corners are rounded by half its width.
        /// </summary>
        /// <param name="x">The left edge in feet.</param>
        /// <param name="y">The top edge in feet.</param>
        /// <param name="radius">The radius in feet.</param>
        /// <param name="color">The fill color.</param>
        public void addRectangle(double x, double y, double radius, Color color)
        {
            double Ratio = getPixelRatio();
            Rectangle Circle = new Rectangle();
            // The side is the diameter: a 1 ft radius at 0.02 ft per pixel gives 100 px.
            Circle.Width = 2 * radius / Ratio;
            Circle.Height = Circle.Width;
            // A corner radius of half the side rounds the square into a circle.
            Circle.RadiusX = Circle.Width / 2;
            Circle.RadiusY = Circle.Width / 2;
            Circle.Margin = new Thickness(x / Ratio, y / Ratio, 0, 0);
            Circle.Fill = new SolidColorBrush(color);
            obstacles.Add(Circle);
        }

        /// <summary>
        /// Sets the wall check boxes.
        /// </summary>
        /// <param name="Walls">"yes" or "no" for the top, bottom, left and right walls.</param>
        public void setWalls(string[] Walls)
        {
            // Walls needs at least four entries. Only the exact, case-sensitive "yes" checks a
            // box; any other value clears it.
            for (int i = 0; i < 4; i++)
            {
                wallBoxes[i].IsChecked = Walls[i] == "yes";
            }
        }

        /// <summary>
        /// Gets the wall check boxes.
        /// </summary>
        /// <returns>"yes" or "no" for the top, bottom, left and right walls.</returns>
        public string[] getWalls()
        {
            string[] Walls = new string[4];
            for (int i = 0; i < 4; i++)
            {
                // IsChecked is a nullable bool, so an indeterminate box is reported as "no".
                Walls[i] = wallBoxes[i].IsChecked == true ? "yes" : "no";
            }
            return Walls;
        }

        /// <summary>
        /// Feet per pixel of the canvas, the same ratio the saver uses.
        /// </summary>
        private double getPixelRatio()
        {
            // Only the width is used. The height in feet never affects pixel sizes, because the
            // canvas is square.
            return getEnvironmentWidth() / getEditorCanvasWidth();
        }

        /// <summary>
        /// Shows an image as the canvas background.
        /// </summary>
        private void setBackground(BitmapSource Image)
        {
            backgroundImage = Image;
            // An ImageBrush stretches to fill by default, so an image of any size covers the whole
            // 500 × 500 canvas.
            editorCanvas.Background = new ImageBrush(Image);
        }
    }
}
