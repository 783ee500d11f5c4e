// Stand-in for XNA Framework 3.1: the game's services, one per type.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            // No check that provider is of the given type, which XNA makes.
            this.services.Add(type, provider);
        }

        public object GetService(Type type)
        {
            object provider;
            this.services.TryGetValue(type, out provider);
            return provider;
        }
    }
}
