// plain stand-in for Windows Mobile's Direct3D Mobile (Microsoft.WindowsMobile.DirectX.Direct3D):
// a device that draws with System.Drawing into the window it is given
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.DirectX.Direct3D
{
    public enum DeviceType { Default }

    [Flags]
    public enum CreateFlags { None, MultiThreaded }

    public enum Format { }

    public enum SwapEffect { Discard }

    public enum DepthFormat { D24S8 }

    public enum Pool { SystemMemory }

    public enum Cull { None, CounterClockwise }

    public enum LightType { Directional }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2 }

    [Flags]
    public enum DrawTextFormat { WordBreak = 0x10 }

    [Flags]
    public enum VertexFormats { Position = 2, Diffuse = 0x40 }

    public enum PrimitiveType { TriangleList = 4 }

    public enum ResultCode { DeviceLost = 1, DeviceNotReset }

    /// <summary>
    /// Thrown by Present and Reset while the device is lost.
    /// </summary>
    public class DeviceLostException : DirectXException
    {
    }

    public class PresentParameters
    {
        public Format BackBufferFormat;
        public int BackBufferWidth, BackBufferHeight;
        public bool Windowed, EnableAutoDepthStencil;
        public SwapEffect SwapEffect;
        public DepthFormat AutoDepthStencilFormat;
    }

    public class DisplayMode
    {
        public Format Format;
        public int Width, Height;
    }

    /// <summary>
    /// The display adapters: here only the screen's.
    /// </summary>
    public static class Manager
    {
        public static readonly AdapterListCollection Adapters = new AdapterListCollection();
    }

    public class AdapterListCollection
    {
        public AdapterInformation Default { get { return new AdapterInformation(); } }
    }

    public class AdapterInformation
    {
        public DisplayMode CurrentDisplayMode
        {
            get { return new DisplayMode { Width = Screen.PrimaryScreen.Bounds.Width, Height = Screen.PrimaryScreen.Bounds.Height }; }
        }
    }

    public class RenderStateManager
    {
        public Cull CullMode;
        public bool Lighting, AlphaBlendEnable, ZBufferEnable, SpecularEnable;
        public Color Ambient;
    }

    public class Transforms
    {
        public Matrix World = Matrix.Identity, View = Matrix.Identity, Projection = Matrix.Identity;
    }

    public class Light
    {
        public Color Diffuse, Specular;
        public LightType Type;
        public Vector3 Direction;
        public bool Enabled;

        public void Update()
        {
        }
    }

    public struct Material
    {
        public Color Diffuse, Specular;
        public float SpecularSharpness;
    }

    /// <summary>
    /// Renders into the client area of a control through a back buffer. It is lost while that area
    /// is empty or the control hidden, and stays lost until it is reset.
    /// </summary>
    public class Device : IDisposable
    {
        readonly Control control;
        Bitmap buffer;
        internal Graphics Graphics;
        bool lost;
        VertexBuffer stream;

        public readonly RenderStateManager RenderState = new RenderStateManager();
        public readonly Transforms Transform = new Transforms();
        public readonly Light[] Lights = Enumerable.Range(0, 8).Select(i => new Light()).ToArray();
        public Material Material;

        public event EventHandler DeviceLost, DeviceReset;

        public Device(int adapter, DeviceType deviceType, IntPtr renderWindowHandle, CreateFlags behaviorFlags, PresentParameters presentationParameters)
            : this(adapter, deviceType, Control.FromHandle(renderWindowHandle), behaviorFlags, presentationParameters)
        {
        }

        /// <summary>
        /// The adapter, device type, creation flags and presentation parameters are ignored in this
        /// stub, unlike Direct3D Mobile, which sizes the back buffer from the parameters; here the
        /// back buffer takes the control's client size.
        /// </summary>
        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters presentationParameters)
        {
            control = renderWindow;
            NewBuffer();
        }

        bool Gone
        {
            get { return control.ClientSize.Width == 0 || control.ClientSize.Height == 0 || !control.Visible; }
        }

        void NewBuffer()
        {
            Dispose();
            buffer = new Bitmap(control.ClientSize.Width, control.ClientSize.Height);
            Graphics = Graphics.FromImage(buffer);
        }

        /// <summary>
        /// Only the target is cleared in this stub; the z-buffer flag, depth and stencil values are
        /// ignored, where Direct3D Mobile clears the depth-stencil buffer too.
        /// </summary>
        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            if ((flags & ClearFlags.Target) != 0)
                Graphics.Clear(color);
        }

        /// <summary>
        /// Does nothing in this stub, while Direct3D Mobile requires drawing to lie between
        /// BeginScene and EndScene.
        /// </summary>
        public void BeginScene()
        {
        }

        public void EndScene()
        {
        }

        /// <summary>
        /// The stream number and offset are ignored; a single stream is kept and read from its
        /// start.
        /// </summary>
        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
        {
            stream = streamData;
        }

        /// <summary>
        /// Fills each triangle of the stream, blending its vertices' colours across it;
        /// no z-buffer, culling, lighting or clipping.
        /// </summary>
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            // The primitive type is ignored and every three vertices form one triangle; vertex
            // alpha is dropped and no render state is read, unlike Direct3D Mobile.
            CustomVertex.PositionColored[] vertices = (CustomVertex.PositionColored[])stream.Data;
            PointF[] points = Project(Array.ConvertAll(vertices, v => v.Position));
            Rectangle all = new Rectangle(Point.Empty, buffer.Size);
            BitmapData data = buffer.LockBits(all, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            for (int first = startVertex; first < startVertex + 3 * primitiveCount; first += 3)
            {
                PointF a = points[first], b = points[first + 1], c = points[first + 2];
                Color ca = Color.FromArgb(vertices[first].Color), cb = Color.FromArgb(vertices[first + 1].Color), cc = Color.FromArgb(vertices[first + 2].Color);
                float[] xs = { a.X, b.X, c.X }, ys = { a.Y, b.Y, c.Y };
                Rectangle box = Rectangle.Intersect(all, Rectangle.FromLTRB((int)xs.Min(), (int)ys.Min(), (int)xs.Max() + 1, (int)ys.Max() + 1));
                float area = Edge(a, b, c);
                int[] row = new int[box.Width];
                for (int y = box.Top; y < box.Bottom; y++)
                {
                    IntPtr start = data.Scan0 + y * data.Stride + box.X * 4;
                    Marshal.Copy(start, row, 0, row.Length);
                    for (int x = 0; x < row.Length; x++)
                    {
                        // the weights of a, b and c at the pixel's centre
                        PointF q = new PointF(box.X + x + 0.5f, y + 0.5f);
                        float u = Edge(b, c, q) / area, v = Edge(c, a, q) / area, w = 1 - u - v;
                        if (u >= 0 && v >= 0 && w >= 0)
                            row[x] = Color.FromArgb((int)(u * ca.R + v * cb.R + w * cc.R),
                                (int)(u * ca.G + v * cb.G + w * cc.G), (int)(u * ca.B + v * cb.B + w * cc.B)).ToArgb();
                    }
                    Marshal.Copy(row, 0, start, row.Length);
                }
            }
            buffer.UnlockBits(data);
        }

        /// <summary>
        /// Twice the signed area of the triangle a, b, q.
        /// </summary>
        static float Edge(PointF a, PointF b, PointF q)
        {
            return (b.X - a.X) * (q.Y - a.Y) - (b.Y - a.Y) * (q.X - a.X);
        }

        /// <summary>
        /// Maps points through World x View x Projection onto the back buffer.
        /// </summary>
        internal PointF[] Project(Vector3[] points)
        {
            Matrix all = Matrix.Multiply(Matrix.Multiply(Transform.World, Transform.View), Transform.Projection);
            return Array.ConvertAll(points, v =>
            {
                Vector3 p = all.TransformCoordinate(v);
                return new PointF((p.X + 1) * buffer.Width / 2, (1 - p.Y) * buffer.Height / 2);
            });
        }

        public void Present()
        {
            if (!lost && Gone)
            {
                lost = true;
                DeviceLost?.Invoke(this, EventArgs.Empty);
            }
            if (lost)
                throw new DeviceLostException();
            using (Graphics window = control.CreateGraphics())
                window.DrawImageUnscaled(buffer, 0, 0);
        }

        public bool CheckCooperativeLevel(out int result)
        {
            result = !lost ? 0 : Gone ? (int)ResultCode.DeviceLost : (int)ResultCode.DeviceNotReset;
            return result == 0;
        }

        /// <summary>
        /// The parameters are ignored here as well; the new back buffer takes the client area's
        /// current size.
        /// </summary>
        public void Reset(PresentParameters presentationParameters)
        {
            if (Gone)
                throw new DeviceLostException();
            NewBuffer();
            lost = false;
            DeviceReset?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Graphics?.Dispose();
            buffer?.Dispose();
        }
    }

    /// <summary>
    /// Draws text in a System.Drawing font on a device's back buffer.
    /// </summary>
    public class Font
    {
        readonly Device device;
        readonly System.Drawing.Font font;

        public Font(Device device, System.Drawing.Font font)
        {
            this.device = device;
            this.font = font;
        }

        public void DrawText(Sprite sprite, string text, int x, int y, Color color)
        {
            using (Brush brush = new SolidBrush(color))
                device.Graphics.DrawString(text, font, brush, x, y);
        }

        /// <summary>
        /// Of the format flags only WordBreak is read; Direct3D's alignment and clipping flags have
        /// no effect here.
        /// </summary>
        public void DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
        {
            using (Brush brush = new SolidBrush(color))
            using (StringFormat layout = new StringFormat((format & DrawTextFormat.WordBreak) != 0 ? 0 : StringFormatFlags.NoWrap))
                device.Graphics.DrawString(text, font, brush, rect, layout);
        }
    }

    public class Sprite
    {
    }

    /// <summary>
    /// The measures of one character of a text mesh, in units of the font's em height.
    /// </summary>
    public struct GlyphMetricsFloat
    {
        public float BlackBoxX, BlackBoxY, CellIncX;
    }

    /// <summary>
    /// A flat mesh: the outline of a text, filled with the device's material colour.
    /// </summary>
    public class Mesh
    {
        // the em height, in pixels, at which the outline is built before it is scaled to one unit
        const float Em = 100;
        readonly Device device;
        readonly GraphicsPath outline = new GraphicsPath();

        Mesh(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// Builds the outline of the text in the font's family and style, one unit per em, y up and
        /// the baseline at 0; no extrusion.
        /// </summary>
        public static Mesh TextFromFont(Device device, System.Drawing.Font font, string text, float deviation, float extrusion, out GlyphMetricsFloat[] glyphMetrics)
        {
            Mesh mesh = new Mesh(device);
            glyphMetrics = new GlyphMetricsFloat[text.Length];
            float x = 0;
            using (System.Drawing.Font em = new System.Drawing.Font(font.FontFamily, Em, font.Style, GraphicsUnit.Pixel))
            using (StringFormat format = new StringFormat(StringFormat.GenericTypographic))
            {
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                for (int i = 0; i < text.Length; i++)
                    using (GraphicsPath glyph = new GraphicsPath())
                    {
                        glyph.AddString(text[i].ToString(), font.FontFamily, (int)font.Style, Em, new PointF(x, 0), format);
                        RectangleF box = glyph.GetBounds();
                        glyphMetrics[i].BlackBoxX = box.Width / Em;
                        glyphMetrics[i].BlackBoxY = box.Height / Em;
                        glyphMetrics[i].CellIncX = device.Graphics.MeasureString(text[i].ToString(), em, PointF.Empty, format).Width / Em;
                        x += glyphMetrics[i].CellIncX * Em;
                        mesh.outline.AddPath(glyph, false);
                    }
            }
            float ascent = font.FontFamily.GetCellAscent(font.Style) / (float)font.FontFamily.GetEmHeight(font.Style);
            mesh.outline.Transform(new System.Drawing.Drawing2D.Matrix(1 / Em, 0, 0, -1 / Em, 0, ascent));
            return mesh;
        }

        /// <summary>
        /// Fills the outline, its points mapped through World x View x Projection, with the material's diffuse colour.
        /// </summary>
        public void DrawSubset(int attributeID)
        {
            // The attribute ID is ignored and no lighting is applied; the fill uses the diffuse
            // colour as it stands.
            PointF[] points = device.Project(Array.ConvertAll(outline.PathPoints, p => new Vector3(p.X, p.Y, 0)));
            using (GraphicsPath path = new GraphicsPath(points, outline.PathTypes))
            using (Brush brush = new SolidBrush(device.Material.Diffuse))
                device.Graphics.FillPath(brush, path);
        }
    }

    public static class CustomVertex
    {
        public struct PositionColored
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
            public Vector3 Position;
            public int Color;

            public PositionColored(Vector3 position, int color)
            {
                Position = position;
                Color = color;
            }
        }
    }

    /// <summary>
    /// Keeps an array of vertices that Lock hands out to be filled.
    /// </summary>
    public class VertexBuffer
    {
        internal readonly Array Data;

        public VertexBuffer(Type typeVertexType, int numVerts, Device device, int usage, VertexFormats vertexFormat, Pool pool)
        {
            Data = Array.CreateInstance(typeVertexType, numVerts);
        }

        public Array Lock(int offsetToLock, int flags)
        {
            return Data;
        }

        public void Unlock()
        {
        }
    }
}
