/*
 * Manages dynamic vertex buffers for per-frame vertex uploads. VertexBufferStream appends each
 * draw's vertices right after the previous ones in one buffer, writing with NoOverwrite while data
 * fits and wrapping to the start with Discard when it does not, then binds the stream at the
 * written offset and draws from the current index buffer. DynamicVertexBufferChain holds several
 * equally sized buffers and hands them out in turn through Current and Swap.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.VolumetricSmoke
{
    internal class VertexBufferStream : IDisposable
    {
        public readonly DynamicVertexBuffer Buffer;

        // current vertex offset
        private int offsetInBytes;

        // amount elements in buffer
        private int capacity;

        public VertexBufferStream(GraphicsDevice graphicsDevice, Type vertexType, int elementCount, BufferUsage usage)
        {
            this.capacity = elementCount;
            this.Buffer = new DynamicVertexBuffer(graphicsDevice, vertexType, elementCount, usage);
        }

        public void DrawIndexedPrimitives<T>(int vertexStream, PrimitiveType primitiveType, T[] data,
            int offsetVertex, int elementCount,
            int startIndex, int primitiveCount) where T : struct
        {
            // Marshal.SizeOf gives the byte size of T, used as the vertex stride; BillboardBatch's
            // Vertex of a Vector3 and two floats gives 20 bytes, so 8 vertices take 160 bytes.
            int typeSize = Marshal.SizeOf(typeof (T));
            int bytesOffsetToEnd = offsetInBytes + typeSize*elementCount;
            // Wrap-around: in a 1000-byte buffer at offset 900, a 160-byte write would end at
            // 1060, so writing restarts at 0 and ends at 160.
            if (bytesOffsetToEnd > Buffer.SizeInBytes)
            {
                offsetInBytes = 0;
                bytesOffsetToEnd = typeSize*elementCount;
            }

            // Binding at the write offset makes the first written vertex index 0 of the draw,
            // which is why the base vertex passed below is 0.
            Buffer.GraphicsDevice.Vertices[vertexStream].SetSource(Buffer, offsetInBytes, typeSize);
            // Writing at offset 0 uses Discard so the driver can supply fresh memory while the GPU
            // may still read the old contents; other writes use NoOverwrite, promising not to
            // touch regions written earlier.
            Buffer.SetData(
                offsetInBytes,
                data,
                offsetVertex,
                elementCount,
                typeSize,
                offsetInBytes == 0 ? SetDataOptions.Discard : SetDataOptions.NoOverwrite);

            // Indices are read from the index buffer already set on the device, starting at
            // startIndex, and must stay below elementCount.
            Buffer.GraphicsDevice.DrawIndexedPrimitives(
                primitiveType,
                0,
                0,
                elementCount,
                startIndex,
                primitiveCount);

            // The next call appends after this data unless it has to wrap.
            offsetInBytes = bytesOffsetToEnd;
        }

        public void Dispose()
        {
            Buffer.Dispose();
        }
    }

    /// <summary>
    /// A sequential collection of dynamic vertex buffers.  When one
    /// buffer is complete (from rendering with DiscardContents or
    /// NoOverwrite), we can swap to use the next buffer.  This way,
    /// the card driver has more freedom to reorder the operations.
    /// </summary>
    internal class DynamicVertexBufferChain : IDisposable
    {
        private List<DynamicVertexBuffer> chain;
        private int currentIndex;

        /// <summary>
        /// Every buffer gets the same vertex type, size and usage; with numberBuffers of 0 the list
        /// is empty and reading Current throws.
        /// </summary>
        public DynamicVertexBufferChain(int numberBuffers, GraphicsDevice graphicsDevice, Type vertexType,
            int elementCount, BufferUsage usage)
        {
            this.chain = new List<DynamicVertexBuffer>(numberBuffers);
            for (int i = 0; i < numberBuffers; i++)
                chain.Add(new DynamicVertexBuffer(graphicsDevice, vertexType, elementCount, usage));
        }

        public DynamicVertexBuffer Current
        {
            get { return chain[currentIndex]; }
        }

        /// <summary>
        /// Swap the current buffer
        /// </summary>
        public void Swap()
        {
            // Round robin: with three buffers the index runs 0, 1, 2, then back to 0.
            if (++currentIndex >= chain.Count) currentIndex = 0;
        }

        public void Dispose()
        {
            for (int i = 0; i < chain.Count; i++)
                chain[i].Dispose();
        }
    }
}
