// Stand-in for XNA Framework 3.1: vertex and index buffers and vertex formats, which hold no data.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class VertexBuffer : GraphicsResource
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
            : base(graphicsDevice)
        {
            this.SizeInBytes = Marshal.SizeOf(vertexType) * elementCount;
        }

        public int SizeInBytes { get; private set; }

        /// <summary>
        /// Stores nothing in this stub; XNA copies the array into the buffer.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }
    }

    public class DynamicVertexBuffer : VertexBuffer
    {
        public DynamicVertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
            : base(graphicsDevice, vertexType, elementCount, usage)
        {
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount, SetDataOptions options) where T : struct
        {
        }

        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride, SetDataOptions options) where T : struct
        {
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
            : base(graphicsDevice)
        {
        }

        /// <summary>
        /// Holds no indices in this stub, unlike XNA, which copies the array into the index buffer.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }
    }

    public class DynamicIndexBuffer : IndexBuffer
    {
        public DynamicIndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
            : base(graphicsDevice, indexType, elementCount, usage)
        {
        }
    }

    public struct VertexElement
    {
        /// <summary>
        /// Only the stream, offset and format are kept here; XNA also keeps the method, usage and
        /// usage index.
        /// </summary>
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            this.Stream = stream;
            this.Offset = offset;
            this.VertexElementFormat = elementFormat;
        }

        public short Stream { get; }

        public short Offset { get; }

        public VertexElementFormat VertexElementFormat { get; }
    }

    public class VertexDeclaration : GraphicsResource
    {
        private readonly VertexElement[] elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
            : base(graphicsDevice)
        {
            this.elements = (VertexElement[])elements.Clone();
        }

        public int GetVertexStrideSize(int stream)
        {
            int size = 0;
            foreach (var element in this.elements)
            {
                if (element.Stream == stream)
                {
                    size = Math.Max(size, element.Offset + SizeOf(element.VertexElementFormat));
                }
            }
            return size;
        }

        /// <summary>
        /// Formats other than Vector2 and Vector3 count as 4 bytes here, unlike XNA, where for
        /// example Vector4 takes 16.
        /// </summary>
        private static int SizeOf(VertexElementFormat format)
        {
            switch (format)
            {
                case VertexElementFormat.Vector2:
                    return 8;
                case VertexElementFormat.Vector3:
                    return 12;
                default:
                    return 4;
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
        };

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            this.Position = position;
            this.TextureCoordinate = textureCoordinate;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
        };
    }
}
