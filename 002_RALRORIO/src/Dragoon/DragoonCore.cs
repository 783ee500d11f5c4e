/*
 * Builds and wires the fighting game's components, drives its screen flow (title prompt, main
 * menu, settings, character ring selection, auto demo, credits, trial promotion) and resolves
 * contact between the two actors every frame. The constructor creates every component and adds it
 * to Game.Components, and LoadContent then links the displays, colliders and referee to
 * worldDisplay.actors. Update ticks a one-slot delayed event timer, handles Start/Escape input
 * and, while gameState is Play, turns frustumCollider's stopper values into hits, guards and
 * knock-back before updating both actors. The shared gameState property is handed to the camera,
 * world, sparks, shocks and timer, so setting it here switches them all together. Menu handlers
 * end in OpenTitle, OpenMainMenu, ShowSelector or StartNewGame, each of which sets gameMode plus
 * the curtain, title, ribbon and game-over velocities.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DebugSample;

namespace RALRORIO.Dragoon
{
    /// <summary>
    /// Top-level game component; only indices 0 and 1 of the actor list are ever used, as left and
    /// right fighter.
    /// </summary>
    class DragoonCore : DrawableGameComponent
    {
        /// <summary>
        /// Receives both actors in LoadContent and is updated only while gameState is Play, just
        /// before the actors themselves.
        /// </summary>
        readonly FieldCollider fieldCollider;

        /// <summary>
        /// Left and Right are assigned in LoadContent; its Update runs every frame and reports a
        /// stopper amount and contact position per actor.
        /// </summary>
        readonly FrustumCollider frustumCollider = new FrustumCollider();
        /// <summary>
        /// Groups the left actor's HUD components; the fields are filled by the Components.Add
        /// expressions in the constructor.
        /// </summary>
        readonly ActorDisplay actorDisplay0 = new ActorDisplay();
        /// <summary>
        /// Groups the right actor's HUD components; LoadContent flips its gauge and state display.
        /// </summary>
        readonly ActorDisplay actorDisplay1 = new ActorDisplay();
        readonly TimeDisplay timeDisplay;
        readonly RefereeDisplay refereeDisplay;
        readonly FrustumColliderDisplay frustumColliderDisplay;
        readonly PageFeeder pageFeeder;
        /// <summary>
        /// Shares gameState (set in LoadContent) and is handed to both TimeDisplay and the Referee.
        /// </summary>
        readonly ElapseTimeCounter timer = new ElapseTimeCounter();

        readonly Sound audio = new Sound();
        readonly Splatter splatter;
        readonly Curtain curtain;
        readonly TitleScreen title;
        readonly InstructionsScreen instructions;
        readonly GameOverScreen gameOver;
        readonly PromotionScreen promotion;
        readonly CreditsScreen credits;
        readonly RALRORIO.Dragoon.RingSelect.ActorSelectors actorSelectors;
        readonly FlashSpark spark;
        readonly WideSpark damageSpark;
        readonly WorldDisplay worldDisplay;
        /// <summary>
        /// One settings object shared by most components; the MenuSettings handlers toggle its
        /// properties in place.
        /// </summary>
        readonly Settings settings = new Settings();
        readonly RALRORIO.Dragoon.Burn.BurnComponent burn;
        readonly RALRORIO.Dragoon.Burn.BurnFinishComponent burnFinish;
        /// <summary>
        /// Fills in costumes for selectors that did not complete their choice, avoiding costumes
        /// already taken.
        /// </summary>
        readonly AutoCostumeSelector autoCostumeSelector = new AutoCostumeSelector();

        /// <summary>
        /// Reused buffer for the settings labels in ReopenMenuSettings.
        /// </summary>
        readonly System.Text.StringBuilder menuText = new System.Text.StringBuilder();
        readonly KeyboardInput keyboardInput = new KeyboardInput();
        /// <summary>
        /// Tracks all four pads for Start-press edge detection in HandleInput.
        /// </summary>
        readonly GamePadWatcher watcher = new GamePadWatcher();
        readonly Microsoft.Xna.Framework.GraphicsDeviceManager graphics;
        Camera camera;
        BloomPostprocess.BloomComponent bloom;
        IconDisplay iconDisplay;
        RecorderDisplay recorderDisplay;
        RALRORIO.Dragoon.RibbonDisplay ribbonDisplay;
        /// <summary>
        /// Created with Play, but the constructor ends in OpenTitle, which sets Stop before the
        /// first update.
        /// </summary>
        public readonly Property<GameState> gameState = new Property<GameState>(GameState.Play);
        /// <summary>
        /// True while the ring selector is showing, so Update keeps animating the actors although
        /// gameState is Stop.
        /// </summary>
        bool isFreePlaying;
        /// <summary>
        /// Decides which menu Start opens, where the instructions return to, which settings items
        /// are offered and whether IsGameCompleted can be true.
        /// </summary>
        GameMode gameMode;
        TitleDisplay titleDisplay;
        readonly PerformanceDisplay performanceDisplay;
        readonly MenuDisplay menu;
        MusicPlayer music;
        /// <summary>
        /// Shared zero-item array passed to ShowMenu wherever no menu entries should be offered.
        /// </summary>
        private static readonly MenuDisplay.Item[] emptyMenu = new MenuDisplay.Item[] {};
        private TimeRuler timeRuler;
        /// <summary>
        /// Alias of worldDisplay.actors, taken in the constructor; code indexes only 0 and 1.
        /// </summary>
        List<Actor> actors;
        FrustumColliderDrawer frustumColliderDrawer;

        GameComponentCollection Components
        {
            get { return Game.Components; }
        }

        public DragoonCore(Game game)
            : base(game)
        {
            // The cast requires the registered IGraphicsDeviceManager service to be a
            // GraphicsDeviceManager, otherwise it throws.
            this.graphics = (GraphicsDeviceManager)
                Game.Services.GetService(typeof(IGraphicsDeviceManager));
            // All construction runs inside this using block; the pendulum object is disposed when
            // the block ends, before OpenTitle runs.
            using (new AsynchronousNowLoadingAnimationPendulum(game))
            {
                // Assigned here rather than in a field initializer because it needs the instance
                // field audio, which an initializer cannot reference.
                fieldCollider = new FieldCollider(audio);
                // The camera receives gameState now but is added to Components only later, after
                // the world, HUD and referee displays.
                camera = new Camera(Game, settings, gameState);

                Components.Add(new GamerServicesComponent(Game));
                Components.Add(music = new MusicPlayer(Game));
                Components.Add(pageFeeder = new PageFeeder(Game, settings));
                Components.Add(burn = new RALRORIO.Dragoon.Burn.BurnComponent(Game));
                Components.Add(worldDisplay = new WorldDisplay(
                    Game, settings,
                    burn, camera.Transit, gameState)
                {
                    Audio = this.audio
                });
                // Both actors' shocks follow gameState and the vibration setting; the two
                // subscriptions below make VibrationSettingsChanged run when either value changes.
                worldDisplay.actors[0].MotionControl.Shock.State = gameState;
                worldDisplay.actors[0].MotionControl.Shock.VibrationEnabled =
                    settings.VibrationEnabled;
                worldDisplay.actors[1].MotionControl.Shock.VibrationEnabled =
                    settings.VibrationEnabled;
                worldDisplay.actors[1].MotionControl.Shock.State = gameState;
                gameState.ValueChanged +=
                    new EventHandler(VibrationSettingsChanged);
                settings.VibrationEnabled.ValueChanged +=
                    new EventHandler(VibrationSettingsChanged);
                Components.Add(splatter = new Splatter(Game));
                // Guard sparks; GuardDamage adds one per tenth of damage.
                Components.Add(spark = new FlashSpark(Game, camera,
                    new Vector3(0.7f, 0.3f, 0.1f), gameState));
                // Hit sparks; ReceiveDamage adds one per tenth of damage.
                Components.Add(damageSpark = new WideSpark(Game, camera,
                    new Vector3(0.8f, 0.1f, 0f), gameState));
                Components.Add(burnFinish =
                    new RALRORIO.Dragoon.Burn.BurnFinishComponent(burn));
                Components.Add(bloom = new BloomPostprocess.BloomComponent(Game));
                // Created before the selector block because ActorSelectors takes it as a
                // constructor argument; it is added to Components further down.
                ribbonDisplay = new RibbonDisplay(Game, settings);
                // Two ring selectors, one per pad, placed at z -50 and +50 and rotated -33 and 213
                // degrees, plus four items tagged 0,1,0,1 sharing the camera; the group starts
                // disabled and hidden until ShowSelector enables it.
                Components.Add(actorSelectors = new RALRORIO.Dragoon.RingSelect.ActorSelectors(
                    Game, this, ribbonDisplay, worldDisplay,
                    new[]
                    {
                        new RALRORIO.Dragoon.RingSelect.RingSelector(
                            new RALRORIO.Dragoon.RingSelect.Input() {
                                PlayerIndex = PlayerIndex.One })
                        {
                            SelectorIndex = 0,
                            Position = new Vector3(0f, 0f, -50f),
                            OffsetRotation = MathHelper.ToRadians(-33f),
                            TextPosition = new Vector2(0.25f, 0.25f),
                        },
                        new RALRORIO.Dragoon.RingSelect.RingSelector(
                            new RALRORIO.Dragoon.RingSelect.Input() {
                                PlayerIndex = PlayerIndex.Two })
                        {
                            SelectorIndex = 1,
                            Position = new Vector3(0f, 0f, 50f),
                            OffsetRotation = MathHelper.ToRadians(213f),
                            TextPosition = new Vector2(0.75f, 0.25f),
                        }
                    },
                    new RALRORIO.Dragoon.RingSelect.ActorSelectorItem[]
                    {
                        new RALRORIO.Dragoon.RingSelect.ActorSelectorItem() { Tag = 0, Camera = camera },
                        new RALRORIO.Dragoon.RingSelect.ActorSelectorItem() { Tag = 1, Camera = camera },
                        new RALRORIO.Dragoon.RingSelect.ActorSelectorItem() { Tag = 0, Camera = camera },
                        new RALRORIO.Dragoon.RingSelect.ActorSelectorItem() { Tag = 1, Camera = camera },
                    })
                { Enabled = false, Visible = false });
                // The group event reports the overall outcome (all backed out or done); the
                // per-selector events below only play menu sounds.
                actorSelectors.StateChanged +=
                    new EventHandler(actorSelector_StateChanged);
                foreach (RALRORIO.Dragoon.RingSelect.RingSelector selector in actorSelectors.Selectors)
                {
                    selector.StateChanged += new EventHandler(SelectorStateChanged);
                }
                Components.Add(timeDisplay = new TimeDisplay(Game, timer));
                Components.Add(ribbonDisplay);
                // Each Add both registers the component and stores it in the matching actorDisplay
                // field for LoadContent to wire.
                Components.Add(actorDisplay0.gaugeDisplay = new GaugeDisplay(Game));
                Components.Add(actorDisplay1.gaugeDisplay = new GaugeDisplay(Game));
                Components.Add(actorDisplay0.actorStateDisplay = new ActorStateDisplay(Game));
                Components.Add(actorDisplay1.actorStateDisplay = new ActorStateDisplay(Game));
                Components.Add(actorDisplay0.comboDisplay = new ComboDisplay(Game));
                Components.Add(actorDisplay1.comboDisplay = new ComboDisplay(Game));
                Components.Add(actorDisplay0.guideDisplay = new ActorGuideDisplay(Game, settings));
                Components.Add(actorDisplay1.guideDisplay = new ActorGuideDisplay(Game, settings));
                Components.Add(frustumColliderDisplay = new FrustumColliderDisplay(Game));
                Components.Add(refereeDisplay = new RefereeDisplay(Game));
                Components.Add(camera);
                Components.Add(curtain = new Curtain(Game));
                Components.Add(title = new TitleScreen(Game));
                Components.Add(performanceDisplay =
                    new PerformanceDisplay(Game, settings.PerformanceInfoVisible));
                Components.Add(menu = new MenuDisplay(Game, audio, settings));
                Components.Add(instructions = new InstructionsScreen(Game, settings));
                Components.Add(gameOver = new GameOverScreen(Game, settings));
                // Stays hidden until Promote shows it after a trial match ends.
                Components.Add(promotion = new PromotionScreen(Game, settings)
                {
                    Enabled = false,
                    Visible = false
                });
                // PromotionClick decides between the marketplace and the main menu.
                promotion.Click +=
                    new Action<PromotionScreen.State>(PromotionClick);
                Components.Add(credits = new CreditsScreen(Game, settings));
                credits.Click += new EventHandler(CloseCredits);

                Components.Add(iconDisplay = new IconDisplay(Game));
                Components.Add(recorderDisplay = new RecorderDisplay(iconDisplay));

                // Starts hidden; OpenTitle, MenuDemo and StartAutoDemo show it, and its own Update
                // hides it when Start or Enter opens the menu.
                Components.Add(titleDisplay = new TitleDisplay(this)
                {
                    Enabled = false,
                    Visible = false
                });

                // Keeps the recorder icon in step with the world's mode.
                worldDisplay.ModeChanged += new EventHandler(worldDisplay_ModeChanged);
                worldDisplay.Camera = camera;
                actors = worldDisplay.actors;

                // Uses the first bloom preset; MenuSettingsBloomVisible only toggles visibility,
                // not the preset.
                bloom.Settings = BloomPostprocess.BloomSettings.PresetSettings[0];
            }
            // Runs after every field is assigned, since it touches the music, title prompt,
            // curtain, ribbon and menu.
            OpenTitle();
        }

        /// <summary>
        /// Plays the open sound when a selector becomes Activated or Completed and the close sound
        /// when it drops to Unused; any other state is silent.
        /// </summary>
        void SelectorStateChanged(object sender, EventArgs e)
        {
            RALRORIO.Dragoon.RingSelect.RingSelector selector =
                (RALRORIO.Dragoon.RingSelect.RingSelector)sender;
            switch (selector.State)
            {
                case RALRORIO.Dragoon.RingSelect.SelectorState.Completed:
                    audio.Play(SoundKind.MenuOpen);
                    break;
                case RALRORIO.Dragoon.RingSelect.SelectorState.Unused:
                    audio.Play(SoundKind.MenuClose);
                    break;
                case RALRORIO.Dragoon.RingSelect.SelectorState.Activated:
                    audio.Play(SoundKind.MenuOpen);
                    break;
            }
        }
        /// <summary>
        /// Only ever stops vibration: when play leaves the Play state or vibration is switched off,
        /// all shocks stop; switching it back on starts nothing here.
        /// </summary>
        void VibrationSettingsChanged(object sender, EventArgs e)
        {
            if (gameState.Value != GameState.Play ||
                !settings.VibrationEnabled.Value)
            {
                Shock.StopAll();
            }
        }
        /// <summary>
        /// Copies the world mode to the recorder display each time it changes.
        /// </summary>
        void worldDisplay_ModeChanged(object sender, EventArgs e)
        {
            recorderDisplay.Mode = worldDisplay.Mode;
        }
        void ToggleRecord()
        {
        }

        /// <summary>
        /// Each MenuSettings toggle flips one setting and rebuilds the settings menu through
        /// ReopenMenuSettings so its labels reflect the new value while the highlighted entry is
        /// kept.
        /// </summary>
        void MenuSettingsVibration(object sender, EventArgs e)
        {
            settings.VibrationEnabled.Value =
                !settings.VibrationEnabled.Value;
            ReopenMenuSettings();
        }

        void MenuSettingsPerformanceInfoVisible(object sender, EventArgs e)
        {
            settings.PerformanceInfoVisible.Value =
                !settings.PerformanceInfoVisible.Value;
            ReopenMenuSettings();
        }

        /// <summary>
        /// The bloom component's visibility is updated at once from the setting.
        /// </summary>
        void MenuSettingsBloomVisible(object sender, EventArgs e)
        {
            settings.BloomVisible.Value = !settings.BloomVisible.Value;
            bloom.Visible = settings.BloomVisible.Value;
            ReopenMenuSettings();
        }

        void MenuSettingsOrthographic(object sender, EventArgs e)
        {
            settings.Orthographic.Value = !settings.Orthographic.Value;
            ReopenMenuSettings();
        }

        /// <summary>
        /// The frustum guide display follows the setting at once.
        /// </summary>
        void MenuSettingsActorGuideVisible(object sender, EventArgs e)
        {
            settings.ActorGuideVisible.Value = !settings.ActorGuideVisible.Value;
            frustumColliderDisplay.Visible = settings.ActorGuideVisible.Value;
            ReopenMenuSettings();
        }

        /// <summary>
        /// Cycles the wins needed per match: 1→2, 2→3, 3→4, 4→5, and 5 or any other value wraps to
        /// 2, so 1 is only reached if stored elsewhere.
        /// </summary>
        void MenuSettingsRoundWin(object sender, EventArgs e)
        {
            int roundWin = settings.RoundWin.Value;
            switch (roundWin)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    roundWin++;
                    break;
                default:
                    roundWin = 2;
                    break;
            }
            settings.RoundWin.Value = roundWin;
            ReopenMenuSettings();
        }

        /// <summary>
        /// Toggles round length between 3600 and 5940 frames; 3600 becomes 5940 and every other
        /// value becomes 3600. The label divides by 60, showing 60 or 99.
        /// </summary>
        void MenuSettingsFramesPerRound(object sender, EventArgs e)
        {
            int framesPerRound = settings.FramesPerRound.Value;
            switch (framesPerRound)
            {
                default:
                    framesPerRound = 60 * 60;
                    break;
                case 60 * 60:
                    framesPerRound = 99 * 60;
                    break;
            }
            settings.FramesPerRound.Value = framesPerRound;
            ReopenMenuSettings();
        }

        /// <summary>
        /// Single player: only the left selector is usable; the right one starts Unused.
        /// </summary>
        void MenuPlayerVsAutoGame(object sender, EventArgs e)
        {
            ShowSelector(true, false);
        }

        /// <summary>
        /// Two players: both selectors are offered, left Activated and right Inactivated.
        /// </summary>
        void MenuPlayerVsPlayerGame(object sender, EventArgs e)
        {
            ShowSelector(true, true);
        }

        /// <summary>
        /// Switches to character selection: stops play, moves the camera to Select, cancels any
        /// scheduled event, hides the battle HUD, clears round wins and the referee, and enables
        /// the ring selectors with states chosen from the two flags. isFreePlaying lets the actors
        /// keep animating while stopped.
        /// </summary>
        void ShowSelector(bool leftEnabled, bool rightEnabled)
        {
            worldDisplay.FogEnabled = true;
            // Adds to the ribbon's current speed rather than setting it.
            ribbonDisplay.Velocity += 0.1f;
            ribbonDisplay.Scale = 1.0f;

            gameState.Value = GameState.Stop;
            camera.Mode = CameraMode.Select;
            gameMode = GameMode.Selector;
            // Cancels the pending auto-demo timer so it cannot fire during selection.
            SetEvent(null, 0);

            curtain.Velocity = 0.01f;
            title.Velocity = -0.01f;

            worldDisplay.Visible = false;
            worldDisplay.ShiningEdge.Visible = false;
            actorDisplay0.comboDisplay.Visible = false;
            actorDisplay1.comboDisplay.Visible = false;
            actorDisplay0.gaugeDisplay.Visible = false;
            actorDisplay1.gaugeDisplay.Visible = false;
            actors[0].CardFrame.Visible = false;
            actors[1].CardFrame.Visible = false;
            actors[0].MotionControl.State.RoundWin = 0;
            actors[1].MotionControl.State.RoundWin = 0;
            refereeDisplay.Referee.Initialize();
            refereeDisplay.Visible = false;
            timeDisplay.Visible = false;
            timeDisplay.Enabled = false;
            burn.Visible = false;

            isFreePlaying = true;
            actors[0].MotionControl.Playable = true;
            actors[1].MotionControl.Playable = true;
            actorSelectors.Enabled = true;
            actorSelectors.Visible = true;
            actorSelectors.Reset();
            // With both sides enabled the left selector starts Activated and the right
            // Inactivated; otherwise each side is Activated or Unused by its flag.
            if (leftEnabled && rightEnabled)
            {
                actorSelectors.Selectors[0].Reset(
                    RALRORIO.Dragoon.RingSelect.SelectorState.Activated);
                actorSelectors.Selectors[1].Reset(
                    RALRORIO.Dragoon.RingSelect.SelectorState.Inactivated);
            }
            else
            {
                actorSelectors.Selectors[0].Reset(
                    leftEnabled ? RALRORIO.Dragoon.RingSelect.SelectorState.Activated :
                    RALRORIO.Dragoon.RingSelect.SelectorState.Unused);
                actorSelectors.Selectors[1].Reset(
                    rightEnabled ? RALRORIO.Dragoon.RingSelect.SelectorState.Activated :
                    RALRORIO.Dragoon.RingSelect.SelectorState.Unused);
            }
            // The pad that owns the menu drives the left selector if it is enabled, otherwise the
            // right one; in two-player mode the right selector keeps PlayerIndex.Two from the
            // constructor.
            if (leftEnabled)
            {
                actorSelectors.Selectors[0].Input.PlayerIndex =
                    settings.OwnerPlayer.Value;
            }
            else if (rightEnabled)
            {
                actorSelectors.Selectors[1].Input.PlayerIndex =
                    settings.OwnerPlayer.Value;
            }
            frustumColliderDisplay.Visible = false;
            actorSelectors.Show();
            actorSelectors.OnSelectorStateChanged();

            music.Play(MusicKind.BattleTheme);
        }

        /// <summary>
        /// Reacts to the selector group's outcome: Unused means everyone backed out, so an
        /// auto-versus-auto match runs behind the main menu; Completed fills in missing costumes
        /// and starts the chosen match.
        /// </summary>
        void actorSelector_StateChanged(object sender, EventArgs e)
        {
            switch (actorSelectors.State)
            {
                case RALRORIO.Dragoon.RingSelect.SelectorState.Unused:
                    // StartNewGame sets camera.Transit to 2 with a falling velocity; the next
                    // lines then zero both so the camera snaps straight into battle without the
                    // transition, and UpdateBattle applies that at once.
                    StartNewGame(GameMode.Demo,
                        BrainKind.Auto, BrainKind.Auto);
                    worldDisplay.FogEnabled = false;
                    worldDisplay.Visible = true;
                    actorSelectors.Enabled = false;
                    actorSelectors.Visible = false;
                    camera.Mode = CameraMode.Battle;
                    camera.Transit.Amount = 0f;
                    camera.Transit.Velocity = 0f;
                    camera.UpdateBattle();

                    isFreePlaying = false;
                    frustumColliderDisplay.Visible = settings.ActorGuideVisible.Value;
                    OpenMainMenu();
                    break;
                // Shows the battle HUD, applies costumes, then starts the match with the mode and
                // brain kinds picked in the selectors and switches to the Mysterious track.
                case RALRORIO.Dragoon.RingSelect.SelectorState.Completed:
                    worldDisplay.FogEnabled = false;
                    camera.Mode = CameraMode.Battle;
                    worldDisplay.Visible = true;
                    actorDisplay0.comboDisplay.Visible = true;
                    actorDisplay1.comboDisplay.Visible = true;
                    actorDisplay0.gaugeDisplay.Visible = true;
                    actorDisplay1.gaugeDisplay.Visible = true;
                    refereeDisplay.Visible = true;
                    timeDisplay.Visible = true;
                    timeDisplay.Enabled = true;
                    burn.Visible = true;
                    actorSelectors.Enabled = false;
                    actorSelectors.Visible = false;
                    // Must run before GetSelectedCostume so selectors that did not complete get a
                    // costume not already taken.
                    autoCostumeSelector.Apply(actorSelectors);
                    actors[0].CostumePlayer.Current =
                        actorSelectors.GetSelectedCostume(0);
                    actors[1].CostumePlayer.Current =
                        actorSelectors.GetSelectedCostume(1);

                    isFreePlaying = false;
                    frustumColliderDisplay.Visible = settings.ActorGuideVisible.Value;
                    StartNewGame(actorSelectors.NextMode,
                        actorSelectors.GetBrainKind(0),
                        actorSelectors.GetBrainKind(1));
                    music.Play(MusicKind.Mysterious);
                    break;
            }
        }

        /// <summary>
        /// Runs an auto-versus-auto match with the first two costumes (item indexes 0 and 1),
        /// cancels the timer and shows the start prompt over it.
        /// </summary>
        void MenuDemo(object sender, EventArgs e)
        {
            titleDisplay.Show();
            SetEvent(null, 0);
            actorSelectors.Selectors[0].SelectedItemIndex = 0;
            actorSelectors.Selectors[1].SelectedItemIndex = 1;
            actors[0].CostumePlayer.Current =
                actorSelectors.GetSelectedCostume(0);
            actors[1].CostumePlayer.Current =
                actorSelectors.GetSelectedCostume(1);
            StartNewGame(GameMode.Demo,
                BrainKind.Auto, BrainKind.Auto);
        }

        public GameMode GameMode
        {
            get { return gameMode; }
        }

        /// <summary>
        /// Starts a match: records the mode, slides the game-over screen away, shows the world and
        /// referee, resets round wins and the referee, sets Play, and starts the camera transition.
        /// Input brains come from left and right via SetupInputs.
        /// </summary>
        void StartNewGame(GameMode mode, BrainKind left, BrainKind right)
        {
            gameMode = mode;
            gameOver.Velocity
                = (1f / 120f) * -1;
            audio.Play(SoundKind.StoneSlide);
            curtain.Velocity = 0.01f;
            title.Velocity = -0.01f;
            worldDisplay.Visible = true;
            worldDisplay.FieldVisible = true;
            worldDisplay.SetupInputs(left, right, false);
            worldDisplay.ShiningEdge.Visible = true;
            actors[0].MotionControl.State.RoundWin = 0;
            actors[1].MotionControl.State.RoundWin = 0;
            refereeDisplay.Visible = true;
            refereeDisplay.Referee.Initialize();
            gameState.Value = GameState.Play;
            // Transit starts at 2 and changes by -1/30 per step, so it takes 2 ÷ (1/30) = 60 steps
            // to reach 0.
            camera.Transit.Amount = 2f;
            camera.Transit.Velocity = -(1f / 30f);
            timeDisplay.Visible = true;
            timeDisplay.Enabled = true;
            actorSelectors.Show();
            ribbonDisplay.Velocity = 0.01f;
            ribbonDisplay.Scale = 0.5f;
        }

        /// <summary>
        /// Slides the instructions in and queues the menu to come back to: the in-round menu during
        /// a player match, the main menu in any other mode. The current menu is replaced by the
        /// empty item list.
        /// </summary>
        private void MenuInstructions(object sender, EventArgs e)
        {
            instructions.Velocity = (1f / 15f);
            switch (gameMode)
            {
                default:
                    pageFeeder.Enqueue(new EventHandler(MenuMain));
                    break;
                case GameMode.PlayerVsAuto:
                case GameMode.AutoVsPlayer:
                case GameMode.PlayerVsPlayer:
                    pageFeeder.Enqueue(new EventHandler(MenuInRound));
                    break;
            }
            menu.ShowMenu(emptyMenu);
        }

        private void MenuMain(object sender, EventArgs e)
        {
            OpenMainMenu();
        }

        private void MenuTitle(object sender, EventArgs e)
        {
            OpenTitle();
        }

        /// <summary>
        /// Returns to the title: Mysterious music, Title mode, start prompt shown, curtain lowered
        /// and instructions slid out. The auto demo is scheduled to start after 1200 timer ticks
        /// unless a menu action replaces or cancels it.
        /// </summary>
        void OpenTitle()
        {
            music.Play(MusicKind.Mysterious);
            gameMode = GameMode.Title;
            titleDisplay.Show();
            audio.Play(SoundKind.StoneSlide);
            gameOver.Velocity
                = (1f / 20f) * -1;
            curtain.Velocity = -0.01f;
            title.Velocity = 0.01f;
            ribbonDisplay.Velocity = -0.01f;
            instructions.Velocity = (1f / 15f) * -1;
            SetEvent(new EventHandler(StartAutoDemo), 1200);
            gameState.Value = GameState.Stop;
            menu.ShowMenu(emptyMenu);
        }

        /// <summary>
        /// Shows the main menu in Title mode with the same screen setup as OpenTitle, but hides the
        /// start prompt. The purchase entry is added only when CanBuyGame allows it, so the list
        /// holds seven or eight items within its capacity of nine. The auto-demo timer is armed
        /// here too.
        /// </summary>
        void OpenMainMenu()
        {
            music.Play(MusicKind.Mysterious);
            gameMode = GameMode.Title;
            audio.Play(SoundKind.StoneSlide);
            gameOver.Velocity
                = (1f / 20f) * -1;
            curtain.Velocity = -0.01f;
            title.Velocity = 0.01f;
            titleDisplay.Hide();
            ribbonDisplay.Velocity = -0.01f;
            instructions.Velocity = (1f / 15f) * -1;
            List<MenuDisplay.Item> list;
            list = new List<MenuDisplay.Item>(9);
            list.Add(new MenuDisplay.Item("Single Player",
                new EventHandler(MenuPlayerVsAutoGame)));
            list.Add(new MenuDisplay.Item("2 Player Versus",
                new EventHandler(MenuPlayerVsPlayerGame)));
            list.Add(new MenuDisplay.Item("Demo",
                new EventHandler(MenuDemo)));
            list.Add(new MenuDisplay.Item("Settings",
                new EventHandler(MenuSettings)));
            list.Add(new MenuDisplay.Item("How To Play",
                new EventHandler(MenuInstructions)));
            list.Add(new MenuDisplay.Item("Exit",
                new EventHandler(MenuExit)));
            
            if (RALRORIO.Framework.Helper.CanBuyGame(settings.OwnerPlayer.Value))
            {
                list.Add(new MenuDisplay.Item("Buy Full Game",
                    new EventHandler(MenuBuyGame)));
            }

            list.Add(new MenuDisplay.Item("Close",
                new EventHandler(MenuTitle)));
            menu.ShowMenu(list.ToArray());
            SetEvent(new EventHandler(StartAutoDemo), 1200);
            gameState.Value = GameState.Stop;
        }

        /// <summary>
        /// Trial ending: an auto demo runs behind the promotion screen, the start prompt is hidden
        /// and the menu emptied.
        /// </summary>
        private void Promote()
        {
            MenuDemo(this, EventArgs.Empty);
            titleDisplay.Hide();
            promotion.Show();
            menu.ShowMenu(emptyMenu);
        }

        /// <summary>
        /// Buying: if the marketplace opens, the start prompt is shown over the demo; if not, the
        /// main menu opens. Continuing the trial also goes to the main menu.
        /// </summary>
        private void PromotionClick(PromotionScreen.State state)
        {
            switch(state)
            {
                case PromotionScreen.State.BuyFullGame:
                    if(RALRORIO.Framework.Helper.TryShowMarketplace(settings.OwnerPlayer.Value))
                    {
                        titleDisplay.Show();
                    }
                    else
                    {
                        MenuMain(this, EventArgs.Empty);
                    }
                    break;
                case PromotionScreen.State.ContinueTrialGame:
                    MenuMain(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Pauses the running match and offers settings, instructions, return to main menu and
        /// close.
        /// </summary>
        void OpenInRoundMenu()
        {
            gameState.Value = GameState.Pause;
            instructions.Velocity = (1f / 15f) * -1;
            menu.ShowMenu(
                new MenuDisplay.Item("Settings",
                    new EventHandler(MenuInGameSettings)),
                new MenuDisplay.Item("How To Play",
                    new EventHandler(MenuInstructions)),
                new MenuDisplay.Item("Return to Main Menu",
                    new EventHandler(MenuMain)),
                new MenuDisplay.Item("Close",
                    new EventHandler(CloseMenu))
            );
        }

        private void MenuInRound(object sender, EventArgs e)
        {
            OpenInRoundMenu();
        }

        /// <summary>
        /// Resumes only from Pause, so closing a menu while stopped leaves play stopped; either way
        /// the menu items are emptied.
        /// </summary>
        private void CloseMenu(object sender, EventArgs e)
        {
            if (gameState.Value == GameState.Pause)
            {
                gameState.Value = GameState.Play;
            }
            menu.ShowMenu(emptyMenu);
        }

        private void MenuCredits(object sender, EventArgs e)
        {
            OpenCredits();
        }

        /// <summary>
        /// Shows credits: Credits mode, curtain up, every HUD part and card frame hidden, play
        /// stopped, the timer cancelled and the battle theme started.
        /// </summary>
        void OpenCredits()
        {
            gameMode = GameMode.Credits;
            title.Velocity = -(1f / 60f);
            curtain.Velocity = (1f / 60f);
            ribbonDisplay.Velocity = -1f;
            SetEvent(null, 0);
            actorDisplay0.comboDisplay.Visible = false;
            actorDisplay1.comboDisplay.Visible = false;
            actorDisplay0.gaugeDisplay.Visible = false;
            actorDisplay1.gaugeDisplay.Visible = false;
            actorDisplay0.actorStateDisplay.Visible = false;
            actorDisplay1.actorStateDisplay.Visible = false;
            actors[0].CardFrame.Visible = false;
            actors[1].CardFrame.Visible = false;
            timeDisplay.Visible = false;
            timeDisplay.Enabled = false;
            refereeDisplay.Visible = false;
            gameState.Value = GameState.Stop;
            music.Play(MusicKind.BattleTheme);
            credits.Open();
        }

        /// <summary>
        /// Closes credits, restores the HUD parts hidden by OpenCredits and returns to the main
        /// menu.
        /// </summary>
        void CloseCredits(object sender, EventArgs e)
        {
            credits.Close();
            actorDisplay0.comboDisplay.Visible = true;
            actorDisplay1.comboDisplay.Visible = true;
            actorDisplay0.gaugeDisplay.Visible = true;
            actorDisplay1.gaugeDisplay.Visible = true;
            actorDisplay0.actorStateDisplay.Visible = true;
            actorDisplay1.actorStateDisplay.Visible = true;
            timeDisplay.Visible = true;
            refereeDisplay.Visible = true;
            OpenMainMenu();
        }

        /// <summary>
        /// Fired by the event timer from the title or main menu: shows the prompt, runs an auto
        /// match with costumes 0 and 1, and schedules MenuTitle after 60 × 63 = 3780 ticks, so
        /// title and demo alternate until input intervenes.
        /// </summary>
        void StartAutoDemo(object sender, EventArgs e)
        {
            titleDisplay.Show();
            gameState.Value = GameState.Play;
            actorSelectors.Selectors[0].SelectedItemIndex = 0;
            actorSelectors.Selectors[1].SelectedItemIndex = 1;
            actors[0].CostumePlayer.Current =
                actorSelectors.GetSelectedCostume(0);
            actors[1].CostumePlayer.Current =
                actorSelectors.GetSelectedCostume(1);
            StartNewGame(GameMode.Demo,
                BrainKind.Auto, BrainKind.Auto);
            SetEvent(new EventHandler(MenuTitle), 60 * 63);
        }

        /// <summary>
        /// Rebuilds the settings menu keeping the previous selection. In Demo or Title mode it
        /// includes the round-win and round-length rules; during a player match only the display
        /// options are offered, so the rules cannot change mid-match. Scheduled events are
        /// cancelled.
        /// </summary>
        void ReopenMenuSettings()
        {
            title.Velocity = -0.01f;
            curtain.Velocity = 0.01f;
            SetEvent(null, 0);
            switch (gameMode)
            {
                case GameMode.Demo:
                case GameMode.Title:
                    {
                        // roundText is copied out with ToString before menuText is reused for the
                        // length label.
                        Helper.Clear(menuText);
                        RALRORIO.Framework.Helper.AppendCustom(
                            menuText, settings.RoundWin.Value, 1, ' ');
                        menuText.Append(" Round Win");
                        string roundText = menuText.ToString();
                        Helper.Format(menuText, "Round Length: ");
                        // The length label shows frames divided by 60, e.g. 5940 / 60 = 99,
                        // followed by an apostrophe.
                        RALRORIO.Framework.Helper.AppendCustom(
                            menuText, settings.FramesPerRound.Value / 60, 2, '0');
                        menuText.Append('\'');
                        string framesText = menuText.ToString();
                        menu.ShowMenuWithOldSelectedIndex(
                            new MenuDisplay.Item(roundText,
                                new EventHandler(MenuSettingsRoundWin)),
                            new MenuDisplay.Item(framesText,
                                new EventHandler(MenuSettingsFramesPerRound)),
                            new MenuDisplay.Item(settings.VibrationEnabled.Value ?
                                "Vibration : Enable" : "Vibration : Disable",
                                new EventHandler(MenuSettingsVibration)),
                            new MenuDisplay.Item("Framerate Visible",
                                new EventHandler(MenuSettingsPerformanceInfoVisible)),
                            new MenuDisplay.Item("Bloom Visible",
                                new EventHandler(MenuSettingsBloomVisible)),
                            new MenuDisplay.Item("Orthographic",
                                new EventHandler(MenuSettingsOrthographic)),
                            new MenuDisplay.Item("Actor Guide Visible",
                                new EventHandler(MenuSettingsActorGuideVisible)),
                            new MenuDisplay.Item("Close",
                                new EventHandler(MenuSettingsClose)));
                        break;
                    }
                default:
                    menu.ShowMenuWithOldSelectedIndex(
                        new MenuDisplay.Item(settings.VibrationEnabled.Value ?
                            "Vibration : Enable" : "Vibration : Disable",
                            new EventHandler(MenuSettingsVibration)),
                        new MenuDisplay.Item("Framerate Visible",
                            new EventHandler(MenuSettingsPerformanceInfoVisible)),
                        new MenuDisplay.Item("Bloom Visible",
                            new EventHandler(MenuSettingsBloomVisible)),
                        new MenuDisplay.Item("Orthographic",
                            new EventHandler(MenuSettingsOrthographic)),
                        new MenuDisplay.Item("Actor Guide Visible",
                            new EventHandler(MenuSettingsActorGuideVisible)),
                        new MenuDisplay.Item("Close",
                            new EventHandler(MenuSettingsClose)));
                    break;
            }
        }

        /// <summary>
        /// Settings from the main menu starts an auto demo first, which sets gameMode to Demo so
        /// the full settings list is offered.
        /// </summary>
        void MenuSettings(object sender, EventArgs e)
        {
            StartNewGame(GameMode.Demo,
                BrainKind.Auto, BrainKind.Auto);
            menu.ResetSelectedIndex();
            ReopenMenuSettings();
        }

        /// <summary>
        /// In-round settings keep the player gameMode and the Pause state, so the short list is
        /// shown.
        /// </summary>
        void MenuInGameSettings(object sender, EventArgs e)
        {
            menu.ResetSelectedIndex();
            ReopenMenuSettings();
        }

        /// <summary>
        /// Closing settings returns to the main menu from Demo or Title; during a match it resumes
        /// from Pause and empties the menu.
        /// </summary>
        void MenuSettingsClose(object sender, EventArgs e)
        {
            switch (gameMode)
            {
                case GameMode.Demo:
                case GameMode.Title:
                    OpenMainMenu();
                    break;
                default:
                    if (gameState.Value == GameState.Pause)
                    {
                        gameState.Value = GameState.Play;
                    }
                    CloseMenu(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// A successful marketplace call continues into the demo; otherwise the main menu is
        /// reopened.
        /// </summary>
        private void MenuBuyGame(object sender, EventArgs e)
        {
            if (RALRORIO.Framework.Helper.TryShowMarketplace(settings.OwnerPlayer.Value))
            {
                MenuDemo(sender, e);
            }
            else
            {
                MenuMain(sender, e);
            }
        }

        /// <summary>
        /// Fades and disposes the music before asking the game to exit.
        /// </summary>
        void MenuExit(object sender, EventArgs e)
        {
            music.FadeOut();
            music.Dispose();
            Game.Exit();
        }

        /// <summary>
        /// Wires components that need each other once both actors exist: HUD displays get their
        /// targets and states, the referee is built and its Stepped event hooked, both colliders
        /// and the camera get left and right actors, and the frustum drawer is built with the
        /// GraphicsDevice. The right gauge and state display and the left combo display are
        /// flipped.
        /// </summary>
        protected override void LoadContent()
        {
            actorDisplay0.actorStateDisplay.Target =
                worldDisplay.actors[0];
            actorDisplay1.actorStateDisplay.Target =
                worldDisplay.actors[1];
            actorDisplay0.gaugeDisplay.State =
                worldDisplay.actors[0].MotionControl.State;
            actorDisplay1.gaugeDisplay.State =
                worldDisplay.actors[1].MotionControl.State;
            actorDisplay1.gaugeDisplay.Flip = true;
            actorDisplay0.comboDisplay.State =
                worldDisplay.actors[0].MotionControl.State;
            actorDisplay1.comboDisplay.State =
                worldDisplay.actors[1].MotionControl.State;
            actorDisplay1.actorStateDisplay.Flip = true;
            actorDisplay0.comboDisplay.Flip = true;
            actorDisplay0.guideDisplay.Camera = camera;
            actorDisplay1.guideDisplay.Camera = camera;
            actorDisplay0.guideDisplay.Target = worldDisplay.actors[0];
            actorDisplay1.guideDisplay.Target = worldDisplay.actors[1];
            timer.State = gameState;
            refereeDisplay.Referee = new Referee(
                worldDisplay.actors[0],
                worldDisplay.actors[1],
                timer,
                settings,
                gameState,
                music);
            refereeDisplay.Referee.Stepped += new EventHandler(BoutStepped);
            frustumCollider.Left = worldDisplay.actors[0];
            frustumCollider.Right = worldDisplay.actors[1];
            fieldCollider.Items.Add(worldDisplay.actors[0]);
            fieldCollider.Items.Add(worldDisplay.actors[1]);
            worldDisplay.Camera.Left = worldDisplay.actors[0];
            worldDisplay.Camera.Right = worldDisplay.actors[1];
            frustumColliderDrawer = new FrustumColliderDrawer(frustumCollider,
                new BoundingFrustumDrawer(GraphicsDevice,
                    worldDisplay.Camera));
            frustumColliderDisplay.FrustumColliderDrawer = frustumColliderDrawer;
            frustumColliderDisplay.Visible = false;
            // Every item added in the constructor is an ActorSelectorItem, which the cast below
            // relies on; each item then gets the actor list.
            actorSelectors.Font = new RALRORIO.Dragoon.RingSelect.CustomSelectorFont()
            {
                Font = new CustomSpriteFont(Game.Content.Load<Texture2D>("BrushFont"))
            };
            foreach (RALRORIO.Dragoon.RingSelect.SelectorItem item in actorSelectors.Items)
            {
                RALRORIO.Dragoon.RingSelect.ActorSelectorItem actorItem =
                    (RALRORIO.Dragoon.RingSelect.ActorSelectorItem)item;
                actorItem.Actors = worldDisplay.actors;
            }
            worldDisplay.StartRecord();

            timeRuler = RALRORIO.Dragoon.Helper.GetService<TimeRuler>(Game.Services);
        }

        /// <summary>
        /// Reacts to each bout step from the referee: Ready resets the stage and, if the match is
        /// over, leaves it; Play hides the card frames; Result starts the burn effect on a
        /// knockout; CloseResult brings the card frames back and, on a loss, the game-over screen.
        /// </summary>
        void BoutStepped(object sender, EventArgs e)
        {
            switch (refereeDisplay.Referee.Step)
            {
                case BoutStep.Ready:
                    actors[0].MotionControl.Flip = true;
                    actors[1].MotionControl.Flip = false;
                    actors[0].CardFrame.Visible = true;
                    actors[1].CardFrame.Visible = true;
                    burn.TransitVelocity = -1f;
                    splatter.Clear();
                    curtain.Velocity = 1f / 120f;
                    audio.Play(SoundKind.StoneSlide);
                    // Order of exits after a finished match: trial mode promotes, a player who
                    // beat the CPU gets credits, anything else goes to the main menu.
                    if (IsGameOver)
                    {
                        gameState.Value = GameState.Stop;
                        if (Guide.IsTrialMode)
                        {
                            Promote();
                        }
                        else if (IsGameCompleted)
                        {
                            OpenCredits();
                        }
                        else
                        {
                            OpenMainMenu();
                        }
                    }
                    break;
                case BoutStep.Play:
                    worldDisplay.ShiningEdge.Visible = false;
                    actors[0].CardFrame.Visible = false;
                    actors[1].CardFrame.Visible = false;
                    break;
                case BoutStep.Result:
                    // Only a knockout (either life at 0) clears the blur to white and starts the
                    // burn transition; a timeout does not.
                    if (actors[0].MotionControl.State.Life == 0 ||
                        actors[1].MotionControl.State.Life == 0)
                    {
                        burn.blur.Clear(Microsoft.Xna.Framework.Graphics.Color.White);
                        burn.TransitVelocity = 0.02f;
                    }
                    break;
                case BoutStep.CloseResult:
                    actors[0].CardFrame.Visible = true;
                    actors[1].CardFrame.Visible = true;
                    splatter.Start();
                    curtain.Velocity = -1f / 120f;
                    audio.Play(SoundKind.StoneSlide);
                    // The game-over screen slides in only for a finished match the player did not
                    // win, so the credits path skips it.
                    if (IsGameOver && ! IsGameCompleted)
                    {
                        gameOver.Velocity
                            = (1f / 120f);
                    }
                    break;
            }
        }

        /// <summary>
        /// True only in single-player modes when a human-controlled actor has at least RoundWin
        /// round wins. With RoundWin 2, the player at 2 wins completes the game; the CPU at 2 wins
        /// does not.
        /// </summary>
        bool IsGameCompleted
        {
            get
            {
                if (gameMode == GameMode.PlayerVsAuto || gameMode == GameMode.AutoVsPlayer)
                {
                    if ((Helper.IsPlayer(actors[0].MotionControl.Input.BrainKind) &&
                        actors[0].MotionControl.State.RoundWin >= settings.RoundWin.Value) ||
                        (Helper.IsPlayer(actors[1].MotionControl.Input.BrainKind) &&
                        actors[1].MotionControl.State.RoundWin >= settings.RoundWin.Value))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Needs at least one human-controlled actor, so auto-versus-auto demos never end here. In
        /// trial mode the first won round ends the match; otherwise either actor reaching RoundWin
        /// wins does.
        /// </summary>
        bool IsGameOver
        {
            get
            {
                if (Helper.IsPlayer(actors[0].MotionControl.Input.BrainKind) ||
                    Helper.IsPlayer(actors[1].MotionControl.Input.BrainKind))
                {
                    if (Guide.IsTrialMode)
                    {
                        // In trial mode allow only one round.
                        if (actors[0].MotionControl.State.RoundWin +
                            actors[1].MotionControl.State.RoundWin >= 1)
                        {
                            return true;
                        }
                    }
                    else if (actors[0].MotionControl.State.RoundWin >= settings.RoundWin.Value ||
                        actors[1].MotionControl.State.RoundWin >= settings.RoundWin.Value)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Stops every vibration when content is unloaded.
        /// </summary>
        protected override void UnloadContent()
        {
            Shock.StopAll();
        }

        /// <summary>
        /// Adds one guard spark per tenth of damage, truncated: damage 0.35 gives 3 sparks. The
        /// guarding actor also gets a shock scaled by the damage.
        /// </summary>
        void GuardDamage(Actor actor, float damage, Vector3 position)
        {
            for (int i = 0, count = (int)(damage * 10f); i < count; i++)
            {
                spark.Add(position);
            }
            actor.MotionControl.Shock.Add(0f, damage);
        }

        /// <summary>
        /// A living actor on the ground and not rising takes the attacker's forced motion; in the
        /// air it takes JumpDamage; a defeated actor falls with FallFromConfront and gets no
        /// sparks. Callers pass the integer injury, so injury 4 gives 40 sparks.
        /// </summary>
        void ReceiveDamage(Actor actor, float damage, Vector3 position, MotionKind forceMotion)
        {
            if (actor.MotionControl.State.Life > 0)
            {
                if (actor.MotionControl.Landed && actor.MotionControl.Velocity.Y <= 0f)
                {
                    actor.MotionControl.Jump(forceMotion, 0);
                }
                else
                {
                    actor.MotionControl.Jump(MotionKind.JumpDamage, 0);
                }
                for (int i = 0, count = (int)(damage * 10f); i < count; i++)
                {
                    damageSpark.Add(position);
                }
            }
            else
            {
                actor.MotionControl.Jump(MotionKind.FallFromConfront, 0);
            }
            // The shock is added whether or not the actor is still alive.
            actor.MotionControl.Shock.Add(damage, 50f);
        }

        /// <summary>
        /// Enables only the pads whose index matches some actor's brain, then looks for a new Start
        /// press. In Demo or a player match, Start or Escape opens the main menu (Demo) or the
        /// in-round menu when no menu is showing, and closes it otherwise. Title, Selector and
        /// Credits modes ignore this path.
        /// </summary>
        void HandleInput()
        {
            watcher.Update();
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                // Every pad is disabled first so a pad no actor uses cannot open menus; pad states
                // still update above, so edges stay correct when a pad is re-enabled.
                watcher[index].Enabled = false;
            }
            for (int i = 0; i < actors.Count; i++)
            {
                PlayerIndex index = Helper.ToPlayerIndex(actors[i].MotionControl.Input.BrainKind);
                if (index >= PlayerIndex.One && index <= PlayerIndex.Four)
                {
                    watcher[index].Enabled = true;
                }
            }
            switch (gameMode)
            {
                case GameMode.Demo:
                case GameMode.PlayerVsAuto:
                case GameMode.AutoVsPlayer:
                case GameMode.PlayerVsPlayer:
                    PlayerIndex? playerIndex = watcher.FindPress(Buttons.Start);
                    if (playerIndex.HasValue)
                    {
                        // The pad that pressed Start becomes the owner, used for marketplace
                        // checks, the selector and the exit combo.
                        settings.OwnerPlayer.Value = playerIndex.Value;
                    }
                    if (playerIndex.HasValue ||
                        keyboardInput.IsKeyPress(Keys.Escape))
                    {
                        if (menu.State == MenuState.Hide)
                        {
                            switch (gameMode)
                            {
                                case GameMode.Demo:
                                    OpenMainMenu();
                                    break;
                                case GameMode.PlayerVsAuto:
                                case GameMode.AutoVsPlayer:
                                case GameMode.PlayerVsPlayer:
                                    OpenInRoundMenu();
                                    break;
                            }
                        }
                        else
                        {
                            CloseMenu(this, EventArgs.Empty);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Per-frame order: audio, performance timing, the event timer (so a scheduled event fires
        /// before this frame's input), keyboard and pad input, then collision and actor updates,
        /// then child components through base.Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            audio.Update();
            performanceDisplay.Start();
            UpdateEventTimer();
            keyboardInput.Update();
            HandleInput();

            Actor actor0 = actors[0];
            Actor actor1 = actors[1];
            float stopper0, stopper1;
            Vector3 position0, position1;
            // The collider runs every frame, but its outputs are used only while playing.
            frustumCollider.Update(out stopper0, out stopper1, out position0, out position1);
            if (gameState.Value == GameState.Play)
            {
                float offset = 0f;

                // pullBack is the horizontal unit direction from actor0 to actor1 scaled to 30;
                // the length check keeps Normalize from dividing by zero when both stand on the
                // same spot.
                Vector3 pullBack =
                    actor1.Animator.World.Translation -
                    actor0.Animator.World.Translation;
                if (pullBack.LengthSquared() > 0f)
                {
                    pullBack.Normalize();
                }
                Vector3.Multiply(ref pullBack, 30f, out pullBack);
                pullBack.Y = 0f;

                if (actor0.MotionControl.Playable && actor1.MotionControl.Playable)
                {
                    // Stoppers become damage ×10. An actor blocks (hitN) when its Defense is at
                    // least 0.5 and its defense zone is Hide or matches the attacker's offense
                    // zone. An unblocked defender takes full damage (factor 1). Example: stopper0
                    // 0.6 → damage0 6; if actor1 blocks with Defense 0.7, injury0 = (int)(6 × 0.3)
                    // = 1, otherwise 6.
                    if (stopper0 > 0f || stopper1 > 0f)
                    {
                        float damage0 = stopper0 * 10f;
                        float damage1 = stopper1 * 10f;
                        float deffence0 = 1f - actor0.MotionControl.Defense;
                        float deffence1 = 1f - actor1.MotionControl.Defense;
                        bool hit0 = deffence0 <= 0.5f &&
                            (actor0.MotionControl.DefenseZone == Zone.Hide ||
                            actor0.MotionControl.DefenseZone == actor1.MotionControl.OffenseZone);
                        bool hit1 = deffence1 <= 0.5f &&
                            (actor1.MotionControl.DefenseZone == Zone.Hide ||
                            actor1.MotionControl.DefenseZone == actor0.MotionControl.OffenseZone);
                        if (!hit0) deffence0 = 1f;
                        if (!hit1) deffence1 = 1f;
                        int injury0 = (int)(damage0 * deffence1);
                        int injury1 = (int)(damage1 * deffence0);
                        // actor1 lands a hit on actor0 only when actor1 is not in Pinch, its
                        // HitLag has run out and the injury is at least 1; the hit always counts,
                        // but the full damage reaction, 18 frames of lag and the offense reset
                        // happen only when actor0 did not block.
                        if (!actor1.MotionControl.Pinch &&
                            actor1.MotionControl.HitLag <= 0 &&
                            injury1 > 0)
                        {
                            offset += actor1.MotionControl.KnockBack;
                            actor0.MotionControl.State.ReceiveHit(injury1);
                            actor1.Audio.Play(actor1.MotionControl.OffenseSound);
                            if (!hit0)
                            {
                                actor1.MotionControl.HitLag = 18;
                                ReceiveDamage(
                                    actor0, injury1, position1,
                                    actor1.MotionControl.OffenseForceMotion);
                                actor1.MotionControl.Offense = 0f;
                                actor1.MotionControl.KnockBack = 0f;
                                actor1.ResetAllBodiesOffense();
                            }
                        }
                        // Mirror of the block above for actor0 hitting actor1.
                        if (!actor0.MotionControl.Pinch &&
                            actor0.MotionControl.HitLag <= 0 &&
                            injury0 > 0)
                        {
                            offset += actor0.MotionControl.KnockBack;
                            actor1.MotionControl.State.ReceiveHit(injury0);
                            actor0.Audio.Play(actor0.MotionControl.OffenseSound);
                            if (!hit1)
                            {
                                actor0.MotionControl.HitLag = 18;
                                ReceiveDamage(
                                    actor1, injury0, position0,
                                    actor0.MotionControl.OffenseForceMotion);
                                actor0.MotionControl.Offense = 0f;
                                actor0.MotionControl.KnockBack = 0f;
                                actor0.ResetAllBodiesOffense();
                            }
                        }

                        // actor1 blocked actor0's attack: the attacker either plays its
                        // guard-rebound motion or loses its offense with 18 frames of lag and a
                        // guard sound, a guarding actor1 switches to GuardTreat, and guard sparks
                        // use the unreduced damage0.
                        if (hit1 && damage0 > 0f)
                        {
                            offset += actor0.MotionControl.KnockBack;
                            if (actor0.MotionControl.ReceiveGuardMotion != MotionKind.None)
                            {
                                actor0.MotionControl.Jump(
                                    actor0.MotionControl.ReceiveGuardMotion, 0);
                            }
                            else
                            {
                                foreach (Body body in actor0.MotionControl.Animator.Bodies)
                                {
                                    body.Offense = 0f;
                                }
                                actor0.MotionControl.HitLag = 18;
                                actor0.MotionControl.KnockBack = 0f;
                                audio.Play(SoundKind.Guard);
                            }
                            if (actor1.MotionControl.Kind == MotionKind.Guard)
                            {
                                actor1.MotionControl.Jump(MotionKind.GuardTreat, 0);
                            }
                            GuardDamage(actor1, damage0, position0);
                        }
                        // Mirror of the guard handling above for actor0 blocking actor1.
                        if (hit0 && damage1 > 0f)
                        {
                            offset += actor1.MotionControl.KnockBack;
                            if (actor1.MotionControl.ReceiveGuardMotion != MotionKind.None)
                            {
                                actor1.MotionControl.Jump(
                                    actor1.MotionControl.ReceiveGuardMotion, 0);
                            }
                            else
                            {
                                foreach (Body body in actor1.MotionControl.Animator.Bodies)
                                {
                                    body.Offense = 0f;
                                }
                                actor1.MotionControl.HitLag = 18;
                                actor1.MotionControl.KnockBack = 0f;
                                audio.Play(SoundKind.Guard);
                            }
                            if (actor0.MotionControl.Kind == MotionKind.Guard)
                            {
                                actor0.MotionControl.Jump(MotionKind.GuardTreat, 0);
                            }
                            GuardDamage(actor0, damage1, position1);
                        }
                    }
                }
                {
                    // Forceably increase knock back distance if badies don't touch.
                    Vector3 point0 = actor0.MotionControl.Animator.World.Translation;
                    Vector3 point1 = actor1.MotionControl.Animator.World.Translation;
                    // 625 is 25 squared, so two actors closer than 25 units get one extra unit of
                    // push-apart even without a hit.
                    if (Vector3.DistanceSquared(point0, point1) < 625f)
                    {
                        offset += 1f;
                    }
                }
                {
                    Vector3 velocity0, velocity1;
                    // When there is push, each velocity is moved away from the other by pullBack,
                    // scaled by the total offset and clamped to ±50 per axis. Example: a still
                    // actor0 with pullBack (30,0,0) gets (-30,0,0) at offset 1, and -60 clamped to
                    // -50 at offset 2.
                    if (offset > 0f)
                    {
                        velocity0 = actor0.MotionControl.Velocity - pullBack;
                        velocity1 = actor1.MotionControl.Velocity + pullBack;
                        Vector3.Multiply(ref velocity0, offset, out velocity0);
                        Vector3.Multiply(ref velocity1, offset, out velocity1);
                        Vector3 min = new Vector3(-50f);
                        Vector3 max = new Vector3(50f);
                        Vector3.Clamp(ref velocity0, ref min, ref max, out velocity0);
                        Vector3.Clamp(ref velocity1, ref min, ref max, out velocity1);
                        actor0.MotionControl.Velocity = velocity0;
                        actor1.MotionControl.Velocity = velocity1;
                    }
                }
                // Field collision runs after the push velocities are set and before the actors
                // move.
                fieldCollider.Update();
                actor0.Update(gameTime);
                actor1.Update(gameTime);
            }
            else if (isFreePlaying)
            {
                actor0.Update(gameTime);
                actor1.Update(gameTime);
            }

            // Back and Start held together on the owner pad exits in any state.
            GamePadState gamePadState = GamePad.GetState(settings.OwnerPlayer.Value);
            if (gamePadState.Buttons.Back == ButtonState.Pressed)
                if (gamePadState.Buttons.Start == ButtonState.Pressed)
                    Game.Exit();
            base.Update(gameTime);
            performanceDisplay.Stop();
        }

        /// <summary>
        /// Drawing is delegated to child components through DrawFrame.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            DrawFrame(gameTime);
            if (actors[0].MotionControl.Input.Finished || actors[1].MotionControl.Input.Finished)
            {
                ToggleRecord();
            }
        }

        void DrawFrame(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        /// <summary>
        /// Counts wait down once per Update and fires the stored handler on the tick it reaches
        /// zero; a wait of 0 means idle. SetEvent(h, 1200) fires h on the 1200th call. A handler
        /// may call SetEvent to chain the next event, as StartAutoDemo does.
        /// </summary>
        void UpdateEventTimer()
        {
            if (wait > 0)
            {
                wait--;
                if (wait <= 0 && nextEvent != null)
                {
                    nextEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Single slot: a new call replaces any pending event, and SetEvent(null, 0) cancels it.
        /// </summary>
        void SetEvent(EventHandler nextEvent, int wait)
        {
            this.nextEvent = nextEvent;
            this.wait = wait;
        }
        EventHandler nextEvent;
        int wait;

        /// <summary>
        /// Builds a pool of costume numbers 0 and 1, removes those taken by selectors in the
        /// Completed state, then gives each other selector a random remaining one. Example:
        /// selector 0 completed with costume 1 leaves {0}, which goes to selector 1. Removing a
        /// number already gone does nothing.
        /// </summary>
        class AutoCostumeSelector
        {
            public const int NumberCostumes = 2;

            readonly List<int> unusedCostumes = new List<int>();
            readonly Random random = new Random();

            public void Apply(RALRORIO.Dragoon.RingSelect.ActorSelectors actorSelectors)
            {
                unusedCostumes.Clear();
                for (int i = 0; i < NumberCostumes; i++)
                {
                    unusedCostumes.Add(i);
                }
                foreach (RALRORIO.Dragoon.RingSelect.RingSelector selector in actorSelectors.Selectors)
                {
                    if (selector.State == RALRORIO.Dragoon.RingSelect.SelectorState.Completed)
                    {
                        int costume = actorSelectors.GetSelectedCostume(selector.SelectorIndex);
                        unusedCostumes.Remove(costume);
                    }
                }
                foreach (RALRORIO.Dragoon.RingSelect.RingSelector selector in actorSelectors.Selectors)
                {
                    if (selector.State != RALRORIO.Dragoon.RingSelect.SelectorState.Completed)
                    {
                        selector.SelectedItemIndex = PopCostumeAtRandom();
                    }
                }
            }

            /// <summary>
            /// random.Next(count) yields 0 to count-1; removing the picked entry keeps one Apply
            /// call from handing out the same costume twice.
            /// </summary>
            public int PopCostumeAtRandom()
            {
                int index = random.Next(unusedCostumes.Count);
                int costume = unusedCostumes[index];
                unusedCostumes.RemoveAt(index);
                return costume;
            }
        }

        /// <summary>
        /// Blinking "PUSH START BUTTON" prompt. While enabled, Start on any pad (which also becomes
        /// the owner) or a held Enter key opens the main menu and hides the prompt. frame cycles
        /// from 0 to 59 to drive the blink.
        /// </summary>
        class TitleDisplay : DrawableGameComponent
        {
            const int FramesPerHalfTwinkle = 30;
            readonly DragoonCore core;
            CustomSpriteFont font;
            int frame;

            public TitleDisplay(DragoonCore core)
                : base(core.Game)
            {
                this.core = core;
            }

            protected override void LoadContent()
            {
                font = new CustomSpriteFont(Game.Content.Load<Texture2D>("BrushFont"));
                base.LoadContent();
            }

            public override void Update(GameTime gameTime)
            {
                PlayerIndex? playerIndex = RALRORIO.Dragoon.RingSelect.InputDetector.Find(Buttons.Start);
                if (playerIndex.HasValue)
                {
                    core.settings.OwnerPlayer.Value = playerIndex.Value;
                    core.OpenMainMenu();
                    Hide();
                }
                else if (Keyboard.GetState().IsKeyDown(Keys.Enter))
                {
                    core.OpenMainMenu();
                    Hide();
                }
                if (++frame >= FramesPerHalfTwinkle + FramesPerHalfTwinkle)
                {
                    frame = 0;
                }
                base.Update(gameTime);
            }

            public override void Draw(GameTime gameTime)
            {
                // Triangle wave over 60 frames: luminance rises from 0 at frame 0 to 1 at frame
                // 30, then falls, e.g. frame 45 gives (60 − 45) / 30 = 0.5.
                float luminance = frame >= FramesPerHalfTwinkle ?
                    (FramesPerHalfTwinkle + FramesPerHalfTwinkle) - frame : frame;
                luminance /= FramesPerHalfTwinkle;
                var color = new Color(Microsoft.Xna.Framework.Graphics.Color.White, luminance);
                // Centres the text at half the viewport width and three quarters of its height by
                // subtracting half the measured text size.
                Vector2 position = Helper.GetSize(this.GraphicsDevice.Viewport);
                Vector2 scale = ScaleHelper.Scale(this) * 0.35f;
                string text = "PUSH START BUTTON";
                Vector2 size = font.MeasureString(text, scale);
                Vector2 offset = new Vector2(.5f, .75f);
                Vector2.Multiply(ref position, ref offset, out position);
                Vector2.Multiply(ref size, 0.5f, out size);
                Vector2.Subtract(ref position, ref size, out position);
                font.DrawString(text, position, color, scale);
                base.Draw(gameTime);
            }

            /// <summary>
            /// frame is reset only when the prompt was hidden, so repeated Show calls do not
            /// restart the blink.
            /// </summary>
            public void Show()
            {
                if (!base.Visible)
                {
                    frame = 0;
                }
                Enabled = true;
                Visible = true;
            }
            public void Hide()
            {
                Enabled = false;
                Visible = false;
            }
        }

        /// <summary>
        /// Edge detection for up to four pads, indexed by PlayerIndex.
        /// </summary>
        class GamePadWatcher
        {
            /// <summary>
            /// Per-pad state; Update shifts Current into Previous before reading the pad, so
            /// IsPress is true only on the update where a button goes down, and only while Enabled.
            /// </summary>
            public class State
            {
                public bool Enabled = true;
                public PlayerIndex PlayerIndex;
                public GamePadState Previous;
                public GamePadState Current;

                public void Update()
                {
                    Previous = Current;
                    Current = GamePad.GetState(PlayerIndex);
                }

                public bool IsPress(Buttons buttons)
                {
                    return Enabled &&
                        Current.IsButtonDown(buttons) &&
                        Previous.IsButtonUp(buttons);
                }
            }

            /// <summary>
            /// Ordered One to Four so that (int)PlayerIndex indexes the array directly.
            /// </summary>
            readonly State[] states = new State[] {
                new State() { PlayerIndex = PlayerIndex.One },
                new State() { PlayerIndex = PlayerIndex.Two },
                new State() { PlayerIndex = PlayerIndex.Three },
                new State() { PlayerIndex = PlayerIndex.Four },
            };

            public void Update()
            {
                for (int i = 0; i < states.Length; i++)
                {
                    states[i].Update();
                }
            }

            public State this[PlayerIndex playerIndex]
            {
                get { return states[(int)playerIndex]; }
            }

            /// <summary>
            /// Returns the lowest-numbered enabled pad with a new press of the buttons, or null
            /// when there is none.
            /// </summary>
            public PlayerIndex? FindPress(Buttons buttons)
            {
                for (int i = 0; i < states.Length; i++)
                {
                    if (states[i].IsPress(buttons))
                    {
                        return states[i].PlayerIndex;
                    }
                }
                return null;
            }
        }
    }
}
