/*
 * Renders shadow maps in an ESM or a plain mode. Each Draw recomputes the camera and light
 * matrices and renders casters from the light into a single-channel float target. In ESM mode with
 * filtering on, it also filters that result into a second target. It then draws receivers into the
 * previous target with the shadow texture bound. Objects are drawn by handlers of DrawCaster and
 * DrawReceiver, which can use DrawCasterModel and DrawReceiverModel. The loaded default effect and
 * SkinEffect get the same parameters and techniques. SkinEffect must be assigned before Draw,
 * UpdateShadow or SetTransform, because both effects are written unconditionally. Setup copies the
 * current state to any other effect.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace ExponentialShadowMap
{
	/// <summary>
	/// Typed view of one float effect parameter. The implicit conversion from EffectParameter lets
	/// a lookup such as Parameters["NearPlane"] be assigned straight to a property of this type.
	/// </summary>
	internal class EffectParameterSingle
	{
		private readonly EffectParameter parameter;

		public EffectParameterSingle(EffectParameter parameter)
		{
			this.parameter = parameter;
		}

		/// <summary>
		/// Reads and writes the effect itself each time; no value is cached here.
		/// </summary>
		public float Value { get { return parameter.GetValueSingle(); } set { parameter.SetValue(value); } }

		public static implicit operator float(EffectParameterSingle value)
		{
			return value.Value;
		}

		public static implicit operator EffectParameterSingle(EffectParameter value)
		{
			return new EffectParameterSingle(value);
		}
	}

	/// <summary>
	/// Same pattern as EffectParameterSingle, for matrix parameters.
	/// </summary>
	internal class EffectParameterMatrix
	{
		private readonly EffectParameter parameter;

		public EffectParameterMatrix(EffectParameter parameter)
		{
			this.parameter = parameter;
		}

		public Matrix Value { get { return parameter.GetValueMatrix(); } set { parameter.SetValue(value); } }

		public static implicit operator Matrix(EffectParameterMatrix value)
		{
			return value.Value;
		}

		public static implicit operator EffectParameterMatrix(EffectParameter value)
		{
			return new EffectParameterMatrix(value);
		}
	}

	/// <summary>
	/// Binds four light parameters of one effect by name. Each assignment to BaseEffect, including
	/// the one in the constructor, looks them up again on the new effect.
	/// </summary>
	internal class ShadowEffect
	{
		Effect baseEffect;

		public Effect BaseEffect
		{
			get { return baseEffect; }
			set
			{
				baseEffect = value;
				GetParameters();
			}
		}

		public EffectParameterMatrix LightViewProjection { get; protected set; }
		public EffectParameterMatrix ShadowTransform { get; protected set; }
		public EffectParameterSingle NearPlane { get; protected set; }
		public EffectParameterSingle FarPlane { get; protected set; }

		void GetParameters()
		{
			LightViewProjection = baseEffect.Parameters["LightViewProjection"];
			ShadowTransform = baseEffect.Parameters["ShadowTransform"];
			NearPlane = baseEffect.Parameters["NearPlane"];
			FarPlane = baseEffect.Parameters["FarPlane"];
		}

		public ShadowEffect(Effect effect)
		{
			BaseEffect = effect;
		}

		/// <summary>
		/// Writes the light matrices and the light's near and far planes from settings into the
		/// bound effect.
		/// </summary>
		public void SetupLight(Matrix lightViewProjection, Matrix shadowTransform, ShadowSettings settings)
		{
			LightViewProjection.Value = lightViewProjection;
			ShadowTransform.Value = shadowTransform;
			NearPlane.Value = settings.LightNearPlane;
			FarPlane.Value = settings.LightFarPlane;
		}
	}

	/// <summary>
	/// Implements shadow mapping.
	/// </summary>
	public class ShadowMap : IDisposable
	{
		private readonly GraphicsDevice graphicsDevice;

		readonly Effect defaultEffect;
		Effect skinEffect;

		ShadowEffect defaultShadowEffect;
		ShadowEffect skinShadowEffect;

		RenderTarget2D shadow;
		RenderTarget2D filter;
		DepthStencilBuffer depth;

		/// <summary>
		/// These defaults are replaced by the constructor's arguments.
		/// </summary>
		int width = 512;
		int height = 512;

		private readonly ShadowSettings settings = new ShadowSettings();

		/// <summary>
		/// Maps clip-space x and y from -1..1 to texture coordinates 0..1, with y flipped. With XNA
		/// row vectors, u = 0.5x + 0.5w and v = -0.5y + 0.5w. After dividing by w, the clip point
		/// (1, 1) lands at u = 1, v = 0, the texture's top-right.
		/// </summary>
		Matrix offset = new Matrix(
			0.5f, 0, 0, 0,
			0, -0.5f, 0, 0,
			0, 0, 1, 0,
			0.5f, 0.5f, 0, 1);

		readonly QuadFiller quad;

		public Effect SkinEffect
		{
			get { return skinEffect; }
			set
			{
				// A new effect also gets a fresh ShadowEffect, which resolves the light parameters
				// on it.
				skinEffect = value;
				skinShadowEffect = new ShadowEffect(value);
			}
		}

		/// <summary>
		/// Occurs when rendering shadow casting objects.
		/// </summary>
		public event Action DrawCaster;

		/// <summary>
		/// Occurs when rendering shadow receiving objects.
		/// </summary>
		public event Action DrawReceiver;

		/// <summary>
		/// Initializes shadow map.
		/// </summary>
		public ShadowMap(GraphicsDevice graphicsDevice, ContentManager content, int width, int height)
		{
			this.width = width;
			this.height = height;
			this.graphicsDevice = graphicsDevice;
			defaultEffect = content.Load<Effect>("ShadowMap");
			defaultShadowEffect = new ShadowEffect(defaultEffect);
			// Both targets hold one 32-bit float per texel: shadow receives the caster pass and
			// filter receives its filtered copy. depth is a depth buffer of the same size, bound
			// during the caster and filter passes.
			shadow = new RenderTarget2D(GraphicsDevice, width, height, 1, SurfaceFormat.Single, MultiSampleType.None, 0, RenderTargetUsage.PlatformContents);
			filter = new RenderTarget2D(GraphicsDevice, width, height, 1, SurfaceFormat.Single, MultiSampleType.None, 0, RenderTargetUsage.PlatformContents);
			depth = new DepthStencilBuffer(GraphicsDevice, width, height, DepthFormat.Depth24, MultiSampleType.None, 0);
			quad = new QuadFiller(GraphicsDevice);
		}

		public void Dispose()
		{
			shadow.Dispose();
			filter.Dispose();
			depth.Dispose();
			quad.Dispose();
		}

		public virtual void OnDrawCaster()
		{
			// Raise the event only when a handler is attached. Because these methods are virtual,
			// a subclass can draw without events.
			if (DrawCaster != null)
				DrawCaster();
		}

		public virtual void OnDrawReceiver()
		{
			if (DrawReceiver != null)
				DrawReceiver();
		}

		void DrawShadowReceiver()
		{
			GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.CornflowerBlue, 1, 0);

			// The receiver reads the filtered texture only when ESM and filtering are both on,
			// which is where the caster pass leaves its final result.
			if (settings.EsmMode && settings.FilterEnabled)
			{
				defaultEffect.Parameters["ShadowTexture"].SetValue(filter.GetTexture());
				skinEffect.Parameters["ShadowTexture"].SetValue(filter.GetTexture());
			}
			else
			{
				defaultEffect.Parameters["ShadowTexture"].SetValue(shadow.GetTexture());
				skinEffect.Parameters["ShadowTexture"].SetValue(shadow.GetTexture());
			}

			defaultEffect.CurrentTechnique = defaultEffect.Techniques[settings.EsmMode ? "EsmReceiver" : "ShadowReceiver"];
			skinEffect.CurrentTechnique = skinEffect.Techniques[settings.EsmMode ? "EsmReceiver" : "ShadowReceiver"];


			OnDrawReceiver();
		}

		void DrawShadowCaster()
		{
			// Saves the caller's target and depth buffer so they can be rebound after the shadow
			// pass. old may be null, and the cast at the end passes null through unchanged.
			var old = GraphicsDevice.GetRenderTarget(0);
			var oldDepthStencil = GraphicsDevice.DepthStencilBuffer;
			GraphicsDevice.SetRenderTarget(0, shadow);
			GraphicsDevice.DepthStencilBuffer = depth;

			// Every texel starts at 1, the value left wherever no caster is drawn.
			GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.White, 1, 0);
			var technique = settings.EsmMode ? "EsmCaster" : "ShadowCaster";
			defaultEffect.CurrentTechnique = defaultEffect.Techniques[technique];
			skinEffect.CurrentTechnique = skinEffect.Techniques[technique];

			OnDrawCaster();

			// With ESM and filtering on, the raw shadow texture is drawn into the filter target
			// through the default effect's Filter technique over a full-target quad. The shadow
			// target is switched out before its texture is bound for reading.
			if (settings.EsmMode && settings.FilterEnabled)
			{
				GraphicsDevice.SetRenderTarget(0, filter);
				defaultEffect.Parameters["ShadowTexture"].SetValue(shadow.GetTexture());
				skinEffect.Parameters["ShadowTexture"].SetValue(shadow.GetTexture());
				defaultEffect.CurrentTechnique = defaultEffect.Techniques["Filter"];
				skinEffect.CurrentTechnique = skinEffect.Techniques["Filter"];
				quad.Fill(defaultEffect);
			}

			GraphicsDevice.SetRenderTarget(0, (RenderTarget2D)old);
			GraphicsDevice.DepthStencilBuffer = oldDepthStencil;
		}

		public void DrawCasterModel(Model model)
		{
			// Draws with the default effect's current technique instead of the model's own
			// effects, copying each part's diffuse color. Every part's effect must be a
			// BasicEffect, or the cast throws.
			EffectParameter diffuseColorParameter = defaultEffect.Parameters["DiffuseColor"];

			// Begin effect to draw.
			defaultEffect.Begin();

			// Loop across each ModelMesh
			foreach (ModelMesh mesh in model.Meshes)
			{
				// Set the index buffer for each mesh
				GraphicsDevice.Indices = mesh.IndexBuffer;

				// Nested loop for each pass in effect
				foreach (EffectPass pass in defaultEffect.CurrentTechnique.Passes())
				{
					// Start current effect pass.
					pass.Begin();

					// Draw each ModelMeshPart in the mesh
					foreach (ModelMeshPart part in mesh.MeshParts)
					{
						var basicEffect = (BasicEffect)part.Effect;
						// Set the overridden DiffuseColor parameter value
						diffuseColorParameter.SetValue(basicEffect.DiffuseColor);

						// Must call CommitChanges() for effect parameters to update.
						defaultEffect.CommitChanges();

						// Explicitly set all the vertex declaration, vertex buffer, and stride
						// information for the ModelMeshPart.
						GraphicsDevice.VertexDeclaration = part.VertexDeclaration;
						GraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, 0, part.VertexStride);

						// Now draw the part using the information from the ModelMeshPart and 
						// our override effect. 
						GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
					}

					// Stop our current effect pass.
					pass.End();
				}
			}

			// End effect.
			defaultEffect.End();
		}

		public void DrawReceiverModel(Model model)
		{
			// Same as DrawCasterModel, but also passes each part's BasicEffect texture, so
			// receivers are drawn textured.
			EffectParameter diffuseColorParameter = defaultEffect.Parameters["DiffuseColor"];
			EffectParameter textureParameter = defaultEffect.Parameters["Texture"];

			// Begin effect to draw.
			defaultEffect.Begin();

			// Loop across each ModelMesh
			foreach (ModelMesh mesh in model.Meshes)
			{
				// Set the index buffer for each mesh
				GraphicsDevice.Indices = mesh.IndexBuffer;

				// Nested loop for each pass in effect
				foreach (EffectPass pass in defaultEffect.CurrentTechnique.Passes())
				{
					// Start current effect pass.
					pass.Begin();

					// Draw each ModelMeshPart in the mesh
					foreach (ModelMeshPart part in mesh.MeshParts)
					{
						var basicEffect = (BasicEffect)part.Effect;
						// Set the overridden DiffuseColor parameter value
						diffuseColorParameter.SetValue(basicEffect.DiffuseColor);
						textureParameter.SetValue(basicEffect.Texture);

						// Must call CommitChanges() for effect parameters to update.
						defaultEffect.CommitChanges();

						// Explicitly set all the vertex declaration, vertex buffer, and stride
						// information for the ModelMeshPart.
						GraphicsDevice.VertexDeclaration = part.VertexDeclaration;
						GraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, 0, part.VertexStride);

						// Now draw the part using the information from the ModelMeshPart and 
						// our override effect. 
						GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
					}

					// Stop our current effect pass.
					pass.End();
				}
			}

			// End effect.
			defaultEffect.End();
		}

		void SetCurrentTechnique(string esm, string simple)
		{
			// In ESM mode, uses the first name on both effects; otherwise the second.
			defaultEffect.CurrentTechnique = defaultEffect.Techniques[settings.EsmMode ? esm : simple];
			skinEffect.CurrentTechnique = skinEffect.Techniques[settings.EsmMode ? esm : simple];
		}

		void DrawShadowTexture()
		{
			// Shows the current shadow texture in the lower-left corner for inspection.
			SetCurrentTechnique("EsmTexture", "SimpleTexture");

			const float scale = 0.5f;

			const float x0 = -0.8f;
			const float y0 = -0.8f;

			var x1 = x0 + scale;
			// Scaling the height by the aspect ratio keeps the overlay square in pixels. On
			// 800x600, x spans 0.5 of 2 clip units (200 pixels), and y spans 0.5 * 1.333 = 0.667
			// units (also 200 pixels), ending at y1 = -0.133.
			var y1 = y0 + scale * GraphicsDevice.Viewport.AspectRatio;

			quad.Fill(defaultEffect, x0, y0, x1, y1);
		}

		void UpdateLight(Vector3 lightPosition)
		{
			var world = settings.World;

			// The light view looks from lightPosition toward the origin with +Y up, applied after
			// the world transform. The projection is square (aspect 1) between the light's near
			// and far planes.
			Matrix lightView = world * Matrix.CreateLookAt(lightPosition, Vector3.Zero, Vector3.Up);

			var lightProjection = Matrix.CreatePerspectiveFieldOfView(
				settings.LightFieldOfView,
				1,
				settings.LightNearPlane,
				settings.LightFarPlane);

			// lightViewProjection takes world space into the light's clip space. shadowTransform
			// appends offset so the result indexes the shadow texture. Both are kept in fields for
			// Setup and written to both shadow effects.
			Matrix.Multiply(ref lightView, ref lightProjection, out lightViewProjection);
			Matrix.Multiply(ref lightViewProjection, ref offset, out shadowTransform);

			defaultShadowEffect.SetupLight(lightViewProjection, shadowTransform, settings);
			skinShadowEffect.SetupLight(lightViewProjection, shadowTransform, settings);
		}

		private void SetupEffectLight(Effect effect, Matrix lightViewProjection, Matrix shadowTransform)
		{
			// Same writes as ShadowEffect.SetupLight, but looked up by name on any effect.
			var parameters = effect.Parameters;
			parameters["LightViewProjection"].SetValue(lightViewProjection);
			parameters["ShadowTransform"].SetValue(shadowTransform);
			parameters["NearPlane"].SetValue(settings.LightNearPlane);
			parameters["FarPlane"].SetValue(settings.LightFarPlane);
		}

		public void UpdateShadow()
		{
			// Pushes camera and tuning values to both effects, then the light matrices, so
			// SkinEffect must be set first.
			var world = settings.World;
			var view = settings.View;
			var projection = settings.Projection;

			var worldViewProjection = world * view * projection;

			SetupEffectShadow(defaultEffect, worldViewProjection);
			SetupEffectShadow(skinEffect, worldViewProjection);
			UpdateLight(settings.LightPosition);
		}

		void SetupEffectShadow(Effect effect, Matrix worldViewProjection)
		{
			var parameters = effect.Parameters;
			parameters["WorldViewProjection"].SetValue(worldViewProjection);
			parameters["LightPosition"].SetValue(settings.LightPosition);
			parameters["LargeConstant"].SetValue(settings.LargeConstant);
			parameters["ShadowThreshold"].SetValue(settings.ShadowThreshold);
			parameters["DepthOffset"].SetValue(settings.DepthOffset);
			// Texel size of the shadow map, e.g. 1/512 = 0.001953125 for a 512-wide map.
			parameters["InverseResolution"].SetValue(new Vector2(1.0f / width, 1.0f / height));
		}

		/// <summary>
		/// Setups parameters for rendering an object.
		/// </summary>
		public void Setup(Effect effect)
		{
			// Uses the light matrices from the most recent UpdateLight, so call it after Draw,
			// UpdateShadow or SetTransform. Before that they are zero matrices.
			effect.Parameters["ShadowTexture"].SetValue((settings.EsmMode && settings.FilterEnabled ? filter : shadow).GetTexture());

			SetupEffectLight(effect, lightViewProjection, shadowTransform);
			SetupEffectShadow(effect, settings.WorldViewProjection);
		}

		/// <summary>
		/// Draws shadow map.
		/// </summary>
		public void Draw()
		{
			// Order matters: the matrices first, then the shadow pass, whose result the receiver
			// pass and the optional overlay read.
			UpdateShadow();

			DrawShadowCaster();
			DrawShadowReceiver();

			if (settings.ShadowTextureVisible)
				DrawShadowTexture();
		}

		/// <summary>
		/// Updates world transform.
		/// </summary>
		public void SetTransform(Matrix world)
		{
			// The settings setter refreshes the cached WorldViewProjection that Setup reads;
			// UpdateShadow then pushes the new values to both effects.
			settings.World = world;
			UpdateShadow();
		}

		public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }
		public ShadowSettings Settings { get { return settings; } }

		/// <summary>
		/// Written by UpdateLight and read by Setup.
		/// </summary>
		Matrix lightViewProjection;
		Matrix shadowTransform;
	}
}
