/*
 * Runs queued callbacks one per fresh press of A on the owner player's gamepad. The component
 * stays enabled, and so is updated by XNA, only while the queue holds entries.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace RALRORIO.Dragoon
{
    class PageFeeder : GameComponent
    {
        GamePadState previous;
        GamePadState current;
        readonly Settings settings;
        readonly Queue<EventHandler> actions = new Queue<EventHandler>();

        public PageFeeder(Game game, Settings settings)
            : base(game)
        {
            this.Enabled = false;
            this.settings = settings;
        }

        public void Enqueue(EventHandler action)
        {
            if (!this.Enabled)
            {
                // An idle feeder first gets a null entry, so the first press after enabling runs
                // nothing. Enqueuing while enabled, including from inside a running action, adds
                // no null.
                this.actions.Enqueue(null);
            }
            this.actions.Enqueue(action);
            this.Enabled = true;
        }

        public override void Update(GameTime gameTime)
        {
            this.previous = this.current;
            this.current = GamePad.GetState(this.settings.OwnerPlayer.Value);
            // Fires once per press, since A must have been up last frame. Trace: an idle
            // Enqueue(a) gives [null, a]; press one drops null, and press two runs a, empties the
            // queue and disables the feeder.
            if (this.current.IsButtonDown(Buttons.A) && this.previous.IsButtonUp(Buttons.A))
            {
                if (this.actions.Count > 0)
                {
                    var action = this.actions.Dequeue();
                    if (action != null)
                    {
                        action(this, EventArgs.Empty);
                    }
                }
                if (this.actions.Count == 0)
                {
                    this.Enabled = false;
                    this.current = this.previous = default(GamePadState);
                }
            }
            base.Update(gameTime);
        }
    }
}
