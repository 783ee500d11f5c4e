/*
 * Swaps the skin texture of an animated model. Two skin textures are loaded up front, and the
 * model effect whose material is named Skin is found once. Apply then puts the texture at index
 * Current onto that effect.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO.Framework;

namespace RALRORIO.Dragoon
{
    class CostumePlayer
    {
        private Animator animator;
        private SkinEffect effect;
        private List<Costume> items = new List<Costume>();
        public int Current;
        public CostumePlayer(ContentManager content, Animator animator)
        {
            this.animator = animator;
            this.items.Add(new Costume(content) { Skin = "../XMContent/Skin0" });
            this.items.Add(new Costume(content) { Skin = "../XMContent/Skin1" });
            this.effect = CostumePlayer.Find(this.animator, "Skin");
        }

        /// <summary>
        /// Set Current before calling this. Only indexes 0 and 1 exist; any other index makes the
        /// list indexer throw.
        /// </summary>
        public void Apply()
        {
            this.effect.Texture = this.items[this.Current].SkinTexture;
        }

        static private SkinEffect Find(Animator animator, String name)
        {
            return animator.Model.Effects.Find(delegate(SkinEffect value) { return value.Material.Name == name; });
        }
    }

    class Costume
    {
        readonly private ContentManager content;
        public Costume(ContentManager content)
        {
            this.content = content;
        }

        public Texture2D SkinTexture;
        /// <summary>
        /// Assigning Skin loads the texture at once through the content manager. The property has
        /// no getter.
        /// </summary>
        public String Skin { set { this.SkinTexture = this.content.Load<Texture2D>(value); } }
    }
}
