/*
 * Holds the combo, state, gauge and guide displays of one actor together as plain public fields,
 * with no behaviour of its own.
 */
using System;
using Microsoft.Xna.Framework;
using RALRORIO.XModel;
using RALRORIO;
using Device = Microsoft.Xna.Framework.Graphics.GraphicsDevice;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using String = System.String;

namespace RALRORIO.Dragoon
{
    class ActorDisplay
    {
        public ComboDisplay comboDisplay;
        public ActorStateDisplay actorStateDisplay;
        public GaugeDisplay gaugeDisplay;
        public ActorGuideDisplay guideDisplay;
    }
}
