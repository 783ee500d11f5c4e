/*
 * Draws wireframe boxes for frustums with BasicEffect lines. Begin loads the camera matrices and
 * opens the first effect pass, each Draw maps the unit cube onto one frustum's box, and End closes
 * the pass, so Draw calls belong between those two.
 */
using System;
using Microsoft.Xna.Framework;
using RALRORIO.XModel;
using RALRORIO;
using Device = Microsoft.Xna.Framework.Graphics.GraphicsDevice;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using String = System.String;

namespace RALRORIO.Dragoon
{
    class BoundingFrustumDrawer
    {
        private readonly GraphicsDevice graphicsDevice;
        private readonly VertexDeclaration declaration;
        private readonly BasicEffect effect;
        private readonly Camera camera;

        private readonly Vector3[] vertices = new Vector3[]{
            new Vector3(-1,-1,-1),
            new Vector3(1,-1,-1),
            new Vector3(-1,1,-1),
            new Vector3(1,1,-1),

            new Vector3(-1,-1,1),
            new Vector3(1,-1,1),
            new Vector3(-1,1,1),
            new Vector3(1,1,1),
        };

        private readonly int[] faceIndices = new[]{
            //front
            0,1,2,
            2,3,0,
            //back
            6,7,5,
            5,6,4,
            //left
            0,2,4,
            4,2,6,
            //right
            5,7,3,
            5,3,1,
            //up
            1,0,5,
            5,0,4,
            //down
            2,3,7,
            2,7,6,
        };

        /// <summary>
        /// The 24 indices make 12 line segments: four edges of the z=-1 face, four of the z=1 face,
        /// and four that join them.
        /// </summary>
        private readonly int[] lineIndices = new[]{
            //front
            0,1,2,3,0,2,1,3,

            //back
            4,5,6,7,4,6,5,7,

            0,4,
            1,5,
            2,6,
            3,7,
        };

        public BoundingFrustumDrawer(GraphicsDevice graphicsDevice, Camera camera)
        {
            this.graphicsDevice = graphicsDevice;
            // A single Vector3 position at offset 0 matches the layout of the vertices array.
            declaration = new VertexDeclaration(graphicsDevice, new[] { new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0) });
            effect = new BasicEffect(graphicsDevice, null);
            this.camera = camera;
        }

        /// <summary>
        /// View and projection are set once for the batch, and the colour is set per frustum
        /// through EmissiveColor while DiffuseColor is zeroed.
        /// </summary>
        public void Begin()
        {
            effect.World = Matrix.Identity;
            effect.View = camera.View;
            effect.Projection = camera.Projection;
            effect.DiffuseColor = Vector3.Zero;

            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();
        }

        public void Draw(BoundingFrustum frustum, Vector3 color)
        {
            graphicsDevice.RenderState.DepthBufferEnable = true;
            var world = frustum.Matrix;
            // Inverting the frustum matrix recovers the body transform, which maps the corners of
            // the unit cube onto the body's box in world space.
            Matrix.Invert(ref world, out world);
            effect.World = world;
            effect.EmissiveColor = color;
            // The pass is already open, so the new World and colour take effect only after
            // CommitChanges.
            effect.CommitChanges();
            graphicsDevice.VertexDeclaration = declaration;
            graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, vertices, 0, 8, lineIndices, 0, 12);
        }

        public void End()
        {
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }
    }
}
