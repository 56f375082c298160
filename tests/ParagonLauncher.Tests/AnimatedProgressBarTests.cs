/*
 * Tests AnimatedProgressBar by drawing it into a bitmap and reading its middle row; Pump lets it
 * animate first, and FillWidth measures the fill as the pixels unlike the background.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ParagonLauncher.Tests
{
    public class AnimatedProgressBarTests
    {
        // Colours of the placeholder images in src/Resources.
        private static readonly Color BgColor = Color.FromArgb(20, 24, 64);
        private static readonly Color FillColor = Color.FromArgb(40, 200, 80);

        /// <summary>
        /// Runs DoEvents for the given time so queued messages such as timer ticks are handled on
        /// this thread.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        private static Color[] MiddleRow(AnimatedProgressBar bar)
        {
            using (Bitmap bmp = new Bitmap(bar.Width, bar.Height))
            {
                bar.DrawToBitmap(bmp, bar.ClientRectangle);
                Color[] row = new Color[bar.Width];
                for (int x = 0; x < row.Length; x++)
                    row[x] = bmp.GetPixel(x, bar.Height / 2);
                return row;
            }
        }

        /// <summary>
        /// Allows up to 16 per channel, so (30, 24, 70) still counts as the background (20, 24,
        /// 64).
        /// </summary>
        private static bool Near(Color a, Color b)
        {
            return Math.Abs(a.R - b.R) <= 16 && Math.Abs(a.G - b.G) <= 16 && Math.Abs(a.B - b.B) <= 16;
        }

        private static int FillWidth(Color[] row)
        {
            // Counts every non-background pixel, not just a run from the left edge.
            return Array.FindAll(row, c => !Near(c, BgColor)).Length;
        }

        [Fact]
        public void ValueIsClampedToMinimumAndMaximum()
        {
            using (AnimatedProgressBar bar = new AnimatedProgressBar { Minimum = 10, Maximum = 50 })
            {
                bar.Value = 80;
                Assert.Equal(50, bar.Value);
                bar.Value = -5;
                Assert.Equal(10, bar.Value);
            }
        }

        [Fact]
        public void PaintsWithTheProjectImages()
        {
            using (AnimatedProgressBar bar = new AnimatedProgressBar { Value = 50 })
            {
                Pump(2000);
                Color[] row = MiddleRow(bar);
                // About 100 filled pixels are expected at Value 50, so column 150 must still show
                // background.
                Assert.True(Near(row[150], BgColor), "background: " + row[150]);
                Assert.InRange(FillWidth(row), 98, 102);
                // Only part of the fill has to match FillColor, leaving room for other drawing
                // inside it.
                Assert.InRange(Array.FindAll(row, c => Near(c, FillColor)).Length, 75, 100);
            }
        }

        [Fact]
        public void FillEasesTowardValueAndLightningScrolls()
        {
            using (AnimatedProgressBar bar = new AnimatedProgressBar { Value = 75 })
            {
                // Before any messages are pumped the fill is empty, so the bar eases toward Value
                // rather than jumping.
                Assert.Equal(0, FillWidth(MiddleRow(bar)));
                Pump(2000);
                Color[] before = MiddleRow(bar);
                Assert.InRange(FillWidth(before), 148, 152);
                Pump(100);
                // The fill has settled by now, so a changed row shows drawing that keeps moving.
                Assert.NotEqual(before, MiddleRow(bar));
            }
        }

        [Fact]
        public void NothingIsFilledWhenMaximumIsNotAboveMinimum()
        {
            // Maximum below Minimum leaves no range to fill.
            using (AnimatedProgressBar bar = new AnimatedProgressBar { Minimum = 60, Maximum = 40, Value = 50 })
            {
                Pump(500);
                Assert.Equal(0, FillWidth(MiddleRow(bar)));
            }
        }
    }
}
