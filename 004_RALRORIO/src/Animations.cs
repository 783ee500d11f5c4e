/*
 * Holds the list of clips it is given, not a copy, and looks one up by name.
 */
using System.Collections.Generic;

namespace RALRORIO
{
    public class Animations
    {
        private readonly List<Animation> items;

        public Animations(List<Animation> items)
        {
            this.items = items;
        }

        public List<Animation> Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// Returns null when no animation has that name.
        /// </summary>
        public Animation this[string name]
        {
            // With duplicate names, the first one in list order is returned.
            get { return this.items.Find(delegate(Animation value) { return value.Name == name; }); }
        }
    }
}
