/*
 * Gives allocation-free foreach over effect passes: the struct enumerator walks an
 * EffectPassCollection by index, and its GetEnumerator returns itself, so the value returned by
 * the Passes and ForEach extensions can be used directly in a foreach statement. The foreach
 * pattern binds to the struct methods, so the enumerator is not boxed.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RALRORIO.Framework
{
    public struct EffectPassEnumerator : IEnumerator<EffectPass>
    {
        EffectPassCollection passes;
        int index;

        public EffectPassEnumerator(EffectPassCollection passes)
        {
            this.passes = passes;
            this.index = -1;
        }

        /// <summary>
        /// foreach calls this and works on the returned copy, so the original value's index does
        /// not move.
        /// </summary>
        public EffectPassEnumerator GetEnumerator()
        {
            return this;
        }

        public EffectPass Current
        {
            get
            {
                return passes[index];
            }
        }

        public void Dispose()
        {
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return passes[index];
            }
        }

        /// <summary>
        /// The index runs from -1 to Count - 1; an empty collection returns false at once since -1
        /// &gt;= -1.
        /// </summary>
        public bool MoveNext()
        {
            if (index >= passes.Count - 1)
                return false;
            index++;
            return true;
        }

        public void Reset()
        {
            index = -1;
        }
    }

    public static partial class Helper
    {
        public static EffectPassEnumerator Passes(this EffectTechnique technique)
        {
            return new EffectPassEnumerator(technique.Passes);
        }

        public static EffectPassEnumerator ForEach(this EffectPassCollection passes)
        {
            return new EffectPassEnumerator(passes);
        }
    }
}
