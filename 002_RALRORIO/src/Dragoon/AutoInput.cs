/*
 * Drives a computer fighter by filling a queue of button states and feeding one per Update into
 * its InputState. Behave refills the queue only when it is empty, and it chooses by priority:
 * guard while the Target is attacking, slash back when the Target flips while the Owner is
 * guarding, sometimes dodge when far apart, otherwise a random plan. Owner and Target must be
 * assigned before the first Update, since Behave reads both.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace RALRORIO.Dragoon
{
    class AutoInput : IInput
    {
        readonly InputState state = new InputState();
        public InputState State { get { return state; } }

        /// <summary>
        /// Pending inputs, one per update; an empty queue makes Behave plan again.
        /// </summary>
        readonly Queue<InputButtons> queue = new Queue<InputButtons>();

        public Actor Owner;
        public Actor Target;
        Random random;
        public AutoInput(int seed)
        {
            random = new Random(seed);
        }
        /// <summary>
        /// Coin flip redrawn for each plan, but only the random-mask plan reads it, adding Down to
        /// every mask when it is set.
        /// </summary>
        bool crouch;


        void Add(InputButtons value, int count)
        {
            for (var i = 0; i < count; i++)
                queue.Enqueue(value);
        }
        void AddRange(params InputButtons[] values)
        {
            foreach (var value in values)
                queue.Enqueue(value);
        }


        /// <summary>
        /// Each row is a sequence queued one entry per update; the default plan picks a row and
        /// follows it with idle updates.
        /// </summary>
        public readonly static InputButtons[][] presets = new InputButtons[][]
        {
            new InputButtons[]{ InputButtons.Left, InputButtons.Down, InputButtons.Left|InputButtons.Down|InputButtons.Slash },
            new InputButtons[]{ InputButtons.Down, InputButtons.Right|InputButtons.Down|InputButtons.Slash },
            new InputButtons[] { InputButtons.Slash },
            new InputButtons[] { InputButtons.Right|InputButtons.Slash },
            new InputButtons[] { InputButtons.Left|InputButtons.Slash },
            new InputButtons[] { InputButtons.Action },
            new InputButtons[] { InputButtons.Left|InputButtons.Action },
            new InputButtons[] { InputButtons.Up },
            new InputButtons[] { InputButtons.Left | InputButtons.Up },
            new InputButtons[] { InputButtons.Right | InputButtons.Up },
            new InputButtons[] { InputButtons.Dodge },
            new InputButtons[] { InputButtons.Left | InputButtons.Dodge },
        };
        public BrainKind BrainKind { get { return BrainKind.Auto; } }

        public void Update()
        {
            // Planning runs first so that a refill made in this update is used at once; if the
            // queue is still empty, the state gets None.
            Behave();

            var input = InputButtons.None;
            if (queue.Count > 0)
                input = queue.Dequeue();

            state.Update(input);
        }
        public void Behave()
        {
            var input = InputButtons.None;

            if (queue.Count <= 0)
            {
                // random.Next(10) gives the count: a draw of 3 enqueues three guards, while a draw
                // of 0 enqueues none and the next update plans again.
                if (Target.MotionControl.PreOffense > 0 || Target.MotionControl.Offense > 0)
                {
                    if (Target.MotionControl.OffenseZone == Zone.Lower)
                        for (int i = random.Next(10); (--i) >= 0; )
                            queue.Enqueue(InputButtons.Down | InputButtons.Guard);
                    else
                        for (int i = random.Next(10); (--i) >= 0; )
                            queue.Enqueue(InputButtons.Guard);

                    return;
                }
                if(Target.MotionControl.Kind == MotionKind.Flip)
                {
                    switch(Owner.MotionControl.Kind)
                    {
                        case MotionKind.Guard:
                        case MotionKind.GuardFromConfront:
                        case MotionKind.ConfrontFromGuard:
                            queue.Enqueue(InputButtons.Slash);
                            return;
                        default:
                            break;
                    }
                }
                else if (random.Next(16) == 0 && Vector3.DistanceSquared(Target.Animator.World.Translation, Owner.Animator.World.Translation) > 128 * 128)
                {
                    queue.Enqueue(InputButtons.Dodge);
                    return;
                }
                    


                if (random.Next(2) == 0)
                    crouch = true;
                else
                    crouch = false;

                // Cases 0 to 4 are specific plans; the other seven of the twelve draws fall to a
                // preset.
                switch (random.Next(12))
                {
                    case 0:
                        // Up to 2 outer passes of up to 7 inner passes, each queuing a random mask
                        // from the low ten bits.
                        for (int i = random.Next(3); (--i) >= 0; )
                            for (int j = random.Next(8); (--j) >= 0; )
                            {
                                input = (InputButtons)random.Next(1024);
                                if (crouch)
                                    input|= InputButtons.Down;
                                queue.Enqueue(input);
                            }
                        break;
                    case 1:
                        Add(InputButtons.Left, random.Next(32));
                        break;
                    case 2:
                        Add(InputButtons.Right, random.Next(32));
                        break;
                    case 3:
                        Add(InputButtons.Guard, random.Next(16));
                        break;
                    case 4:
                        Add(InputButtons.Down|InputButtons.Guard, random.Next(16));
                        break;
                    default:
                        AddRange(presets[random.Next(presets.Length)]);
                        // Idle gap of 0 to 31 updates after the preset.
                        for (int i = random.Next(32); (--i) >= 0; )
                            queue.Enqueue(InputButtons.None);
                        break;
                }
            }
        }
    }
}
