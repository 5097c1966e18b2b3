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
            Exception error = null;
            // A Windows Forms timer ticks on the UI thread, so the steps run inside Main's message
            // loop, and Main returns only once the form closes, which the last step has to bring
            // about.
            using (Timer timer = new Timer { Interval = 1500 })
            {
                timer.Tick += (sender, e) =>
                {
                    // an exception escaping the tick would open Mono's error dialog and hang the test
                    try
                    {
                        // Ticks after the last step do nothing, and if Main returns before every
                        // step has run, the count check below fails.
                        if (step < steps.Length)
                            steps[step++](Application.OpenForms.OfType<T>().First());
                    }
                    catch (Exception exception)
                    {
                        error = exception;
                    }
                };
                timer.Start();
                // Blocks until the program's message loop ends, and an exception from Main comes
                // out wrapped in TargetInvocationException.
                typeof(Form1).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            Assert.Null(error);
            Assert.Equal(steps.Length, step);
        }

        static object Field(Form form, string name)
        {
            // A wrong name makes GetField return null, so GetValue throws, and inside a step that
            // exception ends up in error.
            return form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// What the form's client area shows on the screen.
        /// </summary>
        static Bitmap Capture(Form form)
        {
            // This copies the screen itself, so the form must be shown and uncovered when it runs.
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
                // OnClick is protected, hence the reflection, and the tap closes Form1, which ends
                // Main.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { EventArgs.Empty });
            });
            Assert.Matches("^D3dm, 100 triangles\\s+FPS: [1-9][0-9]*$", message);
            // the white text, and the triangles' colours beside it
            Assert.InRange(Count(shot, c => c.R > 128 && c.G > 128 && c.B > 128), 100, 2000);
            Assert.InRange(Count(shot, c => c.R != c.G || c.G != c.B), 1000, shot.Width * shot.Height / 2);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void FontsShowsTheFrameRateAndTurningTextWhileFocused()
        {
            string message = null;
            SizeF bounds = SizeF.Empty;
            Bitmap shot = null;
            int[] frames = new int[2];
            int[] ticks = new int[2];
            using (Form other = new Form())
                RunMain<form2>(new[] { "fonts" }, f =>
                {
                    message = (string)Field(f, "frameratemsg");
                    bounds = (SizeF)Field(f, "meshBounds");
                    shot = Capture(f);
                    // This comes after Capture because the other window takes the focus and may
                    // cover the form.
                    other.Show();
                }, f => frames[0] = (int)Field(f, "frames"), f =>
                {
                    // The two frame counts are read 1.5 s apart, so equal values mean no frame was
                    // drawn meanwhile.
                    frames[1] = (int)Field(f, "frames");
                    ticks[0] = (int)Field(f, "lastTickCount");
                    f.Focus();
                }, f =>
                {
                    ticks[1] = (int)Field(f, "lastTickCount");
                    f.Close();
                });
            Assert.Matches("^Frames per second: [1-9][0-9]*$", message);
            Assert.True(bounds.Width > bounds.Height && bounds.Height > 0);
            // the maroon frame rate and the blue text
            Assert.InRange(Count(shot, c => c.R > 100 && c.G < 40 && c.B < 40), 100, 5000);
            Assert.InRange(Count(shot, c => c.B > 200 && c.R < 40 && c.G < 40), 100, 10000);
            // the loop stopped once the other window took the focus
            Assert.Equal(frames[0], frames[1]);
            // and started again once it had the focus back
            Assert.NotEqual(ticks[0], ticks[1]);
        }

        [Fact]
        public void FontsRecoversALostDevice()
        {
            object[] fonts = new object[2];
            bool[] lost = new bool[2];
            int[] ticks = new int[2];
            RunMain<form2>(new[] { "fonts" }, f =>
            {
                fonts[0] = Field(f, "frameRateD3DFont");
                // Mono keeps a least window size, so the client area is hidden rather than collapsed
                f.Hide();
            }, f =>
            {
                lost[0] = (bool)Field(f, "deviceLost");
                ticks[0] = (int)Field(f, "lastTickCount");
                f.Show();
            }, f =>
            {
                lost[1] = (bool)Field(f, "deviceLost");
                ticks[1] = (int)Field(f, "lastTickCount");
                fonts[1] = Field(f, "frameRateD3DFont");
                f.Close();
            });
            Assert.True(lost[0]);
            // reset, SetupDevice made its objects anew and the frame rate is counted again
            Assert.False(lost[1]);
            Assert.NotSame(fonts[0], fonts[1]);
            Assert.NotEqual(ticks[0], ticks[1]);
        }
    }
}
