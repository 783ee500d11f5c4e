/*
 * Base for spark effects that update only while the game is in Play; a shared game-state property
 * switches Enabled on each change. Each stroke is a cubic Hermite curve sampled at four parameters
 * spaced vertexSpan apart from its own clock. A stroke can be widened into a ribbon by side
 * offsets that turn over time. Derived classes use the buffers, effect and vertex arrays declared
 * here and keep live strokes packed at the front of strokes.
 */
namespace RALRORIO.Dragoon
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal abstract class SparkBase : DrawableGameComponent
    {
        protected readonly Vector3 color;
        protected BasicEffect effect;
        protected int[] indices;
        protected int numberStrokes;
        protected DynamicIndexBuffer ib;
        protected VertexDeclaration declaration;
        protected DynamicVertexBuffer vb;
        protected DynamicVertexBuffer vbBack;
        /// <summary>
        /// Fixed capacity of 8192; numberStrokes counts the live strokes at the front.
        /// </summary>
        protected Stroke[] strokes = new Stroke[8192];
        protected Vertex[] vertices;
        protected readonly Camera camera;
        protected Vector3 gravity = new Vector3(0, -0.5f, 0);
        protected Random r = new Random();

        protected struct Stroke
        {
            public Vector3 C0;
            public Vector3 C1;
            public Vector3 C2;
            public Vector3 C3;
            public Quaternion Rotation;
            public Quaternion RotationVelocity;
            public float time;
            public Vector3 n0;
            public Vector3 n1;
            public Vector3 n2;
            public Vector3 n3;
            public Vector3 Side;

            /// <summary>
            /// Samples the curve, spins Rotation by RotationVelocity, and shifts the side offsets
            /// down one slot before computing a fresh n3, so trailing samples keep orientations
            /// from earlier calls. Each sample k yields the pair p(2k), p(2k+1) on either side of
            /// the curve.
            /// </summary>
            public void Update(float frameSpan, float vertexSpan, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3, out Vector3 p4, out Vector3 p5, out Vector3 p6, out Vector3 p7)
            {
                Vector3 p00, p11, p22, p33;
                this.Update(frameSpan, vertexSpan, out p00, out p11, out p22, out p33);
                this.Rotation *= this.RotationVelocity;
                this.n0 = this.n1;
                this.n1 = this.n2;
                this.n2 = this.n3;
                Matrix rm;
                Matrix.CreateFromQuaternion(ref Rotation, out rm);
                Vector3.TransformNormal(ref this.Side, ref rm, out n3);
                p0 = p00 + this.n0;
                p1 = p00 - this.n0;
                p2 = p11 + this.n1;
                p3 = p11 - n1;
                p4 = p22 + n2;
                p5 = p22 - n2;
                p6 = p33 + n3;
                p7 = p33 - n3;
            }

            public void Update(float frameSpan, float vertexSpan, out Vector3 p0, out Vector3 p1, out Vector3 p2, out Vector3 p3)
            {
                // The clock advances before sampling. In Hermite's argument order, C0 and C2 are
                // the end values and C1 and C3 their tangents.
                this.time += frameSpan;
                float p = this.time;
                float q = this.time + vertexSpan;
                float r = this.time + vertexSpan * 2;
                float s = this.time + vertexSpan * 3;
                Vector3.Hermite(ref this.C0, ref this.C1, ref this.C2, ref this.C3, p, out p0);
                Vector3.Hermite(ref this.C0, ref this.C1, ref this.C2, ref this.C3, q, out p1);
                Vector3.Hermite(ref this.C0, ref this.C1, ref this.C2, ref this.C3, r, out p2);
                Vector3.Hermite(ref this.C0, ref this.C1, ref this.C2, ref this.C3, s, out p3);
            }
        }

        protected struct Vertex
        {
            public Vector3 Position;
        }

        public SparkBase(Game game, Camera camera, Vector3 color, Property<GameState> state)
            : base(game)
        {
            this.camera = camera;
            this.color = color;
            this.state = state;
            // Dispose removes this handler; passing a fresh delegate there works because delegates
            // compare by target and method.
            this.state.ValueChanged += new EventHandler(StateChanged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.state.ValueChanged -= new EventHandler(StateChanged);
            }

            base.Dispose(disposing);
        }

        private void StateChanged(object sender, EventArgs e)
        {
            // Only Enabled changes, so Update stops outside Play while drawing still follows
            // Visible.
            this.Enabled = state.Value == GameState.Play;
        }

        protected readonly Property<GameState> state;

        /// <summary>
        /// Removes in constant time by moving the last live stroke into the slot, so order is not
        /// kept. With 5 strokes, removing 1 copies stroke 4 there and leaves 4. A loop that removes
        /// must look at the same index again.
        /// </summary>
        public void Remove(int index)
        {
            this.strokes[index] = this.strokes[this.numberStrokes - 1];
            this.numberStrokes--;
        }
    }
}
