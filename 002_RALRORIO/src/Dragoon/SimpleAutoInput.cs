/*
 * Random player: on about one update in eight it presses a random mask of the low ten button bits,
 * otherwise nothing.
 */
using System;

namespace RALRORIO.Dragoon
{
    class SimpleAutoInput : IInput
    {
        readonly InputState state = new InputState();
        public InputState State { get { return state; } }

        /// <summary>
        /// Unseeded, so runs differ.
        /// </summary>
        Random random = new Random();

        public BrainKind BrainKind { get { return BrainKind.Auto; } }

        public void Update()
        {
            var input = InputButtons.None;

            if(random.Next(8) == 0)
                input = (InputButtons)random.Next(1024);

            state.Update(input);
        }
    }
}
