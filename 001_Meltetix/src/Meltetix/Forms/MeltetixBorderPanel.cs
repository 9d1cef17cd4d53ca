using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Meltetix.Properties;

namespace Meltetix.Forms
{
    /// <summary>
    /// Panel s rámom poskladaným z obrázkov border_*
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MeltetixBorderPanel : Panel
    {
        private Color outerColor;
        private Bitmap lt, t, rt, l, r, lb, b, rb;

        public MeltetixBorderPanel()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// Načíta časti rámu; color je farba okolia (viditeľná za rohmi rámu).
        /// </summary>
        public void InitializeBorder(Color color)
        {
            outerColor = color;
            lt = Resources.border_left_top; t = Resources.border_top; rt = Resources.border_right_top;
            l = Resources.border_left; r = Resources.border_right;
            lb = Resources.border_left_bottom; b = Resources.border_bottom; rb = Resources.border_right_bottom;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Before InitializeBorder, only the base panel is painted.
            if (lt == null) return;
            var g = e.Graphics;
            int w = this.Width, h = this.Height;
            // Nearest-neighbor sampling with half-pixel offset keeps the stretched edge bitmaps
            // sharp and aligned to the corners.
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            // The corners are filled with the surrounding color first, so transparent pixels of
            // the corner images show it instead of the panel color.
            using (var brush = new SolidBrush(outerColor))
            {
                g.FillRectangle(brush, 0, 0, lt.Width, lt.Height);
                g.FillRectangle(brush, w - rt.Width, 0, rt.Width, rt.Height);
                g.FillRectangle(brush, 0, h - lb.Height, lb.Width, lb.Height);
                g.FillRectangle(brush, w - rb.Width, h - rb.Height, rb.Width, rb.Height);
            }
            g.DrawImage(lt, 0, 0, lt.Width, lt.Height);
            g.DrawImage(rt, w - rt.Width, 0, rt.Width, rt.Height);
            g.DrawImage(lb, 0, h - lb.Height, lb.Width, lb.Height);
            g.DrawImage(rb, w - rb.Width, h - rb.Height, rb.Width, rb.Height);
            // Edges are stretched between the corners. Example: width 200 with 10 px corners gives
            // a top edge 180 px wide.
            g.DrawImage(t, new Rectangle(lt.Width, 0, w - lt.Width - rt.Width, t.Height));
            g.DrawImage(b, new Rectangle(lb.Width, h - b.Height, w - lb.Width - rb.Width, b.Height));
            g.DrawImage(l, new Rectangle(0, lt.Height, l.Width, h - lt.Height - lb.Height));
            g.DrawImage(r, new Rectangle(w - r.Width, rt.Height, r.Width, h - rt.Height - rb.Height));
        }
    }
}
