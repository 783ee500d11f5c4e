using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#if WINDOWS_PHONE
using Microsoft.Xna.Framework.Media;
#endif
using ExponentialShadowMap;
using VolSmoke = RALRORIO.VolumetricSmoke;
using RALRORIO.Dragoon.Burn;
using NonPhotoRealistic;
using RALRORIO.XModel;

namespace RALRORIO.Dragoon
{
    class WorldDisplay : DrawableGameComponent, VolSmoke.ISceneRenderer
    {
        const bool normalDepthSeparatedDrawing = true;

        DebugSample.TimeRuler timeRuler;
        public bool FieldVisible = true;
        Model field;
        public readonly List<Actor> actors = new List<Actor>();
        SpriteBatch spriteBatch;
        Texture2D background;
        public Sound Audio;
        Transit transit;
        public Camera Camera;
        public bool FogEnabled;

        public struct Light
        {
            public Vector3 Position;
            public Vector3 DiffuseColor;
            public Vector3 Direction;

            public Light(Vector3 Position, Vector3 DiffuseColor, Vector3 Direction)
            {
                this.Position = Position;
                this.DiffuseColor = DiffuseColor;
                this.Direction = Direction;
            }
        }
        public Light Light1 = new Light(Vector3.Normalize(new Vector3(-1.0f, 3.0f, -2.0f)) * 800.0f,
            new Vector3(0.9f, 0.8f, 0.7f), Vector3.Normalize(new Vector3(-1.0f, 3.0f, 2.0f)));
        public Light Light2 = new Light(new Vector3(-1000.0f, -3000.0f, -2000.0f) * 0.2f,
            new Vector3(0.1f, 0.3f, 0.5f), Vector3.Normalize(new Vector3(-1.0f, -1.0f, 1.0f)));
        public Vector3 AmbientColor = new Vector3(0.2f, 0.2f, 0.2f);
        readonly Settings settings;
        Property<GameState> state;
        ShadowMap shadowMap;
        NonPhotoRealisticComponent shiningEdge;
        public readonly TransitControl TransitControl = new TransitControl();

        SkinEffect shadowSkinEffect;

        bool gammaEnabled = false; // dark on video
        IInput[] playerInputs = new IInput[]
        { new Input { Player = PlayerIndex.One }, new Input { Player = PlayerIndex.Two },
          new Input { Player = PlayerIndex.Three }, new Input { Player = PlayerIndex.Four } };
        AutoInput[] autoInputs = new AutoInput[] { new AutoInput((int)DateTime.Now.Ticks),
            new AutoInput((int)~DateTime.Now.Ticks) };
        EmptyInput[] emptyInputs = new EmptyInput[] { new EmptyInput(), new EmptyInput() };
        InputMode mode;

        public ShadowMap ShadowMap { get { return shadowMap; } }

        public NonPhotoRealisticComponent ShiningEdge { get { return shiningEdge; } }

        public WorldDisplay(Game game, Settings settings, BurnComponent burn,
            Transit transit, Property<GameState> state)
            : base(game)
        {
            this.settings = settings;
            this.burn = burn;
            this.transit = transit;
            this.TransitControl.Transit = transit;
            this.state = state;
        }

        public override void Initialize()
        {
            timeRuler = Helper.GetService<DebugSample.TimeRuler>(Game.Services);
            base.Initialize();

            shiningEdge.Visible = false;
        }

        void UpdateActorsLayout()
        {
            foreach (Actor actor in actors)
            {
                actor.Animator.Update(0, actor.Animator.World);
            }
        }

        void DrawNormalDepth()
        {
            var rs = GraphicsDevice.RenderState;

            {
                var m = actors[0].Animator.Model;
                foreach (SkinEffect effect in m.Effects)
                {
                    effect.BaseEffect.CurrentTechnique = effect.BaseEffect.Techniques["NormalDepth"];
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
                actors[0].CostumePlayer.Apply();
                actors[0].Animator.Draw();
            }
            {
                var m = actors[1].Animator.Model;
                foreach (SkinEffect effect in m.Effects)
                {
                    effect.BaseEffect.CurrentTechnique = effect.BaseEffect.Techniques["NormalDepth"];
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
                actors[1].CostumePlayer.Apply();
                actors[1].Animator.Draw();
            }

            {
                var m = actors[0].CardFrame.Animator.Model;
                foreach (SkinEffect effect in m.Effects)
                {
                    shadowMap.Setup(effect.BaseEffect);
                    effect.BaseEffect.CurrentTechnique = effect.BaseEffect.Techniques["NormalDepth"];
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
            }
            {
                var m = actors[1].CardFrame.Animator.Model;
                foreach (SkinEffect effect in m.Effects)
                {
                    shadowMap.Setup(effect.BaseEffect);
                    effect.BaseEffect.CurrentTechnique = effect.BaseEffect.Techniques["NormalDepth"];
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
            }
            actors[0].CardFrame.Draw();
            actors[1].CardFrame.Draw();
        }

        void DrawShadowReceiver()
        {
            var rs = GraphicsDevice.RenderState;
            rs.DepthBufferEnable = false;
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
            spriteBatch.Draw(background,
                new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height),
                null, Color.White);
            spriteBatch.End();
            rs.AlphaBlendEnable = false;
            rs.AlphaTestEnable = false;

            GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            shadowMap.Settings.SetTransform(World, Camera.View, Camera.Projection);
            shadowMap.Settings.LightPosition = Light1.Position;

            if (FieldVisible)
            {
                shadowMap.DrawReceiverModel(field);
            }

            {
                var m = actors[0].Animator.Model;
                foreach (SkinEffect effect in m.Effects)
                {
                    shadowMap.Setup(effect.BaseEffect);
                    effect.Parameters["Light1Position"].SetValue(Light1.Position);
                    effect.Parameters["FogEnabled"].SetValue(FogEnabled);
                    effect.BaseEffect.CurrentTechnique = effect.BaseEffect.Techniques[0];
                    effect.LightingSplit = false;
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
                actors[0].CostumePlayer.Apply();
                actors[0].Animator.Draw();
            }
            {
                var m = actors[1].Animator.Model;
                foreach (SkinEffect effect in m.Effects)
                {
                    shadowMap.Setup(effect.BaseEffect);
                    effect.Parameters["Light1Position"].SetValue(Light1.Position);
                    effect.Parameters["FogEnabled"].SetValue(FogEnabled);
                    effect.BaseEffect.CurrentTechnique = effect.BaseEffect.Techniques[0];
                    effect.LightingSplit = false;
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
                actors[1].CostumePlayer.Apply();
                actors[1].Animator.Draw();
            }


            {
                var m = actors[0].CardFrame.Animator.Model;
                foreach (SkinEffect effect in m.Effects)
                {
                    shadowMap.Setup(effect.BaseEffect);
                    effect.Parameters["Light1Position"].SetValue(Light1.Position);
                    effect.BaseEffect.CurrentTechnique = effect.BaseEffect.Techniques[0];
                    effect.LightingSplit = false;
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
            }
            {
                var m = actors[1].CardFrame.Animator.Model;
                foreach (SkinEffect effect in m.Effects)
                {
                    shadowMap.Setup(effect.BaseEffect);
                    effect.Parameters["Light1Position"].SetValue(Light1.Position);
                    effect.BaseEffect.CurrentTechnique = effect.BaseEffect.Techniques[0];
                    effect.LightingSplit = false;
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }
            }
            actors[0].CardFrame.Draw();
            actors[1].CardFrame.Draw();
        }

        void DrawShadowCaster()
        {
            var rs = GraphicsDevice.RenderState;
            rs.AlphaBlendEnable = false;
            rs.AlphaTestEnable = false;
            rs.DepthBufferEnable = true;
            GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;
            rs.SourceBlend = Blend.SourceAlpha;
            rs.DestinationBlend = Blend.InverseSourceAlpha;

            shadowMap.Settings.World = World;
            shadowMap.Settings.View = Camera.View;
            shadowMap.Settings.Projection = Camera.Projection;
            shadowMap.Settings.LightPosition = Light1.Position;

            if (FieldVisible)
            {
                shadowMap.DrawCasterModel(field);
            }
            actors[0].Animator.Draw(shadowSkinEffect);
            actors[1].Animator.Draw(shadowSkinEffect);
        }

        VolSmoke.SmokeRenderer smoke;
        BurnComponent burn;

        protected override void LoadContent()
        {
            shadowMap = new ShadowMap(GraphicsDevice, Game.Content, 256, 256);
            shadowMap.DrawCaster += new Action(DrawShadowCaster);
            shadowMap.DrawReceiver += new Action(DrawShadowReceiver);

            shadowSkinEffect = new SkinEffect(Game.Content.Load<Effect>("../XMContent/SkinnedModel"));
            shadowMap.SkinEffect = shadowSkinEffect.BaseEffect;

            if (gammaEnabled)
            {
                var gamma = new GammaRamp();
                var ratio = new short[256];
                for (int i = 0; i < ratio.Length; i++)
                {
                    ratio[i] = (short)(ushort)((1 - Math.Exp(-(double)i / 255 * 3)) * 65535);
                }
                gamma.SetRed(ratio);
                gamma.SetGreen(ratio);
                gamma.SetBlue(ratio);
                GraphicsDevice.SetGammaRamp(true, gamma);
            }

            spriteBatch = new SpriteBatch(GraphicsDevice);
            field = Game.Content.Load<Model>("Field");

            actors.Add(new Actor(Audio));
            actors.Add(new Actor(Audio));
            {
                var document = Game.Content.Load<XModelDocument>("../XMContent/ActorSub2");
                var model = document.ToModel(GraphicsDevice, "../XMContent", Game.Content, true);
                model.SetMeshVisible("Instrument", false);
                model.SetMeshVisible("InstrumentPanel", false);
                model.SetMeshVisible("Graph", false);
                actors[0].Animator = new Animator(model, Audio, transit);
                actors[1].Animator = new Animator(model, Audio, transit);
            }
            actors[0].Animator.Layout.BustShotRotation = Quaternion.CreateFromAxisAngle(Vector3.Up,
                MathHelper.ToRadians(-60.0f));
            actors[1].Animator.Layout.BustShotRotation = Quaternion.CreateFromAxisAngle(Vector3.Up,
                MathHelper.ToRadians(-120.0f));
            actors[1].Animator.Layout.BustShotPosition[0] = new Vector3(0, 0, 15);
            actors[0].Animator.Layout.BustShotPosition[0] = new Vector3(0, 0, -15);
            actors[1].Animator.Layout.BustShotPosition[0] = new Vector3(0, 0, 15);
            actors[0].Animator.Layout.BustShotPosition[1] = new Vector3(0, 0, -15);
            actors[1].Animator.Layout.BustShotPosition[1] = new Vector3(0, 0, 15);
            actors[0].Animator.Layout.BustShotPosition[2] = new Vector3(0, 0, -15);
            actors[1].Animator.Layout.BustShotPosition[2] = new Vector3(0, 0, 15);
            actors[0].Animator.Layout.BustShotPosition[3] = new Vector3(0, 0, -15);
            actors[1].Animator.Layout.BustShotPosition[3] = new Vector3(0, 0, 15);

            actors[0].CostumePlayer = new CostumePlayer(Game.Content, actors[0].Animator);
            actors[1].CostumePlayer = new CostumePlayer(Game.Content, actors[1].Animator);
            actors[0].CostumePlayer.Current = 0;
            actors[1].CostumePlayer.Current = 1;

            actors[0].MotionControl.Target = actors[1].MotionControl;
            actors[1].MotionControl.Target = actors[0].MotionControl;

            background = Game.Content.Load<Texture2D>("background");

            smoke = new VolSmoke.SmokeRenderer(GraphicsDevice, Game.Content, this, state);

            actors[0].Landed += new EventHandler(WorldDisplay_Landed);
            actors[1].Landed += new EventHandler(WorldDisplay_Landed);

            InputSwitcher input1 = new InputSwitcher();
            InputSwitcher input2 = new InputSwitcher();
            actors[0].MotionControl.Input = input1;
            actors[1].MotionControl.Input = input2;

            SetupInput(playerInputs[0], autoInputs[1]);

            Setup();

            {
                XModelDocument cardFrame = Game.Content.Load<XModelDocument>("../XMContent/Card/CardFrame");
                SkinModel model = cardFrame.ToModel(GraphicsDevice, "../XMContent", Game.Content, true);
                actors[0].CardFrame = new CardFrame();
                actors[0].CardFrame.Animator.Model = model;
                actors[0].CardFrame.Animator.Players.Add(new AnimationPlayer { Animation = model.Animations["Spin"] });
                actors[1].CardFrame = new CardFrame();
                actors[1].CardFrame.Animator.Model = model;
                actors[1].CardFrame.Animator.Players.Add(new AnimationPlayer { Animation = model.Animations["Spin"] });
            }

            Game.Components.Add(shiningEdge = new NonPhotoRealisticComponent(Game));
            shiningEdge.DrawNormalDepth += new Action(DrawNormalDepth);
            shiningEdge.DrawColor += new Action(DrawScene);
        }

        public void SetupInputs(BrainKind left, BrainKind right, bool inSelect)
        {
            int side = 0;
            if (left != BrainKind.Auto) side += 1;
            if (right != BrainKind.Auto) side += 2;

            IInput[] autoInputs = !inSelect ? (IInput[])this.autoInputs : (IInput[])emptyInputs;

            switch (side)
            {
                case 0: SetupInput(autoInputs[0], autoInputs[1]); break;
                case 1: SetupInput(playerInputs[(int)left.ToPlayerIndex()], autoInputs[1]); break;
                case 2: SetupInput(autoInputs[0], playerInputs[(int)right.ToPlayerIndex()]); break;
                case 3:
                    SetupInput(playerInputs[(int)left.ToPlayerIndex()],
                               playerInputs[(int)right.ToPlayerIndex()]); break;
            }
        }

        void HeadTransform(ref Vector3 translation, ref Vector3 direction, ref Vector3 up, out Matrix transform)
        {
            Vector3 right;
            Vector3.Cross(ref direction, ref up, out right);
            right.Normalize();
            Vector3.Cross(ref right, ref direction, out up);
            up.Normalize();

            transform = new Matrix();
            transform.Left = right;
            transform.Up = up;
            transform.Backward = direction;
            transform.Translation = translation;
        }

        void ControlHead()
        {
        }

        void WorldDisplay_Landed(object sender, EventArgs e)
        {
            var animator = ((Actor)sender).Animator;
            var footL = animator.SkinTransforms[animator.BodyParts[BodyPart.FootL].Index - 2].Translation;
            var footR = animator.SkinTransforms[animator.BodyParts[BodyPart.FootR].Index - 2].Translation;
            for (int i = 0; i < 16; i++)
            {
                smoke.Particles.AddParticle(footL);
            }
            for (int i = 0; i < 16; i++)
            {
                smoke.Particles.AddParticle(footR);
            }
        }

        void Setup()
        {
            actors[0].Home = Matrix.CreateRotationY(0) * Matrix.CreateTranslation(0, 0, -80);
            actors[1].Home = Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(0, 0, 80);
            actors[0].MotionControl.Flip = true;
            actors[1].MotionControl.Flip = false;
            autoInputs[0].Owner = actors[0];
            autoInputs[0].Target = actors[1];
            autoInputs[1].Owner = actors[1];
            autoInputs[1].Target = actors[0];
        }

        void SetupInput(IInput player1, IInput player2)
        {
            actors[0].MotionControl.Input.Source = player1;
            actors[1].MotionControl.Input.Source = player2;
            actors[0].MotionControl.Shock.BrainKind = actors[0].MotionControl.Input.BrainKind;
            actors[1].MotionControl.Shock.BrainKind = actors[1].MotionControl.Input.BrainKind;
        }

        public InputMode Mode
        {
            get
            {
                return mode;
            }
            protected set
            {
                mode = value;
                if (ModeChanged != null) ModeChanged(this, EventArgs.Empty);
            }
        }
        public event EventHandler ModeChanged;

        public void StartRecord()
        {
            Mode = InputMode.Record;
            actors[0].MotionControl.Input.Mode = InputMode.Record;
            actors[0].MotionControl.Input.Clear();
            actors[1].MotionControl.Input.Mode = InputMode.Record;
            actors[1].MotionControl.Input.Clear();
            Setup();
        }

        public void StartReplay()
        {
            Mode = InputMode.Replay;
            actors[0].MotionControl.Input.Mode = InputMode.Replay;
            actors[0].MotionControl.Input.Clear();
            actors[1].MotionControl.Input.Mode = InputMode.Replay;
            actors[1].MotionControl.Input.Clear();
            Setup();
        }

        public void DrawDepth()
        {
        }

        public void DrawColor()
        {
            GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            shadowMap.Draw();

            if(settings.EdgeVisible.Value)
            {
                GraphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
                foreach (Actor actor in actors)
                {
                    DrawEdge(actor, 0.25f);
                }
                GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
        }

        Matrix world = Matrix.Identity;
        public Matrix World
        {
            get
            {
                return world;
            }
            set
            {
            }
        }

        public Matrix View
        {
            get
            {
                return world;
            }
            set
            {
            }
        }

        public Matrix Projection
        {
            get
            {
                return world;
            }
            set
            {
            }
        }

        public override void Update(GameTime gameTime)
        {
            TransitControl.Update();

            smoke.Update(gameTime);

            base.Update(gameTime);
        }

        GameTime drawGameTime;
        void DrawScene()
        {
            DrawScene(drawGameTime);
        }

        void DrawScene(GameTime gameTime)
        {
            smoke.World = Matrix.Identity;
            smoke.View = Camera.View;
            smoke.Projection = Camera.Projection;
            smoke.Draw(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            drawGameTime = gameTime;
            if (!shiningEdge.Visible) DrawScene(gameTime);
        }

        void Draw(Model model)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.DirectionalLight0.Direction = Light1.Direction;
                    effect.DirectionalLight0.DiffuseColor = Light1.DiffuseColor;
                    effect.DirectionalLight1.Direction = Light2.Direction;
                    effect.DirectionalLight1.DiffuseColor = Light2.DiffuseColor;
                    effect.Parameters["World"].SetValue(Matrix.Identity);
                    effect.Parameters["View"].SetValue(Camera.View);
                    effect.Parameters["Projection"].SetValue(Camera.Projection);
                    effect.PreferPerPixelLighting = true;
                }
                mesh.Draw();
            }
        }

        void Draw(Actor actor, float normalTranslation)
        {
            ControlHead();
            foreach (SkinEffect effect in actor.Animator.Model.Effects)
            {
                effect.LightingSplit = false;
                effect.View = Camera.View;
                effect.Projection = Camera.Projection;
            }
            actor.Animator.Draw();
        }

        void DrawEdge(Actor actor, float normalTranslation)
        {
        }

        void DrawShadow(Actor actor)
        {
            foreach (SkinEffect effect in actor.Animator.Model.Effects)
            {
                effect.LightingSplit = true;
                effect.View = Camera.View;
                effect.Projection = Camera.Projection;
            }
            actor.Animator.Draw();
        }
    }
}
