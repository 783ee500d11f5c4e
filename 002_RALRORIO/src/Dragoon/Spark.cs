/*
 * Draws a pool of sparks as lines: each live stroke yields four points joined by three segments,
 * blended additively. LoadContent allocates the arrays and builds the buffers through the
 * device-reset handler. Add claims the next free slot and gives it a random velocity. Update
 * removes strokes whose time has reached 1, writes four points for each survivor and uploads them
 * to vb with Discard, so Draw only binds that buffer and issues the lines.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;
using MathHelper = RALRORIO.Framework.MathHelper;

namespace RALRORIO.Dragoon
{
    class Spark : SparkBase
    {
        const SetDataOptions Options = SetDataOptions.Discard;

        /// <summary>
        /// Scratch map from compacted slot to old slot; it needs one entry per live stroke.
        /// </summary>
        readonly int[] remapIndices = new int[8192];

        public Spark(Game game, Camera camera, Vector3 color, Property<GameState> state) :
            base(game, camera, color, state)
        {
        }

        protected override void LoadContent()
        {
            // Four points per stroke. The arrays must be allocated before the reset handler runs,
            // since it sizes the buffers from their lengths.
            vertices = new Vertex[strokes.Length * 4];
            declaration = new VertexDeclaration(GraphicsDevice, new[] { new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0) });
            indices = new int[6 * strokes.Length];

            GraphicsDevice.DeviceReset += new EventHandler(GraphicsDevice_DeviceReset);
            GraphicsDevice_DeviceReset(this, EventArgs.Empty);

            effect = new BasicEffect(GraphicsDevice, null);

            for (int i = 0; i < strokes.Length; ++i)
            {
                Reset(i, -0.05f, Vector3.Zero);
            }

            base.LoadContent();
        }

        void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            // Skipped on the first call, when no buffers exist yet.
            if (vb != null)
            {
                vb.Dispose();
                vbBack.Dispose();
                ib.Dispose();
            }

            vb = new DynamicVertexBuffer(GraphicsDevice, typeof(Vertex), vertices.Length, BufferUsage.WriteOnly);
            vbBack = new DynamicVertexBuffer(GraphicsDevice, typeof(Vertex), vertices.Length, BufferUsage.WriteOnly);

            ib = new DynamicIndexBuffer(GraphicsDevice, typeof(int), indices.Length, BufferUsage.WriteOnly);

            // Each stroke's indices pair its points as (v0,v1), (v1,v2), (v2,v3), making a
            // connected line of three segments.
            for (int i = 0, v = 0; i < indices.Length; i += 6, v += 4)
            {
                indices[i + 0] = v + 0;
                indices[i + 1] = v + 1;
                indices[i + 2] = v + 1;
                indices[i + 3] = v + 2;
                indices[i + 4] = v + 2;
                indices[i + 5] = v + 3;
            }

            ib.SetData(indices);
        }

        Vector3 Next()
        {
            // Each component is NextSingle scaled by 160 and shifted by -80, so an input in [0,1)
            // maps to [-80,80); for example, 0.25 gives -40.
            float x = MathHelper.NextSingle(r) * 160f - 80f;
            float y = MathHelper.NextSingle(r) * 160f - 80f;
            float z = MathHelper.NextSingle(r) * 160f - 80f;

            return new Vector3(x, y, z);
        }

        public void Add(Vector3 position)
        {
            // Adds beyond capacity are ignored.
            if (numberStrokes >= strokes.Length)
            {
                return;
            }

            Reset(numberStrokes, -0.05f, position);

            numberStrokes += 1;
        }

        public override void Draw(GameTime gameTime)
        {
            if (numberStrokes > 0)
            {
                effect.DiffuseColor = color;
                effect.LightingEnabled = false;

                effect.Begin(SaveStateMode.SaveState);

                GraphicsDevice.RenderState.DepthBufferEnable = true;
                GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                GraphicsDevice.RenderState.SourceBlend = Blend.One;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;

                GraphicsDevice.VertexDeclaration = declaration;
                GraphicsDevice.Vertices[0].SetSource(vb, 0, declaration.GetVertexStrideSize(0));
                GraphicsDevice.Indices = ib;

                effect.CurrentTechnique.Passes[0].Begin();

                // Three lines per stroke, drawn from the first numberStrokes*4 vertices.
                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.LineList, 0, 0, numberStrokes * 4, 0, numberStrokes * 3);

                effect.CurrentTechnique.Passes[0].End();

                effect.End();

                GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }

            base.Draw(gameTime);
        }

        void Reset(int index, float time, Vector3 position)
        {
            strokes[index].time = time;

            // seconds = 2 makes seconds_acceleration equal to gravity * 4, so C2 = position +
            // 2*velocity + 16*gravity and C3 = velocity + 36*gravity.
            float seconds = 2;

            Vector3 velocity = Next();
            Vector3 acceleration = gravity;

            Vector3 seconds_acceleration = acceleration * seconds * seconds;

            strokes[index].C0 = position;
            strokes[index].C1 = velocity + seconds_acceleration;
            strokes[index].C2 = position + velocity * 2.0f + seconds_acceleration * 4f;
            strokes[index].C3 = velocity + seconds_acceleration * 9f;
        }

        public override void Update(GameTime gameTime)
        {
            int k = 0;

            int first = int.MaxValue;

            // Strokes whose time is at or past 1 are dropped. Survivors keep their order as they
            // are copied down through remapIndices, and slots below first are already in place.
            for (int i = 0; i < numberStrokes; ++i)
            {
                if (strokes[i].time >= 1.0f)
                {
                    first = Math.Min(first, k);
                }
                else
                {
                    remapIndices[k++] = i;
                }
            }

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
                int target = i * 4;

                // Both margins passed to the stroke are 0.1 here, and each stroke writes its block
                // of four positions.
                strokes[i].Update(0.1f, 0.1f, out vertices[target + 0].Position, out vertices[target + 1].Position, out vertices[target + 2].Position, out vertices[target + 3].Position);
            }

            // The upload happens here rather than in Draw; Discard replaces the buffer's previous
            // contents.
            if (numberStrokes > 0)
            {
                vb.SetData(vertices, 0, numberStrokes * 4, Options);
            }

            effect.World = Matrix.Identity;
            effect.View = camera.View;
            effect.Projection = camera.Projection;

            base.Update(gameTime);
        }
    }
}
