/*
 * Puts one AnimatedProgressBar on a small form and feeds it the command-line arguments as
 * integers; the closure and the timer share the counter next, and ticks after the last argument
 * change nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ParagonLauncher;

namespace ProgressDemo
{
    static class Program
    {
        // Shows one AnimatedProgressBar and sets its Value to each number given, one a second.
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Form form = new Form { Text = "ProgressDemo", ClientSize = new Size(320, 64) };
            AnimatedProgressBar bar = new AnimatedProgressBar { Location = new Point(20, 20), Width = 280 };
            form.Controls.Add(bar);

            int next = 0;
            EventHandler step = (sender, e) =>
            {
                if (next < args.Length) bar.Value = int.Parse(args[next++]);
            };
            // Applies the first value immediately instead of waiting a second for the first tick.
            step(null, EventArgs.Empty);
            Timer timer = new Timer { Interval = 1000 };
            timer.Tick += step;
            timer.Start();

            Application.Run(form);
        }
    }
}
