/*
 * Runs the animated skeleton demo. LoadContent sets up the camera, loads the model document and
 * its "Ready" clip. Each Update advances the time by one frame and poses the skeleton through the
 * Animator, and Draw outlines that pose and a fixed rectangle with the vector batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Sphynx;
using RALRORIO.XModel;

namespace RALRORIO.Examples
{
    /// <summary>
    /// The vector drawing library's example: the fighters' skeleton and a closed curve around it.
    /// </summary>
    public class VectorDrawingGame : Game
    {
        readonly GraphicsDeviceManager graphics;
        readonly VectorGraphicsComponent vectorGraphics;
        /// <summary>
        /// Corners of an 80-wide, 90-high rectangle in the plane z = 0, rising from y = 0, listed
        /// in order around its edge.
        /// </summary>
        static readonly Vector3[] frame = new[] { new Vector3(-40, 0, 0), new Vector3(40, 0, 0), new Vector3(40, 90, 0), new Vector3(-40, 90, 0) };
        readonly Animator animator = new Animator();
        Animation animation;
        float time;

        public VectorDrawingGame()
        {
            this.Content.RootDirectory = "Content";
            this.graphics = new GraphicsDeviceManager(this);
            this.Components.Add(vectorGraphics = new VectorGraphicsComponent(this));
        }

        protected override void LoadContent()
        {
            var camera = new Camera();
            camera.LookAt(new Vector3(0, 50, 150), new Vector3(0, 45, 0), Vector3.Up);
            camera.SetPerspectiveFieldOfView(MathHelper.PiOver4, GraphicsDevice.Viewport.AspectRatio, 1, 1000);
            vectorGraphics.Batch.Camera = camera;

            var document = Content.Load<XModelDocument>("../XMContent/ActorSub2");
            animator.Model = document.ToModel(GraphicsDevice, "../XMContent", Content, true);
            // The file must contain a clip named "Ready": the indexer returns null otherwise, and
            // Update reads its Duration.
            animation = animator.Model.Animations["Ready"];
            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // One frame per Update, matching the 60-per-second frame units of Animation, wrapping
            // at Duration: with a Duration of 120, time runs 1, 2 … 119, 0.
            time = (time + 1) % animation.Duration;
            animator.Update(Matrix.Identity, animation, time);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.White);
            var batch = vectorGraphics.Batch;
            batch.Begin();
            animator.Draw(batch);
            batch.DrawClosedCurve(frame, Color.Orange);
            batch.End();
            base.Draw(gameTime);
        }

        static void Main(String[] args)
        {
            using (var game = new VectorDrawingGame())
            {
                game.Run();
            }
        }
    }
}
