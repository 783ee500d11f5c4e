/*
 * Checks the number formatting of StringBuilder.AppendCustom, the quaternion and dual-quaternion
 * helpers, and the interpolation of AnimationKeys, each against a value worked out by hand. The
 * Near helpers compare floats component by component to four decimal places, because these results
 * are not exact.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using RALRORIO.Framework;
using Xunit;

namespace Dragoon.Tests
{
    // 005: the rules the game's displays and animations rest on.
    public class FrameworkTests
    {
        [Fact]
        public void AppendCustomPadsToTheDigitCount()
        {
            var text = new StringBuilder("0:");
            // The width 2 pads 7 with one '0', so "0:" becomes "0:07".
            text.AppendCustom(7, 2, '0');
            Assert.Equal("0:07", text.ToString());
        }

        [Fact]
        public void AppendCustomCountsTheSignInTheDigitsAndWritesTheSmallestNumber()
        {
            var text = new StringBuilder();
            // The sign takes one of the 3 places: -5 gives "-05". int.MinValue is checked because
            // its negation does not fit in an int.
            text.AppendCustom(-5, 3, '0');
            text.Append(' ');
            text.AppendCustom(int.MinValue);
            Assert.Equal("-05 -2147483648", text.ToString());
        }

        [Fact]
        public void QuaternionExpUndoesLog()
        {
            // Unit axis (1, 2, 3) normalised, angle 1.2 radians; Exp of Log must give the rotation
            // back.
            Quaternion rotation = Quaternion.CreateFromAxisAngle(Vector3.Normalize(new Vector3(1, 2, 3)), 1.2f);
            Quaternion log;
            Quaternion result;
            QuaternionHelper.Log(ref rotation, out log);
            QuaternionHelper.Exp(ref log, out result);
            Near.Equal(rotation, result);
        }

        [Fact]
        public void DualQuaternionTurnsBackIntoItsMatrix()
        {
            Quaternion rotation = Quaternion.CreateFromAxisAngle(Vector3.Normalize(new Vector3(1, 2, 3)), 1.2f);
            Vector3 position = new Vector3(4, -5, 6);
            DualQuaternion dual;
            Matrix result;
            // In XNA's row-vector order the product rotates first and then moves by (4, -5, 6),
            // which is what the dual quaternion must rebuild.
            DualQuaternion.CreateFromRotationPosition(ref rotation, ref position, out dual);
            MatrixHelper.CreateFromDualQuaternion(ref dual, out result);
            Near.Equal(Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(position), result);
        }

        [Fact]
        public void RotationBetweenOppositeDirectionsTurnsOneIntoTheOther()
        {
            // Up and -Up are exactly opposite, so no single axis is fixed: any axis at right
            // angles to Up turns one into the other. The test checks only where Up ends.
            Quaternion rotation = QuaternionHelper.CreateFromDirectionToDirection(Vector3.Up, -Vector3.Up);
            Near.Equal(-Vector3.Up, Vector3.Transform(Vector3.Up, Matrix.CreateFromQuaternion(rotation)));
        }

        /// <summary>
        /// Two keys: at time 0 the identity at the origin, at time 10 a quarter turn about Z at (0,
        /// 4, 0).
        /// </summary>
        static AnimationKeys Track()
        {
            var keys = new AnimationKeys();
            keys.SetKeys(new List<AnimationKey>
            {
                new AnimationKey { Time = 0, Pose = new Pose { Rotation = Quaternion.Identity } },
                new AnimationKey { Time = 10, Pose = new Pose { Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)Math.PI / 2), Position = new Vector3(0, 4, 0) } },
            });
            // A Duration of 20 leaves 10 time units after the last key, over which the pose
            // returns to the first key.
            keys.Duration = 20;
            return keys;
        }

        [Fact]
        public void AnimationKeysHalfwayBetweenTwoKeysGiveTheHalfwayPose()
        {
            // Time 5 is halfway from 0 to 10: an eighth of a turn, pi/4, and position (0, 2, 0).
            Pose pose = Track()[5];
            Near.Equal(Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)Math.PI / 4), pose.Rotation);
            Near.Equal(new Vector3(0, 2, 0), pose.Position);
        }

        [Fact]
        public void AnimationKeysAfterTheLastKeyGoBackToTheFirstByTheDuration()
        {
            // Time 15 is 5 of the 10 units from the last key back to the first, so it is halfway
            // and gives the same pose as time 5.
            Pose pose = Track()[15];
            Near.Equal(Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)Math.PI / 4), pose.Rotation);
            Near.Equal(new Vector3(0, 2, 0), pose.Position);
        }
    }

    /// <summary>
    /// Compares values component by component, each rounded to 4 decimal places. A quaternion and
    /// its negation stand for the same rotation but fail here, since signs are compared too.
    /// </summary>
    static class Near
    {
        /// <summary>
        /// The arrays are built from the same members in the same order, so index i names the same
        /// component in both.
        /// </summary>
        static void Equal(float[] expected, float[] actual)
        {
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 4);
        }

        public static void Equal(Vector3 expected, Vector3 actual)
        {
            Equal(new[] { expected.X, expected.Y, expected.Z }, new[] { actual.X, actual.Y, actual.Z });
        }

        public static void Equal(Quaternion expected, Quaternion actual)
        {
            Equal(new[] { expected.X, expected.Y, expected.Z, expected.W }, new[] { actual.X, actual.Y, actual.Z, actual.W });
        }

        public static void Equal(Matrix expected, Matrix actual)
        {
            Equal(new[] { expected.M11, expected.M12, expected.M13, expected.M14, expected.M21, expected.M22, expected.M23, expected.M24,
                          expected.M31, expected.M32, expected.M33, expected.M34, expected.M41, expected.M42, expected.M43, expected.M44 },
                  new[] { actual.M11, actual.M12, actual.M13, actual.M14, actual.M21, actual.M22, actual.M23, actual.M24,
                          actual.M31, actual.M32, actual.M33, actual.M34, actual.M41, actual.M42, actual.M43, actual.M44 });
        }
    }
}
