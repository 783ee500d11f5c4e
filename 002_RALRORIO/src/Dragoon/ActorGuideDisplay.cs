/*
 * Collects coloured line segments in world space and draws them as one line list. Begin clears the
 * count, DrawLine appends a pair of vertices and indices to CPU-side arrays, and End draws them
 * all in a single call through a BasicEffect using Camera's view and projection. The setup flag
 * makes DrawLine and End do nothing outside a Begin/End pair.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using RALRORIO.Framework;

namespace RALRORIO.Dragoon {
    class ActorGuideDisplay : DrawableGameComponent {
        CustomSpriteFont font;

        readonly Settings settings;

        public Actor Target;

        DynamicVertexBuffer vb;
        DynamicIndexBuffer ib;
        VertexDeclaration declaration;
        BasicEffect effect;

        BoundingSphere bounds = new BoundingSphere(Vector3.Zero, 10);
        /// <summary>
        /// Each line takes two vertices, so one Begin/End pair holds at most 16384 lines; nothing
        /// checks the count, so a further DrawLine throws IndexOutOfRangeException.
        /// </summary>
        Vertex[] vertices = new Vertex[32768];
        int[] indices = new int[65536];
        int primitives;
        public Camera Camera;

        public ActorGuideDisplay(Game game, Settings settings) : base(game) {
            this.settings = settings;
        }

        protected override void LoadContent() {
            this.font = new CustomSpriteFont(Game.Content.Load<Texture2D>("BrushFont"));
            this.vb = new DynamicVertexBuffer(GraphicsDevice, typeof(Vertex), 32768, BufferUsage.WriteOnly);
            this.ib = new DynamicIndexBuffer(GraphicsDevice, typeof(int), 65536, BufferUsage.WriteOnly);
            // The element offsets match Vertex: a 12-byte Vector3 position, followed by the colour
            // at offset 12.
            this.declaration = new VertexDeclaration(GraphicsDevice, new[] {
                new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0)
            });
            this.effect = new BasicEffect(GraphicsDevice, null);
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime) {
            base.Draw(gameTime);
        }

        bool setup = false;

        public void End() {
            if(!setup)
                return;
            setup = false;

            if(primitives > 0) {
                effect.Begin();
                effect.World = Matrix.Identity;
                // Camera must be set before End is called with lines pending, because its View and
                // Projection are read here.
                effect.View = Camera.View;
                effect.Projection = Camera.Projection;
                effect.VertexColorEnabled = true;
                effect.CurrentTechnique.Passes[0].Begin();
                GraphicsDevice.VertexDeclaration = declaration;
                // Draws straight from the arrays: primitives lines, using vertices 0 to primitives
                // * 2 - 1.
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, vertices, 0, primitives * 2, indices, 0, primitives);
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
                // Leaves stream 0 and the index buffer unbound for the drawing that follows.
                GraphicsDevice.Vertices[0].SetSource(null, 0, 0);
                GraphicsDevice.Indices = null;
            }
        }

        public void Begin() {
            // A second Begin before End keeps the lines already added instead of clearing them.
            if(setup)
                return;
            setup = true;
            primitives = 0;
        }

        public void DrawLine(Vector3 startPosition, Vector3 endPosition, Color color) {
            if(!setup)
                return;

            // Line k occupies vertices and indices 2k and 2k + 1, e.g. the third line (primitives
            // = 2) writes slots 4 and 5.
            vertices[primitives * 2].Position = startPosition;
            vertices[primitives * 2 + 1].Position = endPosition;
            vertices[primitives * 2].Color = color;
            vertices[primitives * 2 + 1].Color = color;
            indices[primitives * 2] = primitives * 2;
            indices[primitives * 2 + 1] = primitives * 2 + 1;
            primitives++;
        }

        struct Vertex {
            public Vector3 Position;
            public Color Color;
        }
    }
}
