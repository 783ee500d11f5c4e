/*
 * Holds a list of animation key tracks; Keys returns the same list instance, so callers change it
 * in place.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RALRORIO.Framework;

namespace RALRORIO
{
    public class Motion
    {
        private List<AnimationKeys> animationKeys = new List<AnimationKeys>();
        public List<AnimationKeys> Keys
        {
            get { return this.animationKeys; }
        }
    }
}
