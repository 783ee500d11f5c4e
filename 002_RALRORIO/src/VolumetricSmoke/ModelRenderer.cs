/*
 * Renders a loaded model with one effect in one of two named passes, a depth pass and a color
 * pass. World, View and Projection are held in properties and written into the effect on every
 * draw, and both public draw methods share one routine that binds the model's buffers and issues a
 * single indexed draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace RALRORIO.VolumetricSmoke
{
    class ModelRenderer : ISceneRenderer
    {
        private readonly GraphicsDevice graphicsDevice;
        private readonly Model model;
        private readonly Effect modelEffect;
        private readonly EffectPass depthPass;
        private readonly EffectPass colorPass;

        public ModelRenderer(GraphicsDevice graphicsDevice, ContentManager content)
        {
            this.graphicsDevice = graphicsDevice;
            modelEffect = content.Load<Effect>("Model");
            model = content.Load<Model>("Animal");
            // Both passes are looked up by name once, from whichever technique is current on the
            // effect at load time.
            depthPass = modelEffect.CurrentTechnique.Passes["Depth"];
            colorPass = modelEffect.CurrentTechnique.Passes["Model"];
        }

        private Matrix world = Matrix.Identity;
        public Matrix World
        {
            get { return world; }
            set { world = value; }
        }

        private Matrix view = Matrix.Identity;
        public Matrix View
        {
            get { return view; }
            set { view = value; }
        }

        private Matrix projection = Matrix.Identity;
        public Matrix Projection
        {
            get { return projection; }
            set { projection = value; }
        }

        public void DrawDepth()
        {
            Draw(depthPass);
        }

        public void DrawColor()
        {
            Draw(colorPass);
        }

        private void Draw(EffectPass pass)
        {
            // The matrices are pushed on every call, so changes made between DrawDepth and
            // DrawColor take effect immediately.
            Effect effect = modelEffect;
            effect.Parameters["World"].SetValue(World);
            effect.Parameters["View"].SetValue(View);
            effect.Parameters["Projection"].SetValue(Projection);

                modelEffect.Begin();
                pass.Begin();
                
                // Only the first part of the first mesh is drawn; any other meshes or parts of the
                // model are not rendered here.
                ModelMeshPart part = model.Meshes[0].MeshParts[0];

                // The vertex buffer, declaration and index buffer are bound by hand from the mesh
                // and part instead of through the model's own draw methods.
                graphicsDevice.Vertices[0].SetSource(model.Meshes[0].VertexBuffer, 0, part.VertexStride);
                graphicsDevice.VertexDeclaration = part.VertexDeclaration;
                graphicsDevice.Indices = model.Meshes[0].IndexBuffer;
                // BaseVertex is added to every index read from StartIndex on, and the vertex range
                // from 0 spans NumVertices vertices of the part.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 
                    part.BaseVertex,
                    0, 
                    part.NumVertices, 
                    part.StartIndex, 
                    part.PrimitiveCount);
                
                pass.End();
                modelEffect.End();
            }
    }
}
