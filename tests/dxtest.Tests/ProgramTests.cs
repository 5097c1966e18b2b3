using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dxtest.Tests
{
    /// <summary>
    /// Runs dxtest's screens as Program.Main runs them and ends them as a user does.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Runs Main with the arguments; every 1.5 s a timer takes the next step on the open form of type T.
        /// </summary>
        static void RunMain<T>(string[] args, params Action<T>[] steps) where T : Form
        {
            int step = 0;
            using (Timer timer = new Timer { Interval = 1500 })
            {
                timer.Tick += (sender, e) =>
                {
                    if (step < steps.Length)
                        steps[step++](Application.OpenForms.OfType<T>().First());
                };
                timer.Start();
                typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
            }
            Assert.Equal(steps.Length, step);
        }

        static object Field(Form form, string name)
        {
            return form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// What the form's client area shows on the screen.
        /// </summary>
        static Bitmap Capture(Form form)
        {
            Rectangle area = form.RectangleToScreen(form.ClientRectangle);
            Bitmap shot = new Bitmap(area.Width, area.Height);
            using (Graphics g = Graphics.FromImage(shot))
                g.CopyFromScreen(area.Location, Point.Empty, area.Size);
            return shot;
        }

        static int Count(Bitmap shot, Func<Color, bool> match)
        {
            int n = 0;
            for (int x = 0; x < shot.Width; x++)
                for (int y = 0; y < shot.Height; y++)
                    if (match(shot.GetPixel(x, y)))
                        n++;
            return n;
        }

        [Fact]
        public void Form1ShowsTheFrameRateUntilTapped()
        {
            Form1 form = null;
            string message = null;
            Bitmap shot = null;
            RunMain<Form1>(new string[0], f =>
            {
                form = f;
                message = (string)Field(f, "_frameratemsg");
                shot = Capture(f);
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { EventArgs.Empty });
            });
            Assert.Matches("^D3dm, 100 triangles\\s+FPS: [1-9][0-9]*$", message);
            // the white text, and the triangles' colours beside it
            Assert.InRange(Count(shot, c => c.R > 128 && c.R == c.G && c.G == c.B), 100, 2000);
            Assert.InRange(Count(shot, c => c.R != c.G || c.G != c.B), 1000, shot.Width * shot.Height / 2);
            Assert.True(form.IsDisposed);
        }
    }
}
