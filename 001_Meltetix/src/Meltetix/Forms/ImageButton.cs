using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltetix.Forms
{
    /// <summary>
    /// Tlačidlo s obrázkom a textom (lišta konfiguračného okna)
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ImageButton : UserControl
    {
        private Image buttonImage;
        private Image buttonDisableImage;
        private string buttonText = "";
        private string toolTip = "";
        private bool hover;
        private readonly ToolTip tip = new ToolTip();

        /// <summary>
        /// Stlačenie tlačidla
        /// </summary>
        public event EventHandler ButtonClick;

        public ImageButton()
        {
            // All drawing happens in OnPaint, double-buffered. ResizeRedraw is needed because the
            // centering and the image size depend on the control size.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.ForeColor = Color.White;
            this.Cursor = Cursors.Hand;
        }

        public Image ButtonImage { get => buttonImage; set { buttonImage = value; this.Invalidate(); } }
        /// <summary>
        /// Obrázok zakázaného tlačidla; bez neho sa ButtonImage kreslí sivo.
        /// </summary>
        public Image ButtonDisableImage { get => buttonDisableImage; set { buttonDisableImage = value; this.Invalidate(); } }
        /// <summary>
        /// Null is stored as "", so the Length checks in GetPreferredSize and OnPaint never see
        /// null.
        /// </summary>
        public string ButtonText { get => buttonText; set { buttonText = value ?? ""; this.Invalidate(); } }
        public string ToolTip { get => toolTip; set { toolTip = value; tip.SetToolTip(this, value); } }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // Example: a 16x16 image and text 40 px wide give w = 20 + 44 = 64, so the preferred
            // width is 66. The height is the larger of 20 and Font.Height + 4.
            int w = (buttonImage == null ? 0 : buttonImage.Width + 4) + (buttonText.Length == 0 ? 0 : TextRenderer.MeasureText(buttonText, this.Font).Width + 4);
            return new Size(w + 2, Math.Max(buttonImage == null ? 0 : buttonImage.Height + 4, this.Font.Height + 4));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 2;
            if (buttonImage != null)
            {
                // The image is drawn as a square whose side is the smallest of image height,
                // control height - 2 and image width. Example: a 24x16 image in a 20 px high
                // control gives s = 16.
                int s = Math.Min(Math.Min(buttonImage.Height, this.Height - 2), buttonImage.Width);
                // Without text, the image is centered horizontally.
                if (buttonText.Length == 0) x = (this.Width - s) / 2;
                var r = new Rectangle(x, (this.Height - s) / 2, s, s);
                if (this.Enabled) e.Graphics.DrawImage(buttonImage, r);
                else if (buttonDisableImage != null) e.Graphics.DrawImage(buttonDisableImage, r);
                else using (var bmp = new Bitmap(buttonImage, r.Size)) ControlPaint.DrawImageDisabled(e.Graphics, bmp, r.X, r.Y, this.BackColor);
                x += s + 4;
            }
            using (var font = new Font(this.Font, hover ? FontStyle.Underline : FontStyle.Regular))
                TextRenderer.DrawText(e.Graphics, buttonText, font, new Rectangle(x, 0, this.Width - x, this.Height),
                    this.Enabled ? this.ForeColor : Color.LightGray, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hover = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hover = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            this.Cursor = this.Enabled ? Cursors.Hand : Cursors.Default;
            base.OnEnabledChanged(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // ButtonClick fires only while enabled. Click itself is still raised by base.OnClick.
            if (this.Enabled) ButtonClick?.Invoke(this, e);
        }
    }
}
