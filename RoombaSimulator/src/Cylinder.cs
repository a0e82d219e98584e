/*
 * Draws a filled ellipse on a panel that paints no background of its own. One brush is shared by
 * OnPaint and SetCylinderColor, and it is disposed along with the control.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Roomba_Simulator
{
    /// <summary>
    /// Draws a cylinder as a filled ellipse on a transparent panel.
    /// The color is set with SetCylinderColor.
    /// </summary>
    public class Cylinder : Panel
    {
        private System.ComponentModel.IContainer components;
        private SolidBrush b = new SolidBrush(Color.Black);

        public Cylinder()
        {
            InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.Parent.Invalidate(this.ClientRectangle);
            e.Graphics.FillEllipse(b, this.ClientRectangle);
        }

        /// <summary>
        /// Left empty so no background is painted, and pixels outside the ellipse keep whatever was
        /// drawn there before.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Adds extended window style bit 0x20 to the window created for this panel,
                // alongside the empty background override.
                cp.ExStyle |= 0x20;
                return cp;
            }
        }

        public void SetCylinderColor(Color c)
        {
            // OnPaint reuses this brush, so changing its color and invalidating is enough to
            // redraw in the new color.
            b.Color = c;
            this.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The brush belongs to this control and is released only on an explicit dispose.
            if (disposing)
                b.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
