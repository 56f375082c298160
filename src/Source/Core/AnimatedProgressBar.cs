/*
 * Draws an animated progress bar from up to four bitmap resources, falling back to solid colors
 * for the background and fill when those images are missing. A timer ticking every 16 ms moves the
 * displayed value toward the value set through Value and scrolls a tiled overlay, then calls
 * Invalidate. OnPaint then draws in layers: the background, a glow clipped to the filled width,
 * the stretched fill, and the scrolling overlay clipped the same way.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ParagonLauncher
{
    public class AnimatedProgressBar : Control
    {
        /// <summary>
        /// Each bitmap is a copy of the resource object and is disposed by this control; any of
        /// them may be null, and OnPaint then skips that layer or uses a fallback color.
        /// </summary>
        private readonly Bitmap bmpBg;
        private readonly Bitmap bmpFill;
        private readonly Bitmap bmpGlow;
        private readonly Bitmap bmpLightning;
        private readonly Timer animTimer;

        /// <summary>
        /// currentValue is what gets painted and trails targetValue, which holds the clamped Value.
        /// </summary>
        private float currentValue = 0f;
        private float targetValue = 0f;
        /// <summary>
        /// Horizontal shift in pixels of the overlay texture, reset to zero after passing one
        /// texture width.
        /// </summary>
        private float lightningOffset = 0f;

        public AnimatedProgressBar()
        {
            // Load images from the project's resources
            try
            {
                // If a lookup throws, the empty catch leaves that bitmap and every later one null.
                object objBg = global::ParagonLauncher.Properties.Resources.ResourceManager.GetObject("progress_bg", global::ParagonLauncher.Properties.Resources.Culture);
                bmpBg = objBg is Bitmap ? new Bitmap((Bitmap)objBg) : null;

                object objFill = global::ParagonLauncher.Properties.Resources.ResourceManager.GetObject("progress_fill", global::ParagonLauncher.Properties.Resources.Culture);
                bmpFill = objFill is Bitmap ? new Bitmap((Bitmap)objFill) : null;

                object objGlow = global::ParagonLauncher.Properties.Resources.ResourceManager.GetObject("progress_glow", global::ParagonLauncher.Properties.Resources.Culture);
                bmpGlow = objGlow is Bitmap ? new Bitmap((Bitmap)objGlow) : null;

                object objLight = global::ParagonLauncher.Properties.Resources.ResourceManager.GetObject("lightning_overlay", global::ParagonLauncher.Properties.Resources.Culture);
                bmpLightning = objLight is Bitmap ? new Bitmap((Bitmap)objLight) : null;
            }
            catch { }

            // ResizeRedraw is needed because the fill width scales with Width, and double
            // buffering keeps the frequent repaints from flickering.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true;

            // Value's setter clamps against these bounds, so they must be set before any value is
            // assigned.
            Minimum = 0;
            Maximum = 100;

            animTimer = new Timer();
            animTimer.Interval = 16; // ~60 FPS
            animTimer.Tick += AnimTimer_Tick;
            // The timer runs from construction until disposal and invalidates on every tick, even
            // when nothing is changing.
            animTimer.Start();
            
            Size = new Size(200, 24);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stopping and disposing the timer first means no later tick calls Invalidate on a
                // disposed control.
                animTimer?.Stop();
                animTimer?.Dispose();
                bmpBg?.Dispose();
                bmpFill?.Dispose();
                bmpGlow?.Dispose();
                bmpLightning?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void AnimTimer_Tick(object sender, EventArgs e)
        {
            float diff = targetValue - currentValue;
            // Each tick closes 8% of the remaining gap, so the value never lands exactly on the
            // target. Going from 0 to 100, it gets within 1 after about 56 ticks, roughly 0.9 s.
            currentValue += diff * 0.08f; // smooth easing

            if (bmpLightning != null)
            {
                 lightningOffset += 2.5f;
                 // With a 64 px texture, the offset steps 62.5 to 65 and then resets to 0, so the
                 // tiled pattern appears continuous.
                 if (lightningOffset > bmpLightning.Width) lightningOffset = 0;
            }
            
            Invalidate();
        }

        [System.ComponentModel.Browsable(true)]
        public int Minimum { get; set; }

        [System.ComponentModel.Browsable(true)]
        public int Maximum { get; set; }

        [System.ComponentModel.Browsable(true)]
        public int Value
        {
            // Returns the target rather than the animated value, so a caller reads back what it
            // set.
            get { return (int)Math.Round(targetValue); }
            set
            {
                int val = value;
                // If Minimum exceeds Maximum, the second check wins and the value ends at Maximum.
                if (val < Minimum) val = Minimum;
                if (val > Maximum) val = Maximum;
                targetValue = val;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            int width = Width;
            int height = Height;

            float percent = 0f;
            // This guard avoids dividing by zero when the range is empty, leaving percent at 0.
            // For example, with a range of 0 to 100 and currentValue 42.3, percent is 0.423, and
            // on a 200 px bar fillWidth rounds to 85.
            if (Maximum > Minimum)
            {
                percent = (currentValue - Minimum) / (Maximum - Minimum);
            }
            percent = Math.Max(0f, Math.Min(1f, percent));

            // 1. Draw Background
            if (bmpBg != null)
                g.DrawImage(bmpBg, new Rectangle(0, 0, width, height));
            else
            {
                using (Brush bg = new SolidBrush(Color.FromArgb(30, 30, 30)))
                    g.FillRectangle(bg, 0, 0, width, height);
            }

            // 2. Draw Fill
            int fillWidth = (int)Math.Round(width * percent);
            Rectangle fillRect = new Rectangle(0, 0, fillWidth, height);

            if (bmpGlow != null && fillWidth > 0)
            {
                // Save clip
                Region oldClip = g.Clip;
                try
                {
                    // The glow is drawn at full width and then cropped to the filled part, so it
                    // is revealed rather than squeezed. It keeps its own height and is centered
                    // vertically: a 40 px glow in a 24 px bar starts at y = -8.
                    g.SetClip(fillRect);
                    int gH = bmpGlow.Height;
                    int gY = (height - gH) / 2;
                    g.DrawImage(bmpGlow, new Rectangle(0, gY, width, gH));
                }
                finally
                {
                    // Restoring the clip keeps the later layers from being limited to the glow's
                    // rectangle.
                    g.Clip = oldClip;
                }
            }

            if (bmpFill != null && fillWidth > 0)
            {
                // The whole source image is stretched into the filled width, not cropped.
                g.DrawImage(bmpFill, new Rectangle(0, 0, fillWidth, height), new Rectangle(0, 0, bmpFill.Width, bmpFill.Height), GraphicsUnit.Pixel);
            }
            else if (fillWidth > 0)
            {
                using (Brush fallback = new SolidBrush(Color.CornflowerBlue))
                    g.FillRectangle(fallback, fillRect);
            }

            // 3. Draw Lightning inside Fill
            if (bmpLightning != null && fillWidth > 0)
            {
                Region oldClip = g.Clip;
                try
                {
                    g.SetClip(fillRect);
                    using (TextureBrush lightningBrush = new TextureBrush(bmpLightning, WrapMode.Tile))
                    {
                        Matrix m = lightningBrush.Transform;
                        // Translating the tiled brush by the offset shifts the pattern right on
                        // each frame.
                        m.Translate(lightningOffset, 0);
                        lightningBrush.Transform = m;
                        g.FillRectangle(lightningBrush, fillRect);
                    }
                }
                finally
                {
                    g.Clip = oldClip;
                }
            }
        }
    }
}
