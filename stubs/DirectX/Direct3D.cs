// Stand-in for Managed DirectX 9 (Microsoft.DirectX and Microsoft.DirectX.Direct3D), a renderer and
// device that no package registry serves. It holds only what SpaceExplorer's Dr3D calls. The Device
// keeps the form it was made for; Clear fills a frame of the form's client size, Font.DrawText writes
// on that frame with GDI+ and Present shows it on the form. DrawUserPrimitives draws nothing: no 3D
// renderer is rebuilt here.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>A row-major 4x4 transform, as Direct3D lays it out.</summary>
    public struct Matrix
    {
        readonly float[,] m;

        internal Matrix(float[,] values)
        {
            m = values;
        }

        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float yScale = 1 / (float)Math.Tan(fieldOfViewY / 2);
            float q = zfarPlane / (zfarPlane - znearPlane);
            return new Matrix(new float[,] {
                { yScale / aspectRatio, 0, 0, 0 }, { 0, yScale, 0, 0 }, { 0, 0, q, 1 }, { 0, 0, -znearPlane * q, 0 } });
        }

        static Vector3 Normalize(Vector3 v)
        {
            float l = (float)Math.Sqrt(Dot(v, v));
            return new Vector3(v.X / l, v.Y / l, v.Z / l);
        }

        static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Matrix LookAtLH(Vector3 eye, Vector3 at, Vector3 up)
        {
            Vector3 z = Normalize(new Vector3(at.X - eye.X, at.Y - eye.Y, at.Z - eye.Z));
            Vector3 x = Normalize(Cross(up, z));
            Vector3 y = Cross(z, x);
            return new Matrix(new float[,] {
                { x.X, y.X, z.X, 0 }, { x.Y, y.Y, z.Y, 0 }, { x.Z, y.Z, z.Z, 0 },
                { -Dot(x, eye), -Dot(y, eye), -Dot(z, eye), 1 } });
        }
    }
}

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware = 1 }
    [Flags] public enum CreateFlags { FpuPreserve = 0x2, HardwareVertexProcessing = 0x40 }
    public enum SwapEffect { Discard = 1 }
    public enum Format { X8R8G8B8 = 22 }
    public enum DepthFormat { D16 = 80 }
    public enum MultiSampleType { TwoSamples = 2 }
    public enum Cull { Clockwise = 2 }
    public enum Blend { SourceAlpha = 5, InvSourceAlpha = 6 }
    [Flags] public enum ClearFlags { Target = 1 }
    public enum PrimitiveType { TriangleList = 4 }
    [Flags] public enum VertexFormats { Position = 0x2, Diffuse = 0x40 }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
        public Format BackBufferFormat;
        public int BackBufferHeight;
        public int BackBufferWidth;
        public DepthFormat AutoDepthStencilFormat;
        public MultiSampleType MultiSample;
        public int MultiSampleQuality;
    }

    public class Transforms
    {
        public Matrix Projection { get; set; }
        public Matrix View { get; set; }
    }

    public class RenderStates
    {
        public bool Lighting { get; set; }
        public Cull CullMode { get; set; }
        public bool SeparateAlphaBlendEnabled { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
    }

    public class Device
    {
        readonly Control window;
        internal Bitmap Frame;

        /// <summary>
        /// This stub ignores every argument except the window, while Managed DirectX builds a real
        /// device from them and throws if it cannot.
        /// </summary>
        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags,
            params PresentParameters[] presentationParameters)
        {
            window = renderWindow;
        }

        public Transforms Transform { get; } = new Transforms();
        public RenderStates RenderState { get; } = new RenderStates();
        public VertexFormats VertexFormat { get; set; }

        /// <summary>
        /// This stub ignores the flags, depth and stencil and always fills the whole frame with the
        /// colour, while Direct3D clears only the buffers the flags name.
        /// </summary>
        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            Size size = window.ClientSize;
            if (Frame == null || Frame.Size != size)
            {
                Frame?.Dispose();
                Frame = new Bitmap(Math.Max(size.Width, 1), Math.Max(size.Height, 1));
            }
            using (Graphics g = Graphics.FromImage(Frame)) { g.Clear(color); }
        }

        public void BeginScene() { }

        public void EndScene() { }

        public void DrawUserPrimitives(PrimitiveType primitiveType, int primitiveCount, object vertexStreamZeroData) { }

        public void Present()
        {
            using (Graphics g = window.CreateGraphics()) { g.DrawImageUnscaled(Frame, 0, 0); }
        }
    }

    public class Sprite { }

    public class Font
    {
        readonly Device device;
        readonly System.Drawing.Font font;

        public Font(Device device, System.Drawing.Font font)
        {
            this.device = device;
            this.font = font;
        }

        public void DrawText(Sprite sprite, string text, Point pos, Color color)
        {
            using (Graphics g = Graphics.FromImage(device.Frame))
            using (Brush brush = new SolidBrush(color)) { g.DrawString(text, font, brush, pos); }
        }
    }

    public class CustomVertex
    {
        public struct PositionColored
        {
            public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
            public float X, Y, Z;
            public int Color;

            public Vector3 Position
            {
                get { return new Vector3(X, Y, Z); }
                set { X = value.X; Y = value.Y; Z = value.Z; }
            }
        }
    }
}
