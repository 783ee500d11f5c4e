/*
 * Renders a pool of spark strokes as textured triangle strips with additive blending. LoadContent
 * sizes the vertex and index arrays from the base strokes array, then builds the GPU buffers
 * through the device-reset handler, which runs again after every device reset. Add claims the next
 * free stroke slot. Update drops expired strokes by compacting the array, then writes eight
 * positions for each live stroke into vertices. Draw uploads whatever Update last wrote into one
 * of two alternating vertex buffers and draws it alongside a fixed texture-coordinate stream.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;
using MathHelper = RALRORIO.Framework.MathHelper;

namespace RALRORIO.Dragoon
{
    class FlashSpark : SparkBase
    {
        /// <summary>
        /// Each stroke is a ribbon of four left/right vertex pairs; the two extra indices per
        /// stroke repeat its end vertices to stitch all strokes into one strip.
        /// </summary>
        const int VerticesPerStroke = 8;
        const int IndicesPerStroke = VerticesPerStroke + 2;

        const SetDataOptions Options = SetDataOptions.None;

        VertexBuffer vbTexCoord;

        Texture2D texture;

        /// <summary>
        /// Margins passed to each stroke's Update; in the expiry test 0.04 + 0.1*3 = 0.34, so a
        /// stroke is dropped once its time exceeds 0.66.
        /// </summary>
        float span = 0.04f;
        float vertexSpan = 0.1f;

        Vector3 side = new Vector3(0.5f, 0, 0);

        /// <summary>
        /// Scratch map from compacted slot to old slot, filled by Update; it needs one entry per
        /// live stroke.
        /// </summary>
        readonly int[] remapIndices = new int[8192];

        public FlashSpark(Game game, Camera camera, Vector3 color, Property<GameState> state):
            base(game, camera, color, state)
        {
        }

        protected override void LoadContent()
        {
            // Both arrays must exist before the reset handler runs below, because the buffer sizes
            // are taken from their lengths.
            vertices = new Vertex[strokes.Length * VerticesPerStroke];
            indices = new int[IndicesPerStroke * strokes.Length];

            // Stream 0 carries the per-frame positions and stream 1 carries the static texture
            // coordinates.
            declaration = new VertexDeclaration(GraphicsDevice, new[]
            {
                new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                new VertexElement(1, 0, VertexElementFormat.HalfVector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
            });

            // Calling the handler directly creates the buffers the first time; the subscription
            // recreates them after each device reset.
            GraphicsDevice.DeviceReset += new EventHandler(GraphicsDevice_DeviceReset);
            GraphicsDevice_DeviceReset(this, EventArgs.Empty);

            effect = new BasicEffect(GraphicsDevice, null);

            for (int i = 0; i < strokes.Length; ++i)
            {
                Reset(i, -span, Vector3.Zero);
            }

            texture = Game.Content.Load<Texture2D>("Spark");

            base.LoadContent();
        }

        void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            // vb is null only on the first call, so disposal is skipped until buffers exist.
            if (vb != null)
            {
                vb.Dispose();
                vbBack.Dispose();
                vbTexCoord.Dispose();
                ib.Dispose();
            }

            vb = new DynamicVertexBuffer(GraphicsDevice, typeof(Vertex), vertices.Length, BufferUsage.WriteOnly);
            vbBack = new DynamicVertexBuffer(GraphicsDevice, typeof(Vertex), vertices.Length, BufferUsage.WriteOnly);

            vbTexCoord = new VertexBuffer(GraphicsDevice, typeof(Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2), vertices.Length, BufferUsage.WriteOnly);

            ib = new DynamicIndexBuffer(GraphicsDevice, typeof(int), indices.Length, BufferUsage.WriteOnly);

            // Texture coordinates are the same for every stroke, so they are built once per reset:
            // the eight vertices form four rows at v = 0, 1/3, 2/3 and 1, with u = 0 on the left
            // and 1 on the right.
            var tex = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2[vertices.Length];

            for (int i = 0, j = 0; i < indices.Length; i += IndicesPerStroke, j += VerticesPerStroke)
            {
                tex[j + 0] = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2(0.0f, 0.000f);
                tex[j + 1] = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2(1.0f, 0.000f);
                tex[j + 2] = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2(0.0f, 0.33333f);
                tex[j + 3] = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2(1.0f, 0.33333f);
                tex[j + 4] = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2(0.0f, 0.66666f);
                tex[j + 5] = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2(1.0f, 0.66666f);
                tex[j + 6] = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2(0.0f, 1.000f);
                tex[j + 7] = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2(1.0f, 1.000f);
            }

            vbTexCoord.SetData(tex);

            // Per stroke the strip reads v0, v0, v1 … v7, v7; for example stroke 0 ends 7,7 and
            // stroke 1 starts 8,8, so the triangles (6,7,7), (7,7,8) and (7,8,8) have no area and
            // only bridge the two strokes.
            for (int i = 0, v = 0; i < indices.Length; i += IndicesPerStroke, v += VerticesPerStroke)
            {
                indices[i + 0] = v + 0;
                indices[i + 1] = v + 0;
                indices[i + 2] = v + 1;
                indices[i + 3] = v + 2;
                indices[i + 4] = v + 3;
                indices[i + 5] = v + 4;
                indices[i + 6] = v + 5;
                indices[i + 7] = v + 6;
                indices[i + 8] = v + 7;

                indices[i + 9] = v + 7;
            }

            ib.SetData(indices);
        }

        public void Add(Vector3 position)
        {
            // When every slot is in use the new spark is dropped without notice.
            if (numberStrokes >= strokes.Length)
            {
                return;
            }

            // The new stroke goes into the first unused slot, so slots 0 to numberStrokes-1 stay
            // the live ones.
            Reset(numberStrokes, -0.02f, position);

            numberStrokes += 1;
        }

        public override void Draw(GameTime gameTime)
        {
            if (numberStrokes > 0)
            {
                // Swapping first means positions are written into the buffer that was not bound in
                // the previous drawn frame.
                MathHelper.Swap(ref vb, ref vbBack);
                vb.SetData(vertices, 0, numberStrokes * VerticesPerStroke, Options);

                effect.DiffuseColor = color;
                effect.LightingEnabled = false;

                effect.Texture = texture;
                effect.TextureEnabled = true;

                effect.Begin(SaveStateMode.SaveState);

                var rs = GraphicsDevice.RenderState;

                // The depth test stays on but depth writes are off, there is no culling, and
                // One/One blending adds overlapping sparks together; depth writes and culling are
                // set back after drawing.
                rs.CullMode = CullMode.None;
                rs.DepthBufferEnable = true;
                rs.DepthBufferWriteEnable = false;
                rs.SourceBlend = Blend.One;
                rs.DestinationBlend = Blend.One;
              
                GraphicsDevice.VertexDeclaration = declaration;

                effect.CurrentTechnique.Passes[0].Begin();

                GraphicsDevice.Vertices[1].SetSource(vbTexCoord, 0, declaration.GetVertexStrideSize(1));
                GraphicsDevice.Vertices[0].SetSource(vb, 0, declaration.GetVertexStrideSize(0));
                GraphicsDevice.Indices = ib;

                // A strip of N indices yields N-2 triangles: one stroke uses 10 indices for 8
                // triangles, 6 of them visible, and two strokes use 20 indices for 18 triangles.
                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleStrip, 0, 0, numberStrokes * VerticesPerStroke, 0, numberStrokes * IndicesPerStroke - 2);

                effect.CurrentTechnique.Passes[0].End();

                effect.End();

                rs.DepthBufferWriteEnable = true;
                rs.CullMode = CullMode.CullCounterClockwiseFace;
            }

            base.Draw(gameTime);
        }

        void Reset(int index, float time, Vector3 position)
        {
            strokes[index].Side = side;
            strokes[index].time = time;

            strokes[index].Rotation = Quaternion.Identity;
            // A random yaw, pitch and roll, then slerped 5% of the way from identity toward it.
            strokes[index].RotationVelocity = Quaternion.CreateFromYawPitchRoll(MathHelper.NextSingle(r) * Microsoft.Xna.Framework.MathHelper.TwoPi, MathHelper.NextSingle(r) * Microsoft.Xna.Framework.MathHelper.TwoPi, MathHelper.NextSingle(r) * Microsoft.Xna.Framework.MathHelper.TwoPi);
            Quaternion.Slerp(ref strokes[index].Rotation, ref strokes[index].RotationVelocity, 0.05f, out strokes[index].RotationVelocity);

            float seconds = 2;

            // The velocity has a random direction, and its length is NextSingle scaled by 40.
            Vector3 velocity = Helper.NextOnSphere(r, MathHelper.NextSingle(r) * 40f);
            Vector3 acceleration = gravity;

            // With seconds = 2 this is gravity * 4, so C1 = velocity + 4*gravity, C2 = position +
            // 2*velocity + 16*gravity and C3 = velocity + 36*gravity.
            Vector3 seconds_acceleration = acceleration * seconds * seconds;

            strokes[index].C0 = position;
            strokes[index].C1 = velocity + seconds_acceleration;
            strokes[index].C2 = position + velocity * 2.0f + seconds_acceleration * 4f;
            strokes[index].C3 = velocity + seconds_acceleration * 9f;
        }

        public override void Update(GameTime gameTime)
        {
            // k counts survivors, and first is the compacted index where the first expired stroke
            // was met; slots below first already hold the right stroke.
            int k = 0;

            int first = int.MaxValue;

            for (int i = 0; i < numberStrokes; ++i)
            {
                if (strokes[i].time + span + vertexSpan * 3f > 1.0f)
                {
                    first = Math.Min(first, k);
                }
                else
                {
                    remapIndices[k++] = i;
                }
            }

            // Survivors are copied down in order, and since remapIndices[i] >= i, ascending copies
            // never overwrite a stroke not yet moved. Example: with 4 strokes and stroke 1
            // expired, remap is [0,2,3] and first = 1; strokes 2 and 3 move to slots 1 and 2, and
            // numberStrokes becomes 3.
            if (k < numberStrokes)
            {
                for (int i = first; i < k; ++i)
                {
                    strokes[i] = strokes[remapIndices[i]];
                }

                numberStrokes = k;
            }

            for (int i = 0; i < numberStrokes; ++i)
            {
                int off = i * VerticesPerStroke;

                // Each stroke fills its own eight-vertex block of positions; texture coordinates
                // are not touched here.
                strokes[i].Update(span, vertexSpan, out vertices[off + 0].Position, out vertices[off + 1].Position, out vertices[off + 2].Position,
                    out vertices[off + 3].Position, out vertices[off + 4].Position, out vertices[off + 5].Position, out vertices[off + 6].Position, out vertices[off + 7].Position);
            }

            effect.World = Matrix.Identity;
            effect.View = camera.View;
            effect.Projection = camera.Projection;

            base.Update(gameTime);
        }
    }
}
