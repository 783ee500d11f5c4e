/*
 * Extension helpers shared across the game: typed service lookup, viewport size as a vector, casts
 * between player indices and brain kinds, StringBuilder rewriting, a random point on a sphere, a
 * rotation-plus-translation matrix and enum-to-string lookup through EnumStrings<T>.Instance.
 */
using System;

namespace RALRORIO.Dragoon
{
    internal static class Helper
    {
        public static T GetService<T>(this IServiceProvider services)
        {
            return (T)services.GetService(typeof(T));
        }

        public static Microsoft.Xna.Framework.Vector2 GetSize(this Microsoft.Xna.Framework.Graphics.Viewport viewport)
        {
            return new Microsoft.Xna.Framework.Vector2(viewport.Width, viewport.Height);
        }

        public static BrainKind ToBrainKind(this Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // Relies on BrainKind sharing PlayerIndex's numbering, where One through Four are 0 to
            // 3. PlayerIndex.Three becomes BrainKind value 2 and maps back to Three.
            return (BrainKind)playerIndex;
        }

        public static Microsoft.Xna.Framework.PlayerIndex ToPlayerIndex(this BrainKind brainKind)
        {
            return (Microsoft.Xna.Framework.PlayerIndex)brainKind;
        }

        public static bool IsPlayer(this BrainKind brainKind)
        {
            // Player brains are exactly the values 0 to 3 that ToPlayerIndex can map to a
            // controller; -1 or 4 returns false.
            return ((int)brainKind) > -1 && ((int)brainKind) < 4;
        }

        public static void Clear(this System.Text.StringBuilder text)
        {
            // Empties the builder by removing its whole length. Set and Format call this first so
            // they replace the contents rather than append to them.
            text.Remove(0, text.Length);
        }

        public static void Set(this System.Text.StringBuilder text, string arg0)
        {
            text.Clear();
            text.Append(arg0);
        }

        public static void Set(this System.Text.StringBuilder text, object arg0)
        {
            text.Clear();
            text.Append(arg0);
        }

        public static void Format(this System.Text.StringBuilder text, string format, object arg0)
        {
            text.Clear();
            text.AppendFormat(format, arg0);
        }

        public static void Format(this System.Text.StringBuilder text, string format, object arg0, object arg1)
        {
            text.Clear();
            text.AppendFormat(format, arg0, arg1);
        }

        public static void Format(this System.Text.StringBuilder text, string format, object arg0, object arg1, object arg2)
        {
            text.Clear();
            text.AppendFormat(format, arg0, arg1, arg2);
        }

        public static void Format(this System.Text.StringBuilder text, string format, params object[] args)
        {
            text.Clear();
            text.AppendFormat(format, args);
        }

        public static Microsoft.Xna.Framework.Vector3 NextOnSphere(this Random random, float radius)
        {
            // elevation becomes the z coordinate and r the radius of that latitude circle, so
            // x*x+y*y+z*z = radius*radius*(1-e*e) + radius*radius*e*e = radius*radius. Elevation 0
            // gives a point on the equator and elevation 1 gives (0, 0, radius).
            var elevation = (RALRORIO.Framework.MathHelper.NextSingle(random) * 2.0f) - 1.0f;
            var azimuth = random.NextDouble() * Microsoft.Xna.Framework.MathHelper.TwoPi;
            var r = (float)Math.Sqrt(1.0f - (elevation * elevation)) * radius;
            return new Microsoft.Xna.Framework.Vector3(r * (float)Math.Cos(azimuth), r * (float)Math.Sin(azimuth), elevation * radius);
        }

        public static Microsoft.Xna.Framework.Matrix CreateFromRotationPosition(Microsoft.Xna.Framework.Quaternion rotation, Microsoft.Xna.Framework.Vector3 position)
        {
            // Builds the rotation first and then overwrites the translation row, so a transformed
            // point is rotated and then moved to position.
            var result = Microsoft.Xna.Framework.Matrix.CreateFromQuaternion(rotation);
            result.Translation = position;
            return result;
        }

        public static void CreateFromRotationPosition(ref Microsoft.Xna.Framework.Quaternion rotation, ref Microsoft.Xna.Framework.Vector3 position, out Microsoft.Xna.Framework.Matrix result)
        {
            Microsoft.Xna.Framework.Matrix.CreateFromQuaternion(ref rotation, out result);
            result.Translation = position;
        }

        public static string AsString<T>(int value)
            where T : struct, IConvertible
        {
            return EnumStrings<T>.Instance[value];
        }

        public static string AsString<T>(this T value)
            where T : struct, IConvertible
        {
            return EnumStrings<T>.Instance[value];
        }
    }
}
