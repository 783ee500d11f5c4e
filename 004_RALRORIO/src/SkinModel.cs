/*
 * Holds a skinned model's meshes, bone hierarchy, motion and effects, and draws them on one
 * graphics device. Update forwards the world matrix to the bones, whose WorldTransforms and
 * SkinTransformsAsDualQuaternion the draw methods read. Draw(VectorGraphics) renders the skeleton
 * as a line to each parent plus three scaled circles per bone. The other two Draw overloads upload
 * the bones' dual-quaternion skin transforms. They then render every visible part of every visible
 * mesh as indexed triangle lists, using either each part's own effect or one shared effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO;
using RALRORIO.Framework;
using RALRORIO.Sphynx;
using MathHelper = Microsoft.Xna.Framework.MathHelper;

namespace RALRORIO
{
    public class SkinModel
    {
        /// <summary>
        /// Upper bound on bones; Animator's scratch arrays and SkinEffect's buffer of two
        /// quaternions per bone are sized from it.
        /// </summary>
        public const int MaxBones = 59;

        private readonly List<Mesh> meshes = new List<Mesh>();
		
		public List<Mesh> Meshes
		{
			get { return this.meshes; }
		}

        private GraphicsDevice graphicsDevice;
        private Motion motion;
        private Bones bones;
        private VertexDeclaration declaration;
        
        /// <summary>
        /// Places each gizmo circle at 4 times its size and in a different orientation before the
        /// bone's world transform applies; RotateX is drawn red, RotateY green and RotateZ blue.
        /// </summary>
        static Matrix RotateX = Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateScale(4.0f);
        static Matrix RotateY = Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateScale(4.0f);
        static Matrix RotateZ = Matrix.CreateScale(4.0f);

        public List<SkinEffect> Effects;
        public Animations Animations;

        public SkinModel(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            // Created once from the Vertex layout and set for every mesh, so all meshes must use
            // that vertex format.
            this.declaration = new VertexDeclaration(graphicsDevice, Vertex.VertexElements);
        }
        
        public Bones Bones
        {
            get { return this.bones; }
            set { this.bones = value; }
        }

        public Motion Motion
        {
            get { return this.motion; }
            set { this.motion = value; }
        }

        /// <summary>
        /// Shows or hides every mesh of that name.
        /// </summary>
        public void SetMeshVisible(string name, bool visible)
        {
            // Names compare with ordinal string equality; when no mesh matches, nothing changes.
            foreach (Mesh mesh in this.meshes)
            {
                if (mesh.Name == name)
                    mesh.Visible = visible;
            }
        }

        Matrix[] worldTransformations = new Matrix[SkinModel.MaxBones];

        public void Update(Matrix world)
        {
            if (Bones != null)
                Bones.Update(world);
        }

        public void Draw(VectorGraphics g)
        {
            // Nothing is drawn without bones; a root bone gets circles but no line.
            if (Bones == null)
                return;

            foreach (Bone bone in Bones.Items)
            {
                if (bone.ParentBone != null)
                    g.DrawLine(Bones.WorldTransforms[bone.Index].Translation, Color.Black,
                                  Bones.WorldTransforms[bone.ParentBone.Index].Translation, Color.Black);
                Matrix resultZ;
                Matrix resultX;
                Matrix resultY;
                // With XNA's row-vector order the gizmo matrix applies first, in bone space, and
                // the bone's world transform then carries the circle along with the bone.
                Matrix.Multiply(ref RotateZ, ref Bones.WorldTransforms[bone.Index], out resultZ);
                Matrix.Multiply(ref RotateX, ref Bones.WorldTransforms[bone.Index], out resultX);
                Matrix.Multiply(ref RotateY, ref Bones.WorldTransforms[bone.Index], out resultY);
                g.DrawEllipse(resultZ, Color.Blue);
                g.DrawEllipse(resultX, Color.Red);
                g.DrawEllipse(resultY, Color.Green);
            }
        }

        public void Draw()
        {            
            var graphicsDevice = this.graphicsDevice;
            var renderState = graphicsDevice.RenderState;

            // common states
            renderState.AlphaBlendEnable = true;
            // Alpha blending, a Greater alpha test and counter-clockwise culling are set on the
            // device for every part drawn below.
            renderState.AlphaTestEnable = true;
            renderState.AlphaFunction = CompareFunction.Greater;
            renderState.CullMode = CullMode.CullCounterClockwiseFace;
            
            // Each effect in Effects gets the same skin transforms; a part whose effect is not in
            // that list keeps whatever bones it last received.
            if (Effects != null && bones != null)
            {
                foreach (SkinEffect effect in Effects)
                {
                    effect.BonesAsDualQuaternion = bones.SkinTransformsAsDualQuaternion;
                }
            }

            graphicsDevice.VertexDeclaration = declaration;

            foreach (Mesh mesh in this.meshes)
            {
                if (mesh.Visible)
                {
                    graphicsDevice.Indices = mesh.Buffer.IndexBuffer;

                    foreach (MeshPart part in mesh.Parts)
                    {
                        if (part.Visible)
                        {
                            graphicsDevice.Vertices[0].SetSource(mesh.Buffer.VertexBuffer, 0, declaration.GetVertexStrideSize(0));

                            part.Effect.Begin();
                            EffectPassEnumerator passes = part.Effect.CurrentTechnique.Passes();
                            foreach (EffectPass pass in passes)
                            {
                                pass.Begin();

                                // The primitive count is IndexCount / 3 because each triangle uses
                                // three indices, e.g. 300 indices draw 100 triangles; the base
                                // vertex is 0.
                                graphicsDevice.DrawIndexedPrimitives(
                                    PrimitiveType.TriangleList,
                                    0, part.VertexStart, part.VertexCount,
                                    part.IndexStart, part.IndexCount / 3);

                                pass.End();
                            }
                            part.Effect.End();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Draw(), this sets no render states and calls Begin and End once around all meshes
        /// instead of once per part.
        /// </summary>
        public void Draw(SkinEffect effect)
        { 
            var graphicsDevice = this.graphicsDevice;

            // Without bones the effect keeps its previous bone values.
            if (bones != null)
                effect.BonesAsDualQuaternion = bones.SkinTransformsAsDualQuaternion;

            graphicsDevice.VertexDeclaration = declaration;

            effect.Begin();
            foreach (Mesh mesh in this.meshes)
            {
                if (mesh.Visible)
                {
                    graphicsDevice.Indices = mesh.Buffer.IndexBuffer;

                    foreach (MeshPart part in mesh.Parts)
                    {
                        if (part.Visible)
                        {
                            graphicsDevice.Vertices[0].SetSource(mesh.Buffer.VertexBuffer, 0, declaration.GetVertexStrideSize(0));

                            EffectPassEnumerator passes = effect.CurrentTechnique.Passes();
                            foreach (EffectPass pass in passes)
                            {
                                pass.Begin();

                                graphicsDevice.DrawIndexedPrimitives(
                                    PrimitiveType.TriangleList,
                                    0, part.VertexStart, part.VertexCount,
                                    part.IndexStart, part.IndexCount / 3);

                                pass.End();
                            }
                        }
                    }
                }
            }
            effect.End();
        }
    }
}
