using Microsoft.Xna.Framework;

namespace ExponentialShadowMap
{
	/// <summary>
	/// Represents parameters required to perform shadow mapping.
	/// </summary>
	public class ShadowSettings
	{
		/// <summary>
		/// Whether the shadow texture is drawn on screen.
		/// </summary>
		public bool ShadowTextureVisible;

		#region World, View, Projection
		/// <summary>
		/// Updates <see cref="World"/>, <see cref="View"/> and
		/// <see cref="Projection"/> at a time.
		/// </summary>
		public void SetTransform(Matrix world, Matrix view, Matrix projection)
		{
			this.world = world;
			this.view = view;
			this.projection = projection;
			UpdateTransform();
		}

		Matrix world = Matrix.Identity;
		public Matrix World
		{
			get { return world; }
			set { world = value; UpdateTransform(); }
		}

		Matrix view = Matrix.Identity;
		public Matrix View
		{
			get { return view; }
			set { view = value; UpdateTransform(); }
		}

		Matrix projection = Matrix.Identity;
		public Matrix Projection
		{
			get { return projection; }
			set { projection = value; UpdateTransform(); }
		}

		Matrix worldViewProjection = Matrix.Identity;
		/// <summary>
		/// Gets the cached product of <see cref="World"/>,
		/// <see cref="View"/> and <see cref="Projection"/>.
		/// </summary>
		public Matrix WorldViewProjection
		{
			get { return worldViewProjection; }
		}

		void UpdateTransform()
		{
			worldViewProjection = world * view * projection;
		}
		#endregion

		public bool EsmMode = true;

		/// <summary>
		/// Light position.
		/// </summary>
		public Vector3 LightPosition = new Vector3(0, 200, 200);

		public Vector3 LightTarget = new Vector3(0, 0, 0);

		/// <summary>
		/// k parameter recommended in original paper.
		/// </summary>
		public float LargeConstant = 80;

		/// <summary>
		/// Threshold affecting shadow intensity.
		/// Larger value is close to shadow.
		/// </summary>
		public float ShadowThreshold = -0.1f;

		/// <summary>
		/// Depth bias to produce shadow.
		/// </summary>
		public float DepthOffset = 0.025f;

		/// <summary>
		/// Nearest distance.
		/// </summary>
		public float LightNearPlane = 10.0f;

		/// <summary>
		/// Farest distance.
		/// </summary>
		public float LightFarPlane = 1000.0f;

		/// <summary>
		/// Field of view.
		/// </summary>
		public float LightFieldOfView = MathHelper.ToRadians(30);

		/// <summary>
		/// Whether the shadow texture is filtered in ESM mode.
		/// </summary>
		public bool FilterEnabled = true;
	}
}
