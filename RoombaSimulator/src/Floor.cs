using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;

namespace Roomba_Simulator
{
	class Floor
	{
		private QueryableTexture FloorTex;
		private MeshObject FloorMesh;

		public float Width
		{
			set
			{
				width = value;
				// Scale is relative to a 10-unit area. A Width of 25 gives an X scale of 2.5.
				FloorMesh.SetScale(width / 10, 1, height / 10);
			}
			get { return width; }
		}
		public float Height
		{
			set
			{
				height = value;
				FloorMesh.SetScale(width / 10, 1, height / 10);
			}
			get { return height; }
		}
		private float width = 10f;
		private float height = 10f;

		/// <summary>
		/// Simulator floor object that can respond to color-related queries
		/// </summary>
		/// <param name="Path">The image to load into the floor object.</param>
		/// <param name="Width">Width of physical area the floor represents</param>
		/// <param name="Height">Height of physical area the floor represents</param>
		public Floor(string Path, float Width, float Height)
		{
			width = Width;
			height = Height;

			FloorTex = new QueryableTexture(Path);

			FloorMesh = new MeshObject(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Resources", "Models", "Roomba Environment.x"), 0.0f);
			FloorMesh.SetScale(width / 10, 1, height / 10);
			Graphics.SceneObjects.Add(FloorMesh);

			// The floor image goes onto the mesh only from DxReset, and again after every device
			// reset.
			Graphics.DxReset += new Graphics.DxDirect3dDelegate(Graphics_DxReset);
		}
		private void Graphics_DxReset(Device DXDevice)
		{
			FloorMesh.DXTextures[0] = FloorTex.Texture;
		}
        /// <summary>
        /// Returns an average color for all of the pixels on the floor in the square area centered at 
        /// Center and an edge length of EdgeLength.
        /// </summary>
		public System.Drawing.Color GetFloorAreaColor(Vector2 Center, float EdgeLength)
		{
			// Pixels per unit times EdgeLength, with EdgeLength in hundredths of the floor's
			// units. A 1000-pixel texture with Width 10 gives 1 pixel per unit of EdgeLength.
			// Truncation can give 0, which is fixed below.
			int SampleWidth = (int)(FloorTex.Width / (width * 100f) * EdgeLength);
			int SampleHeight = (int)(FloorTex.Height / (height * 100f) * EdgeLength);

			//convert to texture space coords
			Center.X = (Center.X + (width / 2f)) / (width) * (FloorTex.Width);
			// Y is negated because texture rows grow downward. With Height 10 and 1000 rows, Y = 5
			// maps to row 0 and Y = -5 to row 1000.
			Center.Y = (-Center.Y + (height / 2f)) / (height) * (FloorTex.Height);

			//compute the sample rectangle
			int x, y;
			x = (int)(Center.X - SampleWidth / 2f);
			y = (int)(Center.Y - SampleHeight / 2f);
			// Clamping the corner shifts the rectangle inward at the top and left edges. The right
			// and bottom edges are trimmed below instead.
			if (y < 0)
				y = 0;
			if (x < 0)
				x = 0;
			System.Drawing.Rectangle FloorSampleRect = new System.Drawing.Rectangle(x, y, SampleWidth, SampleHeight);
			//make sure the rect is inside the image(if half of the sensor is outside the robot area, then the rect will go out of bounds)
			if (FloorSampleRect.Right > FloorTex.Width)
				FloorSampleRect.Width = FloorTex.Width - FloorSampleRect.Left;
			if (FloorSampleRect.Bottom > FloorTex.Height)
				FloorSampleRect.Height = FloorTex.Height - FloorSampleRect.Top;
			// The rectangle never keeps a zero or negative size, so at least 1x1 is sampled.
			if (FloorSampleRect.Height <= 0)
				FloorSampleRect.Height = 1;
			if (FloorSampleRect.Width <= 0)
				FloorSampleRect.Width = 1;

			//compute average color for area sampled
			return FloorTex.GetTextureAreaAverageColor(FloorSampleRect);
		}
	}
}
