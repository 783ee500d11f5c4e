/*
 * Moves a chain of bones so that the end bone's joint point approaches a goal, rotating one joint
 * at a time. Each iteration walks the parent links up from the end bone. For every bone whose kind
 * has the FloatingRotation bit, it expresses the goal and the end point in the parent's space,
 * turns the bone so that its end direction points toward the goal direction, and clamps the result
 * with the bone's constraint. It stops after maximumIterations passes, or sooner once the squared
 * distance from end to goal falls below 1e-6.
 */
using Microsoft.Xna.Framework;
using RALRORIO.Framework;

namespace RALRORIO
{
    public class InverseKinematics
    {
        /// <summary>
        /// Builds the rotation that turns the joint-to-end direction onto the joint-to-goal
        /// direction.
        /// </summary>
        static void ComputeRotation(ref Vector3 goal, ref Vector3 endPoint, ref Vector3 jointPoint, out Quaternion result)
        {
            Vector3 goalToJointPoint;
            Vector3.Subtract(ref goal, ref jointPoint, out goalToJointPoint);
            Vector3 endToJointPoint;
            Vector3.Subtract(ref endPoint, ref jointPoint, out endToJointPoint);

            result = QuaternionHelper.CreateFromDirectionToDirection(endToJointPoint, goalToJointPoint);
        }

        public void Apply(int maximumIterations, Vector3 goal, Bone end)
        {
            // Iterate as many times as necessary to bring a joint 
            // within desired accuracy.
            for (int count = 0; count < maximumIterations; count++)
            {
                Vector3 localEnd;
                Vector3 localGoal;
                // The rotation pivot is taken as the origin of the parent's space.
                Vector3 localRotationJoint = Vector3.Zero;
                Matrix transform;

                Quaternion rotation;

                Bone bone = end;
                while (bone != null)
                {
                    // A bone whose kind is exactly Static ends the walk, so bones above it are
                    // left untouched.
                    if (bone.Kind == BoneKind.Static)
                        break;
                    // FloatingRotation is 1, so this bit is set for FloatingRotation (1),
                    // FloatingRotationPosition (3), Rotation (5) and RotationPosition (7).
                    if ((bone.Kind & BoneKind.FloatingRotation) != 0)
                    {
                        // The inverse of the parent's world matrix takes world points into the
                        // space in which this bone rotates; a root bone uses identity, which is
                        // world space.
                        if (bone.ParentBone == null)
                        {
                            transform = Matrix.Identity;
                        }
                        else
                        {
                            bone.ParentBone.ComputeWorld(out transform);
                            Matrix.Invert(ref transform, out transform);
                        }

                        end.ComputeWorldJointPoint(out localEnd);

                        Vector3.Transform(ref goal, ref transform, out localGoal);

                        Vector3.Transform(ref localEnd, ref transform, out localEnd);

                        ComputeRotation(ref localGoal, ref localEnd, ref localRotationJoint, out rotation);
                        // The correction is composed with the current rotation, renormalized
                        // against drift, and then clamped to the bone's allowed range.
                        Quaternion.Multiply(ref bone.Rotation, ref rotation, out bone.Rotation);
                        bone.Rotation.Normalize();
                        bone.Rotation = bone.RotationConstraint.Clamp(bone.Rotation);
                    }
                    bone = bone.ParentBone;
                }

                // Compute distance.
                end.ComputeWorldJointPoint(out localEnd);
                float distanceSquared;
                // A squared threshold of 1e-6 means the end must be within 0.001 units of the
                // goal.
                Vector3.DistanceSquared(ref localEnd, ref goal, out distanceSquared);
                // used to set the accuracy of the IKbone
                if (distanceSquared < 1e-06)
                {
                    return;
                }
            }
        }
    }
}
