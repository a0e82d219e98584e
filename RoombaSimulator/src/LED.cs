/*
 * Shows a round indicator. Each paint clears the panel to its transparent back color, then fills
 * an ellipse over the client area with a brush whose color SetLEDColor sets.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Roomba_Simulator
{
    public class LED : Panel
    {
        private System.ComponentModel.IContainer components;
        private SolidBrush b = new SolidBrush(Color.Black);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
                b.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public LED()
        {
            this.InitializeComponent();
            this.BackColor = Color.Transparent;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Clearing first erases the previous ellipse; the fill comes after base painting, so
            // it covers anything drawn there.
            e.Graphics.Clear(this.BackColor);
            base.OnPaint(e);
            e.Graphics.FillEllipse(b, this.ClientRectangle);
        }

        public void SetLEDColor(Color c)
        {
            b.Color = c;
            this.Invalidate();
        }
    }
}
