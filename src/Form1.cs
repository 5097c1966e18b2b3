/*
 * Draws 100 random triangles, each with red, green and blue corners, spinning about the Y axis in
 * a full-screen Direct3D Mobile device, with a frame-rate message on top. The constructor sets
 * everything up and then runs its own loop of Render and DoEvents until a click sets _end. After
 * the loop it disposes the device and closes the form, all before the constructor returns.
 * InitGraphics must come before Render, because it creates the device, the buffer list and the
 * font. If device creation throws DirectXException, a message box is shown and setup carries on.
 */
using System;



using Microsoft.WindowsMobile.DirectX;

using Microsoft.WindowsMobile.DirectX.Direct3D;



using System.Collections.Generic;

using System.Windows.Forms;

using System.Drawing;



namespace dxtest

{

    public partial class Form1 : Form

    {

        private Microsoft.WindowsMobile.DirectX.Direct3D.Device dx_device = null;

        Microsoft.WindowsMobile.DirectX.Direct3D.VertexBuffer _vb;



        /// <summary>
        /// One three-vertex buffer per triangle. The list is filled once in InitGraphics and drawn
        /// in order on every frame.
        /// </summary>
        List<Microsoft.WindowsMobile.DirectX.Direct3D.VertexBuffer> _vbList;



        /// <summary>
        /// Set only by Form1_Click. The constructor loop checks it once per frame.
        /// </summary>
        bool _end = false;

        int _frames = 0;

        string _frameratemsg = "";

        /// <summary>
        /// Starts at 0, so the first CalculateFrameRate call measures from tick 0 and usually
        /// reports at once with a count of 1.
        /// </summary>
        int _lastTickCount;

        /// <summary>
        /// Used only to build _fpsD3D.
        /// </summary>
        private System.Drawing.Font _fpsWin;

        private Microsoft.WindowsMobile.DirectX.Direct3D.Font _fpsD3D;

        Sprite fpsSprite = null;



        public Form1()

        {

            InitializeComponent();



            InitGraphics();



            this.Show();

            while (!_end)

            {

                Render();



                // Lets the Click event reach Form1_Click; without it _end would never change and
                // the loop would not end.
                Application.DoEvents();

            }

            dx_device.Dispose();



            this.Close();

        }



        /// <summary>

        /// Called to initialize the device, etc.

        /// </summary>

        public void InitGraphics()

        {

            try

            {

                // The back buffer copies the current display mode's size and format, so it covers
                // the whole screen.
                DisplayMode mode = Manager.Adapters.Default.CurrentDisplayMode;



                PresentParameters pres = new PresentParameters();

                pres.BackBufferFormat = mode.Format;

                pres.BackBufferWidth = mode.Width;

                pres.BackBufferHeight = mode.Height;

                pres.Windowed = false; 

                pres.SwapEffect = SwapEffect.Discard;



                dx_device = new Microsoft.WindowsMobile.DirectX.Direct3D.Device(0, Microsoft.WindowsMobile.DirectX.Direct3D.DeviceType.Default,

                this.Handle, CreateFlags.MultiThreaded, pres);



                // With culling off, each triangle stays visible from both sides as it turns. With
                // lighting off, the vertex colours are drawn as they are.
                dx_device.RenderState.CullMode = Cull.None;

                dx_device.RenderState.Lighting = false;

                dx_device.RenderState.AlphaBlendEnable = true;



            }

            catch (DirectXException DXE)

            {

                MessageBox.Show("init error: " + DXE.Message);

            }



            // make our vertex buffers.

            _vbList = new List<Microsoft.WindowsMobile.DirectX.Direct3D.VertexBuffer>();

            Random RNG = new Random();



            // Every coordinate comes from NextDouble in [0,1), so all triangles start inside the
            // unit cube at the origin.
            for (int i = 0; i < 100; i++)

            {

                _vbList.Add(createRGBTriangleBuff(

                   dx_device,

                    new Vector3((float)RNG.NextDouble(), (float)RNG.NextDouble(), (float)RNG.NextDouble()),

                    new Vector3((float)RNG.NextDouble(), (float)RNG.NextDouble(), (float)RNG.NextDouble()),

                    new Vector3((float)RNG.NextDouble(), (float)RNG.NextDouble(), (float)RNG.NextDouble())));

            }



            // setup fonts

            _fpsWin = new System.Drawing.Font(FontFamily.GenericMonospace, 10.0f, FontStyle.Regular);

            _fpsD3D = new Microsoft.WindowsMobile.DirectX.Direct3D.Font(dx_device, _fpsWin);

        }



        /// <summary>

        /// Called to draw frame

        /// </summary>

        protected void Render()

        {

            CalculateFrameRate();



            dx_device.BeginScene();





            // Only the colour target is cleared, since no depth buffer was requested.
            dx_device.Clear(ClearFlags.Target, Color.Black, 1.0f, 0);



            SetupMatrices();



            foreach (VertexBuffer vb in _vbList)

            {

                dx_device.SetStreamSource(0, vb, 0);

                // Draws one triangle from vertex 0 of the buffer bound on stream 0, so 100 buffers
                // give 100 draw calls.
                dx_device.DrawPrimitives(PrimitiveType.TriangleList, 0, 1);

            }



            // A null sprite makes the font draw directly, at pixel (80, 80).
            _fpsD3D.DrawText(null,

               _frameratemsg,

               80,

               80,

               Color.White);



            dx_device.EndScene();

            dx_device.Present();

        }



        /// <summary>

        /// This is responsible for setting up

        /// the world, view, and projections.

        /// </summary>

        public void SetupMatrices()

        {

            // The angle is in radians, so one full turn takes about 2π × 500 ≈ 3142 ms.
            float theta = System.Environment.TickCount / 500.0f;



            dx_device.Transform.World = Matrix.RotationY(theta);



            dx_device.Transform.View = Matrix.LookAtLH(new Vector3(0.0f, 0.5f, -3.0f),

                         new Vector3(0.0f, 0.5f, 0.0f), new Vector3(0.0f, 1.0f, 0.0f));





            // 45° field of view, aspect 1, near plane 1, far plane 5. The camera sits 3 units from
            // the origin, which keeps the small cube of triangles inside this depth range.
            dx_device.Transform.Projection = Matrix.PerspectiveFovLH((float)(Math.PI / 4.0),

                                      1, 1, 5);

        }



        /// <summary>

        /// Factory function to create an RGBTriangle, or rather a vertexbuffer

        /// that will render an RGBtriangle.

        /// </summary>

        public VertexBuffer createRGBTriangleBuff(Device device, Vector3 bod1, Vector3 bod2, Vector3 bod3)

        {

            VertexBuffer vb = new VertexBuffer(typeof(CustomVertex.PositionColored), 3,

                          device, 0, CustomVertex.PositionColored.Format, Pool.SystemMemory);

            // Lock(0, 0) locks the whole buffer. Unlock must follow before the buffer is drawn.
            CustomVertex.PositionColored[] verts = (CustomVertex.PositionColored[])vb.Lock(0, 0);



            // work our way clockwise

            int cnt = 0;

            // Each corner gets its own colour, and these are blended across the face.
            verts[cnt++] = new CustomVertex.PositionColored(bod1, Color.Red.ToArgb());

            verts[cnt++] = new CustomVertex.PositionColored(bod2, Color.Green.ToArgb());

            verts[cnt++] = new CustomVertex.PositionColored(bod3, Color.Blue.ToArgb());



            // finish lock.

            vb.Unlock();



            // return the vb - will be stored in a list for each triangle

            return vb;



        }





        private void Form1_Click(object sender, EventArgs e)

        {

            _end = true;

        }



        /// <summary>

        /// Frame rate

        /// </summary>

        protected void CalculateFrameRate()

        {

            _frames++;



            int tickNow = System.Environment.TickCount;

            int deltaTicks = tickNow - _lastTickCount;



            // Because the test is strictly greater than 1000, the count covers slightly more than
            // one second.
            if (deltaTicks > 1000)

            {

                int fps = _frames;

                _frames = 0;

                _frameratemsg = "D3dm, 100 triangles" + Environment.NewLine + "FPS: " + fps.ToString();

                _lastTickCount = tickNow;

            }

        }



    }

}
