// Stand-in for XNA Framework 3.1: ContainmentType, BoundingSphere and BoundingBox.
namespace Microsoft.Xna.Framework
{
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects,
    }

    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            this.Center = center;
            this.Radius = radius;
        }
    }

    /// <summary>
    /// Only the two corners are stored here. XNA's BoundingBox also offers Contains and Intersects.
    /// </summary>
    public struct BoundingBox
    {
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max)
        {
            this.Min = min;
            this.Max = max;
        }
    }
}
