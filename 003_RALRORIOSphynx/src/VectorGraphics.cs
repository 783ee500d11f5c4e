/*
 * Batches vector drawing (points, lines, filled triangles, stroked outlines, curves, ellipses)
 * into one vertex array and draws it with a BasicEffect using the matrices of the assigned Camera,
 * next to a SpriteBatch for icons and sprites. Callers set Camera, call Begin, issue draw calls
 * and finish with End. Each draw call declares a primitive kind; switching kind flushes the
 * vertices gathered so far under the old kind and restarts the sprite batch, so every change of
 * kind costs a draw call. VectorGraphicsComponent owns one instance for as long as the game's
 * content is loaded.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Sphynx
{
    /// <summary>
    /// One corner of a stroked outline for DrawPolygon; Thickness is a half-width, since the edge
    /// is offset by Thickness to each side of Position.
    /// </summary>
    public struct StrokeVertex
    {
        public Vector3 Position;
        public Color Color;
        public float Thickness;
    }

    /// <summary>
    /// Each value is used as an index into iconRectangles, so the order must match that table.
    /// </summary>
    public enum IconKind
    {
        Fixed,
        Cursor
    }

    public class VectorGraphics : IDisposable
    {
        BasicEffect effect;
        VertexDeclaration declaration;
        /// <summary>
        /// Shared vertex buffer of Chunk * 3 entries; Flush caps each primitive count so it never
        /// reads past it.
        /// </summary>
        VertexPositionColor[] vertices = new VertexPositionColor[VectorGraphics.Chunk * 3];
        int numberVertices;
        SpriteBatch spriteBatch;
        public Texture2D IconTexture;
        /// <summary>
        /// Maps a world position to viewport pixels for DrawIcon; rebuilt by every Begin, including
        /// the ones the mode setter makes.
        /// </summary>
        Matrix iconMatrix;

        /// <summary>
        /// Must be set before Begin or any draw call, since Begin and Flush read its matrices.
        /// </summary>
        public ICamera Camera { get; set; }

        public VectorGraphics(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            effect = new BasicEffect(GraphicsDevice, null);
            declaration = new VertexDeclaration(GraphicsDevice, VertexPositionColor.VertexElements);
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        public void Dispose()
        {
            declaration.Dispose();
            effect.Dispose();
            spriteBatch.Dispose();
        }
        public void Begin()
        {
            var viewport = GraphicsDevice.Viewport;
            // World, View and Projection take a point to clip space, where x and y run from -1 to
            // 1 with y up; adding (1, -1) and scaling by (width/2, -height/2) turns that into
            // pixels with y down. For an 800x600 viewport, clip (0, 0) becomes (1, -1) then (400,
            // 300), and clip (-1, 1) becomes (0, 0).
            iconMatrix = Camera.World * Camera.View * Camera.Projection
                * Matrix.CreateTranslation(1, -1, 0)
                * Matrix.CreateScale(viewport.Width * 0.5f, viewport.Height * -0.5f, 1);

            // Texture sorting defers every sprite until spriteBatch.End in Flush, so sprites
            // queued in a segment appear over that segment's vertex primitives; SaveState has the
            // device state put back when the batch ends.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

        }

        /// <summary>
        /// Lifts 2D control points to z = 1, the same depth the other Vector2 overloads use.
        /// </summary>
        public void DrawCurve(ref Vector2 p0, ref Vector2 p1, ref Vector2 p2, ref Vector2 p3, Color color)
        {
            var v0 = new Vector3(p0, 1);
            var v1 = new Vector3(p1, 1);
            var v2 = new Vector3(p2, 1);
            var v3 = new Vector3(p3, 1);
            DrawCurve(ref v0, ref v1, ref v2, ref v3, color);
        }

        /// <summary>
        /// Draws only the Catmull-Rom span between p1 and p2, with p0 and p3 shaping its tangents,
        /// as CurveSmoothness straight pieces. t runs 1/16, 2/16 up to 1, and the first piece
        /// starts from p1 itself, which is the curve at t = 0.
        /// </summary>
        public void DrawCurve(ref Vector3 p0, ref Vector3 p1, ref Vector3 p2, ref Vector3 p3, Color color)
        {
            var last = p1;
            for (int i = 1; i <= CurveSmoothness; i++)
            {
                var t = i * (1 / (float)CurveSmoothness);
                Vector3 position;
                Vector3.CatmullRom(ref p0, ref p1, ref p2, ref p3, t, out position);
                DrawLine(last, color, position, color);
                last = position;
            }
        }

        /// <summary>
        /// Index i draws the span between points[i + 1] and points[i + 2], wrapping by modulo, so n
        /// points give n spans that close the loop; an empty array draws nothing.
        /// </summary>
        public void DrawClosedCurve(Vector3[] points, Color color)
        {


            var length = points.Length;
            for (int i = 0; i < length; i++)
            {
                DrawCurve(ref points[i], ref points[(i + 1) % length], ref points[(i + 2) % length], ref points[(i + 3) % length], color);
            }
        }
        /// <summary>
        /// Joins each point to the next and the last back to the first; for 3 points that is 0-1,
        /// 1-2, 2-0.
        /// </summary>
        public void DrawClosedLine(Vector3[] points, Color color)
        {

            var length = points.Length;
            if (length <= 0)
                return;

            for (int i = 0; i < length; i++)
            {
                DrawLine(ref points[i], color, ref points[(i + 1) % length], color);
            }
        }

        /// <summary>
        /// Once the buffer holds Chunk * 3 vertices, further vertices are dropped until the next
        /// Flush empties it.
        /// </summary>
        void Add(VertexPositionColor vertex)
        {
            if (numberVertices < vertices.Length)
                vertices[numberVertices++] = vertex;
        }
        /// <summary>
        /// Writes the fields in place; numberVertices advances only after both are set.
        /// </summary>
        void Add(Vector3 position, Color color)
        {
            if (numberVertices < vertices.Length)
            {
                vertices[numberVertices].Position = position;
                vertices[numberVertices++].Color = color;
            }
        }

        public void DrawLine(Vector3 startPosition, Color startColor, Vector3 endPosition, Color endColor)
        {
            DrawLine(ref startPosition, startColor, ref endPosition, endColor);
        }
        /// <summary>
        /// Setting mode first matters: if earlier calls used another kind, their vertices are
        /// flushed before these two are added.
        /// </summary>
        public void DrawLine(ref Vector3 startPosition, Color startColor, ref Vector3 endPosition, Color endColor)
        {
            mode = Mode.Line;
            Add(startPosition, startColor);
            Add(endPosition, endColor);
        }
        public void DrawLine(Vector2 startPosition, Color startColor, Vector2 endPosition, Color endColor)
        {
            mode = Mode.Line;
            Add(new Vector3(startPosition, 1), startColor);
            Add(new Vector3(endPosition, 1), endColor);
        }
        /// <summary>
        /// Drawn as a PointList with the fixed point size set in Flush.
        /// </summary>
        public void DrawPoint(Vector3 position, Color color)
        {
            mode = Mode.Point;
            Add(position, color);
        }
        public void DrawPoint(Vector2 position, Color color)
        {
            mode = Mode.Point;
            Add(new Vector3(position, 1), color);
        }

        /// <summary>
        /// Gives the offset direction at a joint, scaled so the stroke keeps its width. a points
        /// back to the previous vertex and b on to the next; both are normalized in place, so the
        /// caller's vectors change. The unit difference b - a is turned a quarter turn in the XY
        /// plane, keeping z, then divided by the sine of its angle to a. For a = (-1,0,0), b =
        /// (0,1,0): normalized b - a is (0.707,0.707), turned (-0.707,0.707), dot with a 0.707,
        /// divisor sqrt(0.5), result (-1,1,0).
        /// </summary>
        public static void MiterJoint(ref Vector3 a, ref Vector3 b, out Vector3 result)
        {
            a.Normalize();
            b.Normalize();
            Vector3.Subtract(ref b, ref a, out result);
            result.Normalize();
            result = new Vector3(-result.Y, result.X, result.Z);
            float dot;
            Vector3.Dot(ref a, ref result, out dot);
            result = result / (float)Math.Sqrt(1 - dot * dot);
        }

        /// <summary>
        /// Strokes a closed outline as a band of triangles: point i gets a minus-side and a
        /// plus-side position at 2i and 2i + 1, and each point is joined to the next, the last to
        /// the first, by a quad of two triangles whose colors blend between the two points.
        /// </summary>
        public void DrawPolygon(params StrokeVertex[] Points)
        {
            int length = Points.Length;
            Vector3[] positions = new Vector3[Points.Length * 2];

            // With two points there is no joint to miter, so both ends are offset along the one
            // segment's perpendicular by their own thickness.
            if (Points.Length == 2)
            {
                Vector3 vector;
                Vector3.Subtract(ref Points[1].Position, ref Points[0].Position, out vector);
                vector.Normalize();
                var perpendicular = new Vector3(-vector.Y, vector.X, vector.Z);
                positions[0] = Points[0].Position - perpendicular * Points[0].Thickness;
                positions[1] = Points[0].Position + perpendicular * Points[0].Thickness;
                positions[2] = Points[1].Position - perpendicular * Points[1].Thickness;
                positions[3] = Points[1].Position + perpendicular * Points[1].Thickness;
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    // Neighbours wrap around, so the first point's previous is the last point.
                    var prev = (i + length - 1) % length;
                    var next = (i + 1) % length;
                    var point = Points[i].Position;
                    Vector3 AB;
                    Vector3 BC;
                    Vector3.Subtract(ref Points[prev].Position, ref point, out AB);
                    Vector3.Subtract(ref Points[next].Position, ref point, out BC);
                    Vector3 miter;
                    MiterJoint(ref AB, ref BC, out miter);
                    Vector3.Multiply(ref miter, Points[i].Thickness, out miter);
                    Vector3.Subtract(ref point, ref miter, out positions[i * 2]);
                    Vector3.Add(ref point, ref miter, out positions[i * 2 + 1]);
                }
            }

            mode = Mode.Polygon;
            // Emits triangles (2i, 2i+1, 2n+1) and (2n+1, 2n, 2i), where n is the next point,
            // sharing the diagonal from this point's minus side to the next point's plus side.
            for (int i = 0; i < length; i++)
            {
                var next = (i + 1) % length;
                Add(positions[i * 2], Points[i].Color);
                Add(positions[i * 2 + 1], Points[i].Color);
                Add(positions[next * 2 + 1], Points[next].Color);
                Add(positions[next * 2 + 1], Points[next].Color);
                Add(positions[next * 2], Points[next].Color);
                Add(positions[i * 2], Points[i].Color);
            }
        }

        /// <summary>
        /// Fills as a fan around Points[0]: n points give n - 2 triangles, so (0,1,2) and (0,2,3)
        /// for four points. Fewer than three points add nothing and leave the mode unchanged.
        /// </summary>
        public void FillPolygon(Color color, params Vector3[] Points)
        {
            if (Points.Length < 3)
                return;
            mode = Mode.Polygon;
            for (int i = 2; i < Points.Length; i++)
            {
                Add(Points[0], color);
                Add(Points[i - 1], color);
                Add(Points[i], color);
            }
        }

        /// <summary>
        /// Primitive kind of the vertices now in the buffer; Flush draws according to it.
        /// </summary>
        enum Mode
        {
            None,
            Point,
            Line,
            Sprite,
            Polygon
        }
        Mode _mode = Mode.None;
        /// <summary>
        /// A change of kind flushes the buffer while _mode still holds the old kind, so Flush draws
        /// those vertices as that kind, then Begin restarts the sprite batch and iconMatrix before
        /// the new kind is recorded. Setting the same kind again does nothing.
        /// </summary>
        Mode mode
        {
            get { return _mode; }
            set
            {
                if (_mode != value)
                {
                    Flush();
                    Begin();
                    _mode = value;
                }
            }
        }

        /// <summary>
        /// Draws the buffered vertices with the camera's current matrices, then ends the sprite
        /// batch, which happens even when the buffer is empty. Counts are capped to the buffer:
        /// vertices for points, pairs for lines and triples for triangles, so 7 line vertices draw
        /// 3 lines.
        /// </summary>
        void Flush()
        {
            if (numberVertices > 0)
            {
                effect.World = Camera.World;
                effect.View = Camera.View;
                effect.Projection = Camera.Projection;
                effect.VertexColorEnabled = true;
                effect.LightingEnabled = false;

                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();

                // Culling is off so triangles show whichever way they wind, since the polygon
                // methods do not fix a winding order.
                GraphicsDevice.RenderState.CullMode = CullMode.None;
                GraphicsDevice.VertexDeclaration = declaration;
                switch (mode)
                {
                    case Mode.Point:
                        GraphicsDevice.RenderState.PointSize = 5f;
                        GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.PointList, vertices, 0, Math.Min(numberVertices, VectorGraphics.Chunk * 3));
                        break;
                    case Mode.Line:

                        GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineList, vertices, 0, Math.Min(numberVertices / 2, VectorGraphics.Chunk * 3 / 2));
                        break;
                    case Mode.Polygon:
                        GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, vertices, 0, Math.Min(numberVertices / 3, VectorGraphics.Chunk));
                        break;
                }

                // Reset directly, bypassing the property, so after a draw the next draw call
                // always counts as a change of kind and restarts the batch.
                _mode = Mode.None;
                numberVertices = 0;

                effect.CurrentTechnique.Passes[0].End();
                effect.End();
            }
            // Ends the sprite batch on every Flush, so End closes it and the mode setter's Begin
            // reopens it.
            spriteBatch.End();
        }

        /// <summary>
        /// Converts the position to pixels through iconMatrix and draws the icon's source rectangle
        /// from IconTexture centered on that point, as the origin is half the rectangle's size.
        /// </summary>
        public void DrawIcon(IconKind kind, Vector2 position, Color color, float scale)
        {
            var point = Vector2.Transform(position, iconMatrix);
            var source = iconRectangles[(int)kind];
            spriteBatch.Draw(IconTexture, point, source, color, 0, new Vector2(source.Width, source.Height) * 0.5f, scale, SpriteEffects.None, 0);
        }

        public void DrawIcon(IconKind kind, Vector3 position, Color color, float scale)
        {
            var point = Vector3.Transform(position, iconMatrix);
            var source = iconRectangles[(int)kind];
            spriteBatch.Draw(IconTexture, new Vector2(point.X, point.Y), source, color, 0, new Vector2(source.Width, source.Height) * 0.5f, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws straight in screen pixels, with no camera transform.
        /// </summary>
        public void DrawSprite(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            spriteBatch.Draw(texture, position, sourceRectangle, color);
        }
        static readonly Vector2[] ellipseVertices;
        static readonly Vector2[] rectangleVertices = new Vector2[]{
            new Vector2(-1,-1),
            new Vector2(1,-1),
            new Vector2(1,1),
            new Vector2(-1,1),
        };
        /// <summary>
        /// Indexed by (int)IconKind: Fixed uses the first rectangle and Cursor the second.
        /// </summary>
        static Rectangle[] iconRectangles = new Rectangle[]{
            new Rectangle(128*1,256,128,128),
            new Rectangle(128*2,256,128,128),
        };

        /// <summary>
        /// Fills 64 points of the unit circle, 2π/64 radians apart, starting at (1, 0); every
        /// DrawEllipse overload strokes between consecutive entries.
        /// </summary>
        static VectorGraphics()
        {
            ellipseVertices = new Vector2[64];
            var between = 2 * Math.PI / ellipseVertices.Length;
            for (int i = 0; i < ellipseVertices.Length; i++)
            {
                var theta = between * i;
                ellipseVertices[i] = new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta));
            }
        }

        /// <summary>
        /// Transforms the corners of the square from (-1,-1) to (1,1) and strokes its four sides;
        /// starting from the last corner makes the first line close the outline. Uses the Vector2
        /// DrawLine, so the result sits at z = 1.
        /// </summary>
        public void DrawRectangle(Matrix transform, Color color)
        {
            Vector2 point = rectangleVertices[rectangleVertices.Length - 1];
            Vector2.Transform(ref point, ref transform, out point);
            for (int i = 0; i < rectangleVertices.Length; i++)
            {
                Vector2 nextpoint = rectangleVertices[i];
                Vector2.Transform(ref nextpoint, ref transform, out nextpoint);

                DrawLine(point, color, nextpoint, color);
                point = nextpoint;
            }
        }


        /// <summary>
        /// Starts from the last point like DrawRectangle, giving 64 segments; the circle sits at z
        /// = 0 before the transform, so the transform sets the depth.
        /// </summary>
        public void DrawEllipse(Matrix transform, Color color)
        {
            Vector3 point = new Vector3(ellipseVertices[ellipseVertices.Length - 1], 0);
            Vector3.Transform(ref point, ref transform, out point);
            for (int i = 0; i < ellipseVertices.Length; i++)
            {
                Vector3 nextpoint = new Vector3(ellipseVertices[i], 0);
                Vector3.Transform(ref nextpoint, ref transform, out nextpoint);
                DrawLine(point, color, nextpoint, color);
                point = nextpoint;
            }
        }

        public void DrawEllipse(Vector2 center, float radius, Color color)
        {
            var size = new Vector2(radius);
            DrawEllipse(center - size, center + size, color);
        }

        public void DrawEllipse(Vector2 center, Vector2 size, float rotation, Color color)
        {
            // Scale sets the radii, then rotation, then translation, which also lifts the circle
            // to z = 1 to match the 2D overloads.
            Matrix transform = Matrix.CreateScale(size.X, size.Y, 1) * Matrix.CreateRotationZ(rotation) * Matrix.CreateTranslation(center.X, center.Y, 1);

            DrawEllipse(transform, color);
        }

        /// <summary>
        /// Treats the two positions as opposite corners of the bounding box: (0,0) and (4,2) give
        /// center (2,1) and radii (2,1).
        /// </summary>
        public void DrawEllipse(Vector2 position0, Vector2 position1, Color color)
        {
            var center = position0 + position1;
            var size = position1 - position0;
            Vector2.Multiply(ref center, 0.5f, out center);
            Vector2.Multiply(ref size, 0.5f, out size);
            Vector2 point = ellipseVertices[ellipseVertices.Length - 1] * size + center;
            for (int i = 0; i < ellipseVertices.Length; i++)
            {
                Vector2 nextpoint = ellipseVertices[i] * size + center;
                DrawLine(point, color, nextpoint, color);
                point = nextpoint;
            }
        }



        /// <summary>
        /// Draws whatever is still buffered and closes the sprite batch.
        /// </summary>
        public void End()
        {
            Flush();
        }


        private GraphicsDevice GraphicsDevice;

        /// <summary>
        /// The buffer holds Chunk * 3 vertices, which is Chunk triangles.
        /// </summary>
        const int Chunk = 10922;
        const int CurveSmoothness = 16;
    }

    /// <summary>
    /// Creates the VectorGraphics when the game loads content and disposes it on unload; Batch is
    /// null before LoadContent runs.
    /// </summary>
    public class VectorGraphicsComponent : Microsoft.Xna.Framework.DrawableGameComponent
    {
        VectorGraphics batch;
        public VectorGraphicsComponent(Game game)
            : base(game)
        {

        }

        protected override void LoadContent()
        {
            batch = new VectorGraphics(GraphicsDevice);
            base.LoadContent();
        }
        protected override void UnloadContent()
        {
            batch.Dispose();
            base.UnloadContent();
        }

        public VectorGraphics Batch { get { return batch; } }
    }
}
