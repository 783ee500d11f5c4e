using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RALRORIO.Sphynx
{
    /// <summary>
    /// For anything that describes the "Camera" in 3D Space
    /// </summary>
    public interface ICamera
    {
        Matrix World { get; set; }
        Matrix View { get; set; }
        Matrix Projection { get; set; }
        Vector3 Position { get; set; }
        Vector3 CameraPosition { get; }
        float FieldOfView { get; set; }
        float AspectRatio { get; set; }
        float NearPlaneDistance { get; set; }
        float FarPlaneDistance { get; set; }
    }


    /// <summary>
    /// The Base Camera, can built upon to make a camera that suits your game
    /// I have included an ActiveCamera that makes a "Smart Camera", basically 
    /// a camera that nicely follows a target
    /// </summary>
    public class Camera : ICamera
    {
        /// <summary>
        /// Get/Set the World Matrix
        /// </summary>
        public Matrix World { get; set; }
        /// <summary>
        /// Get/Set the View 
        /// </summary>
        public Matrix View { get; set; }
        /// <summary>
        /// Get/Set the Projection
        /// </summary>
        public Matrix Projection { get; set; }

        public Vector3 Position { get { return World.Translation; } set { Matrix m = World; m.Translation = value; World = m; } }

        Vector3 cameraPosition;
        public Vector3 CameraPosition { get { return cameraPosition; } }
        public void LookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            //This will build the Cameras Viewing Matrix
            View = Matrix.CreateLookAt(this.cameraPosition = cameraPosition, cameraTarget, cameraUpVector);
        }
        public void SetPerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            //Projection
            Projection = Matrix.CreatePerspectiveFieldOfView(FieldOfView = fieldOfView, AspectRatio = aspectRatio, NearPlaneDistance = nearPlaneDistance, FarPlaneDistance = farPlaneDistance);
        }

        public float FieldOfView { get; set; }
        public float AspectRatio { get; set; }
        public float NearPlaneDistance { get; set; }
        public float FarPlaneDistance { get; set; }

        public Camera()
        {
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public virtual void Update()
        {

        }
    }

    /// <summary>
    /// ILocator2 for the Camera to follow
    /// </summary>
    interface ILocator2
    {
        Vector2 Position { get; }
    }

    /// <summary>
    /// The "Smart Camera" that will follow a target
    /// </summary>
    class ActiveCamera : Camera
    {
        GraphicsDevice GraphicsDevice;
        public ILocator2 Target;
        public Vector2 CurrentTargetPosition;
        public float Scale = 1.0f;

        public bool EditStyleScroll = true;

        public ActiveCamera(GraphicsDevice graphicsDevice)
            : base()
        {
            this.GraphicsDevice = graphicsDevice;
        }

        /// <summary>
        /// The scene will always center on the active target
        /// </summary>
        public override void Update()
        {
            float size = 15 * Scale;

            Viewport v = GraphicsDevice.Viewport;
            float aspect = v.AspectRatio;

            if (EditStyleScroll)
            {
                //if CurrentTarget != Target.Position, then update CurrentTarget 
                if (Target != null && Vector2.DistanceSquared(CurrentTargetPosition, Target.Position) >= 10f*10f*Scale*Scale)
                {
                    Vector2 lastPosition = CurrentTargetPosition;
                    CurrentTargetPosition = Vector2.Lerp(CurrentTargetPosition, Target.Position, 0.05f);
                    Vector2 scrollDiff = CurrentTargetPosition - lastPosition;
                    scrollDiff *= new Vector2(GraphicsDevice.Viewport.Width / 2.0f / (size * aspect), GraphicsDevice.Viewport.Height / -2.0f / size);

                    MouseState m = Mouse.GetState();
                    Mouse.SetPosition(m.X - (int)scrollDiff.X, m.Y - (int)scrollDiff.Y);
                }
            }
            else if(Target != null)
            {
                CurrentTargetPosition = Target.Position;
            }

            Matrix cameraView = Matrix.CreateLookAt(new Vector3(CurrentTargetPosition.X, CurrentTargetPosition.Y, 10), new Vector3(CurrentTargetPosition, 0), Vector3.Up);
            Matrix projection = Matrix.CreateOrthographicOffCenter(-size * aspect, size * aspect, -size, size, -10f, 10f);

            View = cameraView;
            Projection = projection;
        }

        public void Reset()
        {
            CurrentTargetPosition = Vector2.Zero;
        }
    }
}
