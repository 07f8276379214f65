// Stand-in for the XNA Framework 3.1: graphics device, render state, enums, colour, vertices, buffers, textures, sprites (data held for real; draws only write the frame record).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None = 0,
        AlphaBlend = 1,
        Additive = 2
    }

    public enum SpriteSortMode
    {
        Deferred = 0,
        Immediate = 1,
        Texture = 2,
        BackToFront = 3,
        FrontToBack = 4
    }

    public enum SaveStateMode
    {
        None = 0,
        SaveState = 1
    }

    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 256
    }

    public enum Blend
    {
        Zero = 1,
        One = 2,
        SourceColor = 3,
        InverseSourceColor = 4,
        SourceAlpha = 5,
        InverseSourceAlpha = 6,
        DestinationAlpha = 7,
        InverseDestinationAlpha = 8,
        DestinationColor = 9,
        InverseDestinationColor = 10,
        SourceAlphaSaturation = 11,
        BothInverseSourceAlpha = 13,
        BlendFactor = 14,
        InverseBlendFactor = 15
    }

    public enum FillMode
    {
        Point = 1,
        WireFrame = 2,
        Solid = 3
    }

    public enum CullMode
    {
        None = 1,
        CullClockwiseFace = 2,
        CullCounterClockwiseFace = 3
    }

    public enum PrimitiveType
    {
        PointList = 1,
        LineList = 2,
        LineStrip = 3,
        TriangleList = 4,
        TriangleStrip = 5,
        TriangleFan = 6
    }

    public enum BufferUsage
    {
        None = 0,
        WriteOnly = 8
    }

    public enum VertexElementFormat
    {
        Single = 0,
        Vector2 = 1,
        Vector3 = 2,
        Vector4 = 3,
        Color = 4
    }

    public enum VertexElementMethod
    {
        Default = 0
    }

    public enum VertexElementUsage
    {
        Position = 0,
        BlendWeight = 1,
        BlendIndices = 2,
        Normal = 3,
        PointSize = 4,
        TextureCoordinate = 5,
        Tangent = 6,
        Binormal = 7,
        Color = 10
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Color
    {
        private byte r;
        private byte g;
        private byte b;
        private byte a;

        public Color(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public byte R { get { return r; } set { r = value; } }
        public byte G { get { return g; } set { g = value; } }
        public byte B { get { return b; } set { b = value; } }
        public byte A { get { return a; } set { a = value; } }

        public static Color White => new Color(255, 255, 255, 255);
        public static Color Red => new Color(255, 0, 0, 255);
        public static Color Green => new Color(0, 128, 0, 255);
        public static Color Blue => new Color(0, 0, 255, 255);
        public static Color Salmon => new Color(250, 128, 114, 255);

        public override string ToString()
        {
            return "{R:" + r + " G:" + g + " B:" + b + " A:" + a + "}";
        }
    }

    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public float AspectRatio
        {
            get { return Height == 0 ? 0f : (float)Width / Height; }
        }

        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            System.Numerics.Matrix4x4 m = (world * view * projection).ToNumerics();
            System.Numerics.Vector4 v = System.Numerics.Vector4.Transform(source.ToNumerics(), m);
            if (v.W != 0f)
            {
                v /= v.W;
            }
            return new Vector3((v.X + 1f) * 0.5f * Width + X, (1f - v.Y) * 0.5f * Height + Y, v.Z);
        }
    }

    public class RenderState
    {
        public FillMode FillMode { get; set; } = FillMode.Solid;
        public CullMode CullMode { get; set; } = CullMode.CullCounterClockwiseFace;
        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public bool PointSpriteEnable { get; set; }
        public Blend SourceBlend { get; set; } = Blend.One;
        public Blend DestinationBlend { get; set; } = Blend.Zero;
        public bool DepthBufferEnable { get; set; } = true;
        public bool DepthBufferWriteEnable { get; set; } = true;
    }

    public class VertexStream
    {
        internal VertexBuffer Source;
        internal int OffsetInBytes;
        internal int VertexStride;

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            Source = vb;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }

    public class VertexStreamCollection
    {
        private readonly VertexStream[] streams = { new VertexStream(), new VertexStream(), new VertexStream(), new VertexStream() };

        public VertexStream this[int index]
        {
            get { return streams[index]; }
        }
    }

    public class GraphicsDevice
    {
        public GraphicsDevice()
        {
            RenderState = new RenderState();
            Vertices = new VertexStreamCollection();
        }

        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStreamCollection Vertices { get; private set; }
        public IndexBuffer Indices { get; set; }

        /// <summary>
        /// Does nothing here, whereas XNA fills the render target with the colour.
        /// </summary>
        public void Clear(Color color)
        {
        }

        /// <summary>
        /// Only writes the primitive type and count to the frame record, and the vertices and
        /// offset are not read, whereas XNA draws them.
        /// </summary>
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            FrameLog.Add("primitives " + primitiveType + " " + primitiveCount);
        }

        /// <summary>
        /// Like DrawUserPrimitives, this records the type and count only, and the buffers, index
        /// range and base vertex set on the device are never read, whereas XNA draws the indexed
        /// primitives.
        /// </summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
            FrameLog.Add("primitives " + primitiveType + " " + primitiveCount);
        }
    }

    public abstract class GraphicsResource : IDisposable
    {
        public string Name { get; set; }
        internal GraphicsDevice GraphicsDevice;

        // Nothing is held on a device here, so there is nothing to release.
        public void Dispose()
        {
        }
    }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        public short Stream { get; set; }
        public short Offset { get; set; }
        public VertexElementFormat VertexElementFormat { get; set; }
        public VertexElementMethod VertexElementMethod { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }
        public byte UsageIndex { get; set; }
    }

    public class VertexDeclaration : GraphicsResource
    {
        internal readonly VertexElement[] Elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            GraphicsDevice = graphicsDevice;
            Elements = (VertexElement[])elements.Clone();
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0)
        };
    }

    internal static class RawData
    {
        // Copies an array of blittable structs into bytes, or bytes back into such an array.
        internal static byte[] ToBytes<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[size * elementCount];
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(handle.AddrOfPinnedObject() + size * startIndex, bytes, 0, bytes.Length);
            }
            finally
            {
                handle.Free();
            }
            return bytes;
        }

        internal static void FromBytes<T>(byte[] bytes, int byteOffset, T[] data, int startIndex, int elementCount) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            int count = Math.Min(elementCount, (bytes.Length - byteOffset) / size);
            if (count <= 0)
            {
                return;
            }
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(bytes, byteOffset, handle.AddrOfPinnedObject() + size * startIndex, count * size);
            }
            finally
            {
                handle.Free();
            }
        }
    }

    public class VertexBuffer : GraphicsResource
    {
        internal byte[] Data;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice;
            Data = new byte[sizeInBytes];
        }

        public void SetData<T>(T[] data) where T : struct
        {
            byte[] bytes = RawData.ToBytes(data, 0, data.Length);
            Buffer.BlockCopy(bytes, 0, Data, 0, Math.Min(bytes.Length, Data.Length));
        }

        public void GetData<T>(T[] data) where T : struct
        {
            RawData.FromBytes(Data, 0, data, 0, data.Length);
        }

        // Reads elementCount elements from offsetInBytes on; vertexStride (the distance between two elements) is the size of T here.
        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct
        {
            RawData.FromBytes(Data, offsetInBytes, data, startIndex, elementCount);
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        internal byte[] Data;

        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice;
            IndexElementSize = Marshal.SizeOf(indexType);
            Data = new byte[IndexElementSize * elementCount];
        }

        internal int IndexElementSize { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            byte[] bytes = RawData.ToBytes(data, 0, data.Length);
            Buffer.BlockCopy(bytes, 0, Data, 0, Math.Min(bytes.Length, Data.Length));
        }

        public void GetData<T>(T[] data) where T : struct
        {
            RawData.FromBytes(Data, 0, data, 0, data.Length);
        }
    }

    public abstract class Texture : GraphicsResource
    {
    }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        internal Texture2D(GraphicsDevice graphicsDevice, int width, int height, Color fill)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = fill;
            }
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            Rectangle r = rect ?? new Rectangle(0, 0, Width, Height);
            if (level != 0 || r.X < 0 || r.Y < 0 || r.X + r.Width > Width || r.Y + r.Height > Height || elementCount > r.Width * r.Height)
            {
                throw new ArgumentException("The rectangle or element count does not fit the texture.");
            }
            Color[] region = new Color[r.Width * r.Height];
            for (int y = 0; y < r.Height; y++)
            {
                Array.Copy(pixels, (r.Y + y) * Width + r.X, region, y * r.Width, r.Width);
            }
            RawData.FromBytes(RawData.ToBytes(region, 0, elementCount), 0, data, startIndex, elementCount);
        }
    }

    public class TextureCube : Texture
    {
        internal TextureCube(GraphicsDevice graphicsDevice, int size)
        {
            GraphicsDevice = graphicsDevice;
            Size = size;
        }

        internal int Size;
    }

    public class SpriteFont
    {
        private readonly float characterWidth;

        internal SpriteFont(float characterWidth, int lineSpacing)
        {
            this.characterWidth = characterWidth;
            LineSpacing = lineSpacing;
        }

        public int LineSpacing { get; private set; }

        /// <summary>
        /// Every character counts as the same width in this stub, unlike XNA, which adds up each
        /// glyph's own width and spacing. The height is the line count times LineSpacing, so two
        /// lines of two characters, with width 8 and spacing 20, measure 16 by 40.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.TrimEnd('\r').Length);
            }
            return new Vector2(longest * characterWidth, lines.Length * LineSpacing);
        }
    }

    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }

        /// <summary>
        /// Begin and End keep no state here, and Draw does not check that Begin was called. XNA
        /// throws on a Draw outside Begin and End, and renders the batch as the sort mode directs.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void End()
        {
        }

        private static void AddSprite(Texture2D texture, float x, float y, float width, float height)
        {
            FrameLog.Add("sprite " + (texture.Name ?? "(unnamed)") + " " + FrameLog.Num(x) + " " + FrameLog.Num(y) + " " + FrameLog.Num(width) + " " + FrameLog.Num(height));
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            AddSprite(texture, position.X, position.Y, texture.Width, texture.Height);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            AddSprite(texture, destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width, destinationRectangle.Height);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
            AddSprite(texture, destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width, destinationRectangle.Height);
        }

        /// <summary>
        /// Only the destination rectangle is recorded, and the source rectangle, colour, rotation,
        /// origin, flips and depth leave no trace, whereas XNA applies them when drawing.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            AddSprite(texture, destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width, destinationRectangle.Height);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            FrameLog.Add("text \"" + text + "\" " + FrameLog.Num(position.X) + " " + FrameLog.Num(position.Y));
        }

        /// <summary>
        /// Rotation, origin, scale, flips and depth are dropped, so the record shows the same line
        /// as the plain overload, whereas XNA draws the text transformed.
        /// </summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            DrawString(spriteFont, text, position, color);
        }
    }
}
