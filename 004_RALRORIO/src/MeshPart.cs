/*
 * Describes a named range of a mesh's vertices and indices that is drawn with its own effect and
 * can be hidden.
 */
namespace RALRORIO
{
	public class MeshPart
	{
		public string Name;
		public int VertexStart;
		public int VertexCount;
		public int IndexStart;
		public int IndexCount;
		public SkinEffect Effect;
		public bool Visible = true;
	}
}
