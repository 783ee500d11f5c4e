/*
 * Wraps a shader Effect for skinned drawing. It caches the effect's named parameters once and
 * exposes them as typed properties that read from or write to the effect directly. Bone transforms
 * reach the Bones parameter as dual quaternions. They come either as a ready-made array, or as
 * matrices converted into a reused buffer with two quaternions per bone: the real part, then the
 * dual part. Begin and End bracket the use of the effect's passes, and Begin asks the effect to
 * save device state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RALRORIO;
using RALRORIO.Framework;

namespace RALRORIO
{
    public class SkinEffect
    {
        public Effect BaseEffect { get; private set; }

        public Material Material;

        /// <summary>
        /// Each bone takes two consecutive slots, so bone i's real part sits at 2i and its dual
        /// part at 2i+1; the buffer holds MaxBones * 2 = 118 quaternions.
        /// </summary>
        private const int BoneStride = 2;
        private Quaternion[] boneArray = new Quaternion[SkinModel.MaxBones * BoneStride];

        private EffectParameter cameraPosition;
        private EffectParameter view;
        private EffectParameter projection;
        private EffectParameter bones;
        private EffectParameter texture;
        private EffectParameter normalTexture;
        private EffectParameter diffuseColor;
        private EffectParameter emissiveColor;
        private EffectParameter specularColor;
        private EffectParameter specularPower;
        private EffectParameter lightingSplit;

        /// <summary>
        /// Parameters are looked up by name only here, and the cached fields are later used without
        /// checks, so the effect must declare each name that is used.
        /// </summary>
        public SkinEffect(Effect effect)
        {
            this.BaseEffect = effect;

            this.cameraPosition = BaseEffect.Parameters["CameraPosition"];
            this.view = BaseEffect.Parameters["View"];
            this.projection = BaseEffect.Parameters["Projection"];
            this.bones = BaseEffect.Parameters["Bones"];
            this.texture = BaseEffect.Parameters["Texture"];
            this.normalTexture = BaseEffect.Parameters["NormalTexture"];
            this.diffuseColor = BaseEffect.Parameters["DiffuseColor"];
            this.emissiveColor = BaseEffect.Parameters["EmissiveColor"];
            this.specularColor = BaseEffect.Parameters["SpecularColor"];
            this.specularPower = BaseEffect.Parameters["SpecularPower"];
            this.lightingSplit = BaseEffect.Parameters["LightingSplit"];
        }

        public bool LightingSplit
        {
            get
            {
                return this.lightingSplit.GetValueBoolean();
            }
            set
            {
                this.lightingSplit.SetValue(value);
            }
        }

        public Vector3 CameraPosition
        {
            get
            {
                return this.cameraPosition.GetValueVector3();
            }
            set
            {
                this.cameraPosition.SetValue(value);
            }
        }

        public Vector3 DiffuseColor
        {
            get
            {
                return this.diffuseColor.GetValueVector3();
            }
            set
            {
                this.diffuseColor.SetValue(value);
            }
        }

        public Vector3 EmissiveColor
        {
            get
            {
                return this.emissiveColor.GetValueVector3();
            }
            set
            {
                this.emissiveColor.SetValue(value);
            }
        }

        public Vector3 SpecularColor
        {
            get
            {
                return this.specularColor.GetValueVector3();
            }
            set
            {
                this.specularColor.SetValue(value);
            }
        }

        public float SpecularPower
        {
            get
            {
                return this.specularPower.GetValueSingle();
            }
            set
            {
                this.specularPower.SetValue(value);
            }
        }

        public Texture2D Texture
        {
            get 
            { 
                return this.texture.GetValueTexture2D(); 
            }
            set
            {
                this.texture.SetValue(value);
            }
        }

        public Texture2D NormalTexture
        {
            get 
            { 
                return this.normalTexture.GetValueTexture2D(); 
            }
            set 
            { 
                this.normalTexture.SetValue(value); 
            }
        }

        /// <summary>
        /// Write-only; it passes an array already laid out as real and dual parts straight through,
        /// as SkinModel's draw methods do.
        /// </summary>
        public Quaternion[] BonesAsDualQuaternion 
        {
            set 
            { 
                this.bones.SetValue(value);
            }
        }

        /// <summary>
        /// Write-only; value.Length must not exceed MaxBones, because bone i writes slots 2i and
        /// 2i+1 of the fixed buffer.
        /// </summary>
        public Matrix[] Bones
        {
            set
            {
                for (int i = 0; i < value.Length; i++)
                {
                    int index = i * BoneStride;

                    Quaternion rotation;
                    // Rotation and translation are taken from the matrix separately, and the dual
                    // quaternion carries only those two, not scale.
                    Vector3 position = value[i].Translation;
                    Quaternion.CreateFromRotationMatrix(ref value[i], out rotation);
                    DualQuaternion q;
                    DualQuaternion.CreateFromRotationPosition(ref rotation, ref position, out q);
                    boneArray[index + 0] = q.Real;
                    boneArray[index + 1] = q.Dual;
                }

                // The whole buffer is uploaded each time, so slots past value.Length keep whatever
                // an earlier assignment left in them.
                this.bones.SetValue(boneArray);
            }
        }

        public Matrix View
        {
            get 
            { 
                return this.view.GetValueMatrix(); 
            }
            set 
            { 
                this.view.SetValue(value); 
            }
        }

        public Matrix Projection
        {
            get 
            { 
                return this.projection.GetValueMatrix();
            }
            set 
            { 
                this.projection.SetValue(value); 
            }
        }

        /// <summary>
        /// SaveStateMode.SaveState has the effect restore the device states that its passes change
        /// when End is called.
        /// </summary>
        public void Begin()
        {
            this.BaseEffect.Begin(SaveStateMode.SaveState);
        }

        public void End()
        {
            this.BaseEffect.End();
        }

        /// <summary>
        /// Raw access to parameters that have no typed property here.
        /// </summary>
        public EffectParameterCollection Parameters
        {
            get { return this.BaseEffect.Parameters; }
        }

        public EffectTechnique CurrentTechnique
        {
            get { return this.BaseEffect.CurrentTechnique; }
        }
    }
}
