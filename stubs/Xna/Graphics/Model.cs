// Stand-in for XNA Framework 3.1: a model, which the stand-in always makes with no meshes.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class Model
    {
        internal Model()
        {
            // Every model here has no meshes, so loops over Meshes do nothing; XNA models hold the
            // meshes loaded from their content.
            this.Meshes = new ModelMeshCollection(new List<ModelMesh>());
        }

        public ModelMeshCollection Meshes { get; private set; }
    }

    public sealed class ModelMesh
    {
        internal ModelMesh()
        {
        }

        public ModelMeshPartCollection MeshParts { get; private set; }

        public ModelEffectCollection Effects { get; private set; }

        public IndexBuffer IndexBuffer { get; private set; }

        public VertexBuffer VertexBuffer { get; private set; }

        /// <summary>
        /// Does nothing here; XNA draws each part with its effect.
        /// </summary>
        public void Draw()
        {
        }
    }

    public sealed class ModelMeshPart
    {
        internal ModelMeshPart()
        {
        }

        public Effect Effect { get; private set; }

        public VertexDeclaration VertexDeclaration { get; private set; }

        public int VertexStride { get; private set; }

        public int BaseVertex { get; private set; }

        public int StartIndex { get; private set; }

        public int NumVertices { get; private set; }

        public int PrimitiveCount { get; private set; }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> list)
            : base(list)
        {
        }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> list)
            : base(list)
        {
        }
    }

    public sealed class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> list)
            : base(list)
        {
        }
    }
}
