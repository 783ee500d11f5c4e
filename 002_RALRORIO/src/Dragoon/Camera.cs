/*
 * Game component that rebuilds view and projection each Update while the game state is Play. In
 * Battle mode it frames both actors using a sphere through their visual positions. The camera sits
 * on the -X side, backing off as the actors separate and easing toward a closer offset as the
 * Transit output rises. Select mode just copies SelectView and SelectProjection. Projection is
 * also rebuilt whenever the Orthographic setting changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;
using RALRORIO.XModel;
using MathHelper = Microsoft.Xna.Framework.MathHelper;

namespace RALRORIO.Dragoon
{
	class Camera : DrawableGameComponent
	{
		Property<GameState> state;
		public Actor Left;
		public Actor Right;
		Matrix view = Matrix.Identity;
		Matrix projection = Matrix.Identity;
		public Vector3 CameraPosition;
		readonly Settings settings;

		public readonly Transit Transit = new Transit();

		public Camera(Game game, Settings settings, Property<GameState> state)
			: base(game)
		{
			this.settings = settings;
			this.state = state;
			settings.Orthographic.ValueChanged += new EventHandler(Orthographic_ValueChanged);
		}
		public CameraMode Mode;

		public Matrix View
		{
			get { return view; }
		}
		public Matrix Projection
		{
			get { return projection; }
		}

		Matrix viewRotation = Matrix.Identity;

		public Matrix SelectView = Matrix.Identity;
		public Matrix SelectProjection = Matrix.Identity;

		/// <summary>
		/// The center is the midpoint and the radius is half the actors' distance; actors at Z -50
		/// and 50 give the origin and 50.
		/// </summary>
		public BoundingSphere GetBoundingSphereFromTargets()
		{
			Vector3 leftPosition = Left.Animator.Layout.VisualWorld.Translation;
			Vector3 rightPosition = Right.Animator.Layout.VisualWorld.Translation;
			Vector3 center;
			Vector3.Add(ref leftPosition, ref rightPosition, out center);
			Vector3.Multiply(ref center, 0.5f, out center);
			float radius;
			Vector3.Distance(ref center, ref leftPosition, out radius);
			return new BoundingSphere(center, radius);
		}
		public override void Update(GameTime gameTime)
		{
			if (state.Value == GameState.Play)
			{
				switch (Mode)
				{
					case CameraMode.Battle:
						UpdateBattle();
						break;
					case CameraMode.Select:
						UpdateSelect();
						break;
					default:
						break;
				}
			}
			base.Update(gameTime);
		}

		public void UpdateSelect()
		{
			view = SelectView;
			projection = SelectProjection;
		}
		public void UpdateBattle()
		{
			Transit.Update();
			BoundingSphere sphere = GetBoundingSphereFromTargets();
			// The look-at point is raised 45 units above the actors' midpoint.
			sphere.Center += new Vector3(0, 45, 0);
			Vector3 targetPosition = sphere.Center;
			// With radius 50 the far offset is (-180, 20, 0)×0.95 = (-171, 19, 0) and the near one
			// (-180, 10, 0)×0.55 = (-99, 5.5, 0). SmoothStep eases between them by Transit output,
			// and the result is added to the target.
			this.CameraPosition = new Vector3(-180, 20, 0) * (0.55f + 0.008f * sphere.Radius);
			Vector3 normalTarget = new Vector3(-180, 10, 0) * (0.15f + 0.008f * sphere.Radius);
			float amount = MathHelper.SmoothStep(0, 1, this.Transit.OutputAmount);
			Vector3.Lerp(ref this.CameraPosition, ref normalTarget, amount, out this.CameraPosition);
			Vector3.Add(ref this.CameraPosition, ref targetPosition, out this.CameraPosition);
			Matrix.CreateLookAt(ref this.CameraPosition, ref targetPosition, ref up, out view);
			UpdateProjection();
		}

		private void Orthographic_ValueChanged(object sender, EventArgs e)
		{
			UpdateProjection();
		}

		void UpdateProjection()
		{
			// Orthographic shows 252 units of height with width set by aspect ratio. Perspective
			// uses a 40° field of view with near 1 and far 3000.
			if (settings.Orthographic.Value)
			{
				float size = 252f;
				Viewport viewport = GraphicsDevice.Viewport;
				Matrix.CreateOrthographic(viewport.AspectRatio * size, size, -3000, 3000, out projection);
			}
			else
				Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(40), GraphicsDevice.Viewport.AspectRatio, 1.0f, 3000.0f, out projection);
		}

		/// <summary>
		/// Shared up vector, static so it can be passed by reference to CreateLookAt.
		/// </summary>
		public static Vector3 up = Vector3.Up;
	}
}
