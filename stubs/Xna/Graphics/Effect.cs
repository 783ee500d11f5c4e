// Stand-in for XNA Framework 3.1: effects whose parameters, techniques and passes are made by name on first use.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : GraphicsResource
    {
        internal Effect(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
            // A new effect here starts with no parameters and one unnamed technique holding one
            // unnamed pass; XNA fills these from the compiled effect.
            this.Parameters = new EffectParameterCollection(0);
            this.Techniques = new EffectTechniqueCollection();
            this.CurrentTechnique = this.Techniques[0];
        }

        public EffectParameterCollection Parameters { get; private set; }

        public EffectTechniqueCollection Techniques { get; private set; }

        public EffectTechnique CurrentTechnique { get; set; }

        public Effect Clone(GraphicsDevice device)
        {
            var clone = new Effect(device);
            foreach (var pair in this.Parameters.ByName)
            {
                clone.Parameters[pair.Key].Value = pair.Value.Value;
            }
            return clone;
        }

        /// <summary>
        /// Begin, End and CommitChanges do nothing in this stub; XNA applies the effect's state to
        /// the device.
        /// </summary>
        public void Begin()
        {
        }

        public void Begin(SaveStateMode saveStateMode)
        {
        }

        public void End()
        {
        }

        public void CommitChanges()
        {
        }
    }

    public sealed class EffectPool
    {
    }

    public sealed class EffectParameter
    {
        private EffectParameterCollection elements;

        internal object Value;

        public EffectParameterCollection Elements
        {
            // Built on first read with fifteen empty entries whatever the parameter is; in XNA the
            // element count follows the parameter's declared array size.
            get { return this.elements ?? (this.elements = new EffectParameterCollection(15)); }
        }

        public void SetValue(bool value) { this.Value = value; }

        public void SetValue(float value) { this.Value = value; }

        public void SetValue(Vector2 value) { this.Value = value; }

        public void SetValue(Vector3 value) { this.Value = value; }

        public void SetValue(Matrix value) { this.Value = value; }

        public void SetValue(Texture value) { this.Value = value; }

        public void SetValue(float[] value) { this.Value = value?.Clone(); }

        public void SetValue(Vector2[] value) { this.Value = value?.Clone(); }

        public void SetValue(Matrix[] value) { this.Value = value?.Clone(); }

        public void SetValue(Quaternion[] value) { this.Value = value?.Clone(); }

        public bool GetValueBoolean() { return this.Value is bool value && value; }

        public float GetValueSingle() { return this.Value is float value ? value : 0; }

        public Vector3 GetValueVector3() { return this.Value is Vector3 value ? value : default(Vector3); }

        public Matrix GetValueMatrix() { return this.Value is Matrix value ? value : default(Matrix); }

        public Texture2D GetValueTexture2D() { return this.Value as Texture2D; }
    }

    public sealed class EffectParameterCollection
    {
        private readonly List<EffectParameter> list = new List<EffectParameter>();

        internal readonly Dictionary<string, EffectParameter> ByName = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection(int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.list.Add(new EffectParameter());
            }
        }

        public int Count
        {
            get { return this.list.Count; }
        }

        public EffectParameter this[int index]
        {
            get { return this.list[index]; }
        }

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                // An unknown name adds a new parameter here, so lookups never give null; XNA
                // returns null for a name the effect lacks.
                if (!this.ByName.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    this.ByName.Add(name, parameter);
                    this.list.Add(parameter);
                }
                return parameter;
            }
        }
    }

    public sealed class EffectTechnique
    {
        internal EffectTechnique(string name)
        {
            this.Name = name;
            this.Passes = new EffectPassCollection();
        }

        internal string Name { get; private set; }

        public EffectPassCollection Passes { get; private set; }
    }

    public sealed class EffectTechniqueCollection
    {
        private readonly List<EffectTechnique> list = new List<EffectTechnique> { new EffectTechnique(null) };

        internal EffectTechniqueCollection()
        {
        }

        public EffectTechnique this[int index]
        {
            get { return this.list[index]; }
        }

        public EffectTechnique this[string name]
        {
            get
            {
                // An unknown name adds a technique here instead of giving null as XNA does, and
                // pass lookups below work the same way.
                var technique = this.list.Find(t => t.Name == name);
                if (technique == null)
                {
                    technique = new EffectTechnique(name);
                    this.list.Add(technique);
                }
                return technique;
            }
        }
    }

    public sealed class EffectPass
    {
        internal EffectPass(string name)
        {
            this.Name = name;
        }

        internal string Name { get; private set; }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public sealed class EffectPassCollection
    {
        private readonly List<EffectPass> list = new List<EffectPass> { new EffectPass(null) };

        internal EffectPassCollection()
        {
        }

        public int Count
        {
            get { return this.list.Count; }
        }

        public EffectPass this[int index]
        {
            get { return this.list[index]; }
        }

        public EffectPass this[string name]
        {
            get
            {
                var pass = this.list.Find(p => p.Name == name);
                if (pass == null)
                {
                    pass = new EffectPass(name);
                    this.list.Add(pass);
                }
                return pass;
            }
        }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device)
        {
            this.DirectionalLight0 = new BasicDirectionalLight();
            this.DirectionalLight1 = new BasicDirectionalLight();
        }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        public Vector3 DiffuseColor { get; set; }

        public Vector3 EmissiveColor { get; set; }

        public Texture2D Texture { get; set; }

        public bool TextureEnabled { get; set; }

        public bool VertexColorEnabled { get; set; }

        public bool LightingEnabled { get; set; }

        public bool PreferPerPixelLighting { get; set; }

        public BasicDirectionalLight DirectionalLight0 { get; private set; }

        public BasicDirectionalLight DirectionalLight1 { get; private set; }

        public void EnableDefaultLighting()
        {
            // Only turns lighting on here; XNA also sets default light directions and colors.
            this.LightingEnabled = true;
        }
    }

    public sealed class BasicDirectionalLight
    {
        internal BasicDirectionalLight()
        {
        }

        public Vector3 Direction { get; set; }

        public Vector3 DiffuseColor { get; set; }
    }
}
