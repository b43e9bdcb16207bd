/*
 * Runs the playing screen of a drum game. Each active frame it reads the active drum set's input,
 * plays its audio and turns drum hits into particle bursts. LoadContent builds sixteen effect
 * systems into a name-keyed dictionary plus seven background systems. UpdateParticleSettings then
 * fills four slots from that dictionary according to GameSettings.Default.CurrentVisualEffect.
 * Update runs wall-clock timers for the audio engine and for random reselection, requests a
 * background burst on certain seconds, and calls UpdateParticleEffects before updating every
 * system. Draw paints the backgrounds, then the four slot effects, then an optional trial overlay
 * and the transition fade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ParticleSample;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Schema;
using DrumSession.DrumSet;
using DrumSession.Sounds;
using DrumSession;
using Microsoft.Xna.Framework.Media;
using DrumSession.Helpers;

namespace GameStateManagement
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    internal class GameplayScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Created on the first LoadContent and reused if it already exists; UnloadContent releases
        /// everything loaded through it.
        /// </summary>
        ContentManager content;
        SpriteFont gameFont;

        /// <summary>
        /// The four slots that UpdateParticleEffects feeds: primary for hi-hat and ride hits,
        /// secondary for snare and high or mid toms, third for kick, ride and crash, and fourth for
        /// low tom, crashes and other. They only ever point at systems held in m_ParticleEffects.
        /// </summary>
        ParticleSystem m_PrimaryParticle;
        ParticleSystem m_SecondaryParticle;
        ParticleSystem m_ThirdParticle;
        ParticleSystem m_FourthParticle;

        #endregion Fields

        #region Initialization

        /// <summary>
        /// Minutes of play allowed in trial mode before the overlay appears; m_TrialExpireTime adds
        /// this to the moment this screen object is created.
        /// </summary>
        private const double TRIAL_EXPIRE_TIME = 2;

        /// <summary>
        /// Holds the sixteen effect systems keyed by ParticleEnums member names; both the fixed
        /// slot choices and the random reshuffle draw from it.
        /// </summary>
        Dictionary<String, ParticleSystem> m_ParticleEffects = new Dictionary<string,ParticleSystem>();
        /// <summary>
        /// Seven systems of one class that differ only by texture name; a new background burst
        /// starts only while none of them reports Active.
        /// </summary>
        BackgroundParticle m_BackgroundParticle1;
        BackgroundParticle m_BackgroundParticle2;
        BackgroundParticle m_BackgroundParticle3;
        BackgroundParticle m_BackgroundParticle4;
        BackgroundParticle m_BackgroundParticle5;
        BackgroundParticle m_BackgroundParticle6;
        BackgroundParticle m_BackgroundParticle7;
        Texture2D m_trialModeTexture;
        DateTime m_TrialExpireTime = DateTime.Now.Add(TimeSpan.FromMinutes(TRIAL_EXPIRE_TIME));
        /// <summary>
        /// Latches true once trial time runs out and is never cleared in this class, so from then
        /// on the overlay stays up.
        /// </summary>
        bool m_bShowTrialModeInfo = false;
        /// <summary>
        /// Set by Update during background-request seconds and cleared by UpdateParticleEffects,
        /// either after it spawns a burst or because a background system is still active.
        /// </summary>
        bool m_bUpdateBackground = false;
        /// <summary>
        /// True only for the random visual effect; it makes Update reshuffle the slots every eight
        /// seconds.
        /// </summary>
        bool m_bRandomParticleSelection = false;
        /// <summary>
        /// Wall-clock deadlines for the next audio engine update and the next random reshuffle.
        /// Both start at construction time, so the first Update after that runs both steps at once.
        /// </summary>
        DateTime m_UpdateAudioEngineTime=DateTime.Now;
        DateTime m_UpdateParticleTime = DateTime.Now;

        /// <summary>
        /// Names the sixteen effect systems; ToString of each member is its dictionary key.
        /// LoadContent inserts the systems in this declaration order, which gives the positions 1
        /// to 16 that the random reshuffle counts.
        /// </summary>
        public enum ParticleEnums
        {
            HORIZON,
            FLARE,
            FLARE2,
            FLARE3,
            DOTS1,
            DOTS2,
            DOTS3,
            DOTS4,
            FIREWORKS1,
            FIREWORKS2,
            FIREWORKS3,
            FIREWORKS4,
            PAINT1,
            PAINT2,
            PAINT3,
            PAINT4
        };

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            // Half-second transitions on and off.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The manager is kept across calls, but LoadContent must still run only once per
            // instance, because Dictionary.Add throws on a key that is already present.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("gamefont");

             // Each effect system is constructed, initialised and loaded, in that order, before it
             // goes into the dictionary. The second constructor argument differs per system, from
             // 1 to 8; DotsParticleSystem3 passes it on as howManyEffects.
             SunParticleSystem sunParticle = new SunParticleSystem(ScreenManager.Game,2);
            sunParticle.Initialize();
            sunParticle.LoadContent();

            SunParticleSystem2 sun2Particle = new SunParticleSystem2(ScreenManager.Game,1);
            sun2Particle.Initialize();
            sun2Particle.LoadContent();

            SunParticleSystem3 sun3Particle = new SunParticleSystem3(ScreenManager.Game,5);
            sun3Particle.Initialize();
            sun3Particle.LoadContent();

            SunParticleSystem4 sun4Particle = new SunParticleSystem4(ScreenManager.Game,2);
            sun4Particle.Initialize();
            sun4Particle.LoadContent();

            DotsParticleSystem1 dots1Particle = new DotsParticleSystem1(ScreenManager.Game,1);
            dots1Particle.Initialize();
            dots1Particle.LoadContent();

             DotsParticleSystem2 dots2Particle = new DotsParticleSystem2(ScreenManager.Game,1);
            dots2Particle.Initialize();
            dots2Particle.LoadContent();

            DotsParticleSystem3 dots3Particle = new DotsParticleSystem3(ScreenManager.Game,2);
            dots3Particle.Initialize();
            dots3Particle.LoadContent();

            DotsParticleSystem4 dots4Particle = new DotsParticleSystem4(ScreenManager.Game, 2);
            dots4Particle.Initialize();
            dots4Particle.LoadContent();

            FireworksParticleSystem1 fireworks1Particle = new FireworksParticleSystem1(ScreenManager.Game, 6);
            fireworks1Particle.Initialize();
            fireworks1Particle.LoadContent();

            FireworksParticleSystem2 fireworks2Particle = new FireworksParticleSystem2(ScreenManager.Game, 4);
            fireworks2Particle.Initialize();
            fireworks2Particle.LoadContent();

            FireworksParticleSystem3 fireworks3Particle = new FireworksParticleSystem3(ScreenManager.Game, 2);
            fireworks3Particle.Initialize();
            fireworks3Particle.LoadContent();

            FireworksParticleSystem4 fireworks4Particle = new FireworksParticleSystem4(ScreenManager.Game, 2);
            fireworks4Particle.Initialize();
            fireworks4Particle.LoadContent();

            PaintParticleSystem1 paint1Particle = new PaintParticleSystem1(ScreenManager.Game, 8);
            paint1Particle.Initialize();
            paint1Particle.LoadContent();

            PaintParticleSystem2 paint2Particle = new PaintParticleSystem2(ScreenManager.Game, 4);
            paint2Particle.Initialize();
            paint2Particle.LoadContent();

            PaintParticleSystem3 paint3Particle = new PaintParticleSystem3(ScreenManager.Game, 4);
            paint3Particle.Initialize();
            paint3Particle.LoadContent();

            PaintParticleSystem4 paint4Particle = new PaintParticleSystem4(ScreenManager.Game, 2);
            paint4Particle.Initialize();
            paint4Particle.LoadContent();

            // Each background system gets its TextureName after Initialize and before LoadContent,
            // and all seven use 1 as their second argument.
            m_BackgroundParticle1 = new BackgroundParticle(ScreenManager.Game, 1);
            m_BackgroundParticle1.Initialize();
            m_BackgroundParticle1.TextureName = "BackgroundParticle1";
            m_BackgroundParticle1.LoadContent();

            m_BackgroundParticle2 = new BackgroundParticle(ScreenManager.Game, 1);
            m_BackgroundParticle2.Initialize();
            m_BackgroundParticle2.TextureName = "BackgroundParticle2";
            m_BackgroundParticle2.LoadContent();

            m_BackgroundParticle3 = new BackgroundParticle(ScreenManager.Game, 1);
            m_BackgroundParticle3.Initialize();
            m_BackgroundParticle3.TextureName = "BackgroundParticle3";
            m_BackgroundParticle3.LoadContent();

            m_BackgroundParticle4 = new BackgroundParticle(ScreenManager.Game, 1);
            m_BackgroundParticle4.Initialize();
            m_BackgroundParticle4.TextureName = "BackgroundParticle4";
            m_BackgroundParticle4.LoadContent();

            m_BackgroundParticle5 = new BackgroundParticle(ScreenManager.Game, 1);
            m_BackgroundParticle5.Initialize();
            m_BackgroundParticle5.TextureName = "BackgroundParticle5";
            m_BackgroundParticle5.LoadContent();

            m_BackgroundParticle6 = new BackgroundParticle(ScreenManager.Game, 1);
            m_BackgroundParticle6.Initialize();
            m_BackgroundParticle6.TextureName = "BackgroundParticle6";
            m_BackgroundParticle6.LoadContent();

            m_BackgroundParticle7 = new BackgroundParticle(ScreenManager.Game, 1);
            m_BackgroundParticle7.Initialize();
            m_BackgroundParticle7.TextureName = "BackgroundParticle7";
            m_BackgroundParticle7.LoadContent();

            // Keys come from the enum names, so UpdateParticleSettings can look systems up with
            // the same expressions; a duplicate key here would throw.
            m_ParticleEffects.Add(ParticleEnums.HORIZON.ToString(), sunParticle);
            m_ParticleEffects.Add(ParticleEnums.FLARE.ToString(),sun2Particle);
            m_ParticleEffects.Add(ParticleEnums.FLARE2.ToString(), sun3Particle);
            m_ParticleEffects.Add(ParticleEnums.FLARE3.ToString(), sun4Particle);

            m_ParticleEffects.Add(ParticleEnums.DOTS1.ToString(), dots1Particle);
            m_ParticleEffects.Add(ParticleEnums.DOTS2.ToString(), dots2Particle);
            m_ParticleEffects.Add(ParticleEnums.DOTS3.ToString(), dots3Particle);
            m_ParticleEffects.Add(ParticleEnums.DOTS4.ToString(), dots4Particle);

            m_ParticleEffects.Add(ParticleEnums.FIREWORKS1.ToString(), fireworks1Particle);
            m_ParticleEffects.Add(ParticleEnums.FIREWORKS2.ToString(), fireworks2Particle);
            m_ParticleEffects.Add(ParticleEnums.FIREWORKS3.ToString(), fireworks3Particle);
            m_ParticleEffects.Add(ParticleEnums.FIREWORKS4.ToString(), fireworks4Particle);

            m_ParticleEffects.Add(ParticleEnums.PAINT1.ToString(), paint1Particle);
            m_ParticleEffects.Add(ParticleEnums.PAINT2.ToString(), paint2Particle);
            m_ParticleEffects.Add(ParticleEnums.PAINT3.ToString(), paint3Particle);
            m_ParticleEffects.Add(ParticleEnums.PAINT4.ToString(), paint4Particle);

            // Fills the four slots before the first Update, which calls into them without a null
            // check.
            UpdateParticleSettings();

            m_trialModeTexture = content.Load<Texture2D>("TrialModeInfo");

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Reruns the slot selection each time the screen becomes active, so a CurrentVisualEffect
        /// changed since the last selection takes effect here.
        /// </summary>
        public override void OnActive()
        {
            UpdateParticleSettings();
        }

        /// <summary>
        /// Maps the visual-effect setting to four systems, one per drum group. It clears the random
        /// flag first, so only the random case leaves it set. A setting that matches no case leaves
        /// the slots as they were.
        /// </summary>
        void UpdateParticleSettings()
        {
            m_bRandomParticleSelection = false;
            switch (GameSettings.Default.CurrentVisualEffect)
            {
                case GameSettings.VE_FLARE:
                    {
                        m_PrimaryParticle = m_ParticleEffects[ParticleEnums.HORIZON.ToString()];
                        m_SecondaryParticle = m_ParticleEffects[ParticleEnums.FLARE.ToString()];
                        m_ThirdParticle = m_ParticleEffects[ParticleEnums.FLARE2.ToString()];
                        m_FourthParticle = m_ParticleEffects[ParticleEnums.FLARE3.ToString()];
                        break;
                    }
                // Dots puts DOTS3 in the secondary slot and DOTS2 in the third, so the slots are
                // not in numeric order.
                case GameSettings.VE_DOTS:
                    {
                        m_PrimaryParticle = m_ParticleEffects[ParticleEnums.DOTS1.ToString()];
                        m_SecondaryParticle = m_ParticleEffects[ParticleEnums.DOTS3.ToString()];
                        m_ThirdParticle = m_ParticleEffects[ParticleEnums.DOTS2.ToString()];
                        m_FourthParticle = m_ParticleEffects[ParticleEnums.DOTS4.ToString()];
                        break;
                    }
                case GameSettings.VE_FIREWORKS:
                    {
                        m_PrimaryParticle = m_ParticleEffects[ParticleEnums.FIREWORKS1.ToString()];
                        m_SecondaryParticle = m_ParticleEffects[ParticleEnums.FIREWORKS2.ToString()];
                        m_ThirdParticle = m_ParticleEffects[ParticleEnums.FIREWORKS3.ToString()];
                        m_FourthParticle = m_ParticleEffects[ParticleEnums.FIREWORKS4.ToString()];
                        break;
                    }
                case GameSettings.VE_PAINTS:
                    {
                        m_PrimaryParticle = m_ParticleEffects[ParticleEnums.PAINT1.ToString()];
                        m_SecondaryParticle = m_ParticleEffects[ParticleEnums.PAINT2.ToString()];
                        m_ThirdParticle = m_ParticleEffects[ParticleEnums.PAINT3.ToString()];
                        m_FourthParticle = m_ParticleEffects[ParticleEnums.PAINT4.ToString()];
                        break;
                    }
                // The random case starts from a fixed mix with one system from each family, then
                // lets UpdateRandomParticleSelection swap them over time.
                case GameSettings.VE_RANDOM:
                    {
                        m_PrimaryParticle = m_ParticleEffects[ParticleEnums.DOTS3.ToString()];
                        m_SecondaryParticle = m_ParticleEffects[ParticleEnums.FLARE3.ToString()];
                        m_ThirdParticle = m_ParticleEffects[ParticleEnums.PAINT2.ToString()];
                        m_FourthParticle = m_ParticleEffects[ParticleEnums.FIREWORKS4.ToString()];

                        m_bRandomParticleSelection = true;
                        break;
                    }

            }

        }

        /// <summary>
        /// Draws four random positions and walks the dictionary once, counting entries from 1,
        /// replacing each slot with the entry at its position. A slot whose current system is still
        /// Active keeps it, so a running effect is not swapped out. Duplicates across slots are
        /// possible. Example: nIndex1 = 5 with an inactive primary makes the primary the fifth
        /// entry, DOTS1.
        /// </summary>
        void UpdateRandomParticleSelection(GameTime gameTime)
        {

            int nIndex1 = 0;
            int nIndex2 = 0;
            int nIndex3 = 0;
            int nIndex4 = 0;
            // Position counter for the walk; it starts at 1 to match the lower bound of the random
            // draws.
            int nIndex = 1;


            // With 16 entries, the cast truncates a value taken from the range 1 to 17, so every
            // entry from 1 to 16 can be picked. The same system can land in several slots.
            nIndex1 = (int)ParticleSystem.RandomBetween(1,m_ParticleEffects.Count + 1);

            nIndex2 = (int)ParticleSystem.RandomBetween(1, m_ParticleEffects.Count + 1);

            nIndex3 = (int)ParticleSystem.RandomBetween(1, m_ParticleEffects.Count + 1);

            nIndex4 = (int)ParticleSystem.RandomBetween(1, m_ParticleEffects.Count + 1);

            foreach (KeyValuePair<String, ParticleSystem> kvp in m_ParticleEffects)
            {
                if (nIndex1 == nIndex && m_PrimaryParticle.Active == false)
                {
                    m_PrimaryParticle = kvp.Value;
                }

                if (nIndex2 == nIndex && m_SecondaryParticle.Active == false)
                {
                    m_SecondaryParticle = kvp.Value;
                }
                if (nIndex3 == nIndex && m_ThirdParticle.Active == false)
                {
                    m_ThirdParticle = kvp.Value;
                }
                if (nIndex4 == nIndex && m_FourthParticle.Active == false)
                {
                    m_FourthParticle = kvp.Value;
                }
                nIndex++;
            }
        }
        #endregion Initialization

        #region Update and Draw


        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool
            otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Per-frame flags. The timers and the seconds check below decide them before
            // base.Update, and they are acted on only when IsActive.
            bool bUpdateAudioEngine = false;
            bool bUpdateParticles = false;
            bool bUpdateBackground = false;

            // The audio engine update runs at most once per five seconds of wall-clock time. The
            // deadline moves even while the screen is inactive, so a tick that falls during that
            // time is skipped, not deferred.
            if(DateTime.Now > m_UpdateAudioEngineTime)
            {
                bUpdateAudioEngine = true;
                m_UpdateAudioEngineTime = DateTime.Now.AddMilliseconds(5000);
            }

            // The random reshuffle runs at most once per eight seconds of wall-clock time, and
            // follows the same skip rule.
            if (DateTime.Now > m_UpdateParticleTime)
            {
                bUpdateParticles = true;
                m_UpdateParticleTime = DateTime.Now.AddMilliseconds(8000);
            }

            // In trial mode, once two minutes have passed since construction, the overlay flag
            // latches on.
            if (Guide.IsTrialMode)
            {
                if (DateTime.Now > m_TrialExpireTime)
                {
                    m_bShowTrialModeInfo = true;
                }
            }

            // The background burst is requested during any second of total game time that is a
            // multiple of 6, such as 0, 6, 12 and so on. Seconds is the component from 0 to 59, so
            // the pattern restarts every minute.
            if (gameTime.TotalGameTime.Seconds % 6 == 0)
            {
                bUpdateBackground = true;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // Process any audio updates and sounds
                if (bUpdateAudioEngine)
                {
                    Sound.audioEngine.Update();
                }

                // Input is read before audio is output, and both happen before
                // UpdateParticleEffects, which reads the drums' IsHit flags for this frame.
                CDrumSetSettings.ActiveDrumSet.UpdateInputState();
                CDrumSetSettings.ActiveDrumSet.OutputAudio();

                if (m_bRandomParticleSelection)
                {
                    if (bUpdateParticles)
                    {
                        UpdateRandomParticleSelection(gameTime);
                    }
                }
                // Only raises the shared request; UpdateParticleEffects decides whether a burst
                // actually starts.
                if (bUpdateBackground)
                {
                    m_bUpdateBackground = true;
                }


                // Spawns bursts from this frame's hits before every system is updated.
                UpdateParticleEffects();

                // All four slots are updated even when two point at the same system, which can
                // happen in random mode; that system is then updated twice in one frame.
                m_PrimaryParticle.Update(gameTime);
                m_SecondaryParticle.Update(gameTime);
                m_ThirdParticle.Update(gameTime);
                m_FourthParticle.Update(gameTime);

                m_BackgroundParticle1.Update(gameTime);
                m_BackgroundParticle2.Update(gameTime);
                m_BackgroundParticle3.Update(gameTime);
                m_BackgroundParticle4.Update(gameTime);
                m_BackgroundParticle5.Update(gameTime);
                m_BackgroundParticle6.Update(gameTime);
                m_BackgroundParticle7.Update(gameTime);

            }
        }


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Check for pause request.
            if (input.PauseGame)
                ScreenManager.AddScreen(new PauseMenuScreen());

        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Clear the background to black.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target,
                                               Color.Black, 0, 0);

            // Backgrounds are drawn first, so the slot effects and the trial overlay appear over
            // them.
            m_BackgroundParticle1.Draw(gameTime);
            m_BackgroundParticle2.Draw(gameTime);
            m_BackgroundParticle3.Draw(gameTime);
            m_BackgroundParticle4.Draw(gameTime);
            m_BackgroundParticle5.Draw(gameTime);
            m_BackgroundParticle6.Draw(gameTime);
            m_BackgroundParticle7.Draw(gameTime);

            m_PrimaryParticle.Draw(gameTime);
            m_SecondaryParticle.Draw(gameTime);
            m_ThirdParticle.Draw(gameTime);
            m_FourthParticle.Draw(gameTime);

            // The overlay needs both trial mode and the latched flag; once the game is no longer
            // in trial mode, the overlay is hidden even after the flag has latched.
            if (Guide.IsTrialMode)
            {
                if (m_bShowTrialModeInfo)
                {
                    DrawTrialModeInfo();
                }

            }


            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Centres the trial texture on the viewport using integer halves and draws it at alpha 200
        /// of 255, inside its own sprite batch. Example: an 800 by 600 viewport and a 400 by 200
        /// texture give an origin of (200, 200).
        /// </summary>
        void DrawTrialModeInfo()
        {
            SpriteBatch batch = ScreenManager.SpriteBatch;

            batch.Begin(SpriteBlendMode.AlphaBlend);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Vector2 origin = new Vector2((viewport.Width - m_trialModeTexture.Width) / 2, (viewport.Height - m_trialModeTexture.Height) / 2);

            batch.Draw(m_trialModeTexture, origin, new Color(255, 255, 255, 200));

            batch.End();
        }

        /// <summary>
        /// Groups this frame's drum hits into four sets, one per slot, and starts a burst in each
        /// slot whose set was hit, all at one random point on the screen. Ride feeds both the first
        /// and third slots, and crash feeds both the third and fourth, so one hit can start two
        /// effects. It then handles any pending background request.
        /// </summary>
        void UpdateParticleEffects()
        {
           bool bUpdateHiHat = false;
           bool bUpdateSnare = false;
           bool bUpdateKick = false;
           bool bUpdateOther = false;

           CDrumSet kit = CDrumSetSettings.ActiveDrumSet;

           if (kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE].IsHit ||
                kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_FOOT].IsHit ||
                kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_RIDE].IsHit)
           {   
               bUpdateHiHat = true;
           }

           if (kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE].IsHit ||
               kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_TOM_HIGH].IsHit ||
               kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_TOM_MID].IsHit)
           {
               bUpdateSnare = true;
           }

           if (kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1].IsHit ||
               kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_RIDE].IsHit ||
               kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH].IsHit )
           {
               bUpdateKick = true;
           }
           
           if(kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_TOM_LOW].IsHit ||
               kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH2].IsHit||
               kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH].IsHit||
               kit.Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_OTHER].IsHit)
           {
               bUpdateOther = true;
           }
           // One position per frame is shared by every slot burst, so simultaneous hits appear at
           // the same spot.
           Vector2 effectPosition = Vector2.Zero;
           effectPosition.X = ParticleSystem.RandomBetween(0f, ScreenManager.Game.GraphicsDevice.Viewport.Width);
           effectPosition.Y = ParticleSystem.RandomBetween(0f, ScreenManager.Game.GraphicsDevice.Viewport.Height);

           if (bUpdateHiHat)
           {
               m_PrimaryParticle.AddParticles(effectPosition);
           }
           if (bUpdateSnare)
           {
               m_SecondaryParticle.AddParticles(effectPosition);
           }
           if (bUpdateKick)
           {
               m_ThirdParticle.AddParticles(effectPosition);
           }
           if (bUpdateOther)
           {
               m_FourthParticle.AddParticles(effectPosition);
           }


           // A request is dropped while any background system is still active. Because Update
           // raises the request again on every frame of a matching second, a dropped request can
           // still start a burst later in that same second.
           if (m_BackgroundParticle1.Active || m_BackgroundParticle2.Active || m_BackgroundParticle3.Active ||
               m_BackgroundParticle4.Active || m_BackgroundParticle5.Active || m_BackgroundParticle6.Active || m_BackgroundParticle7.Active )
           {
               m_bUpdateBackground = false;
           }

           if (m_bUpdateBackground)
           {
               // The burst starts within 10 pixels of the viewport centre; for an 800 by 600
               // viewport that is X from 390 to 410 and Y from 290 to 310.
               Vector2 BackgroundEffectPosition = Vector2.Zero;
               BackgroundEffectPosition.X = ParticleSystem.RandomBetween((ScreenManager.Game.GraphicsDevice.Viewport.Width / 2) - 10,
                   ScreenManager.Game.GraphicsDevice.Viewport.Width / 2 + 10);
               BackgroundEffectPosition.Y = ParticleSystem.RandomBetween((ScreenManager.Game.GraphicsDevice.Viewport.Height / 2) - 10,
                   ScreenManager.Game.GraphicsDevice.Viewport.Height / 2 + 10);

               // The truncated draw picks systems 1 to 6 by value; every other result, 7 included,
               // falls through to the seventh.
               int nIndex = (int)ParticleSystem.RandomBetween(1, 8);

               if (nIndex == 1)
               {
                   m_BackgroundParticle1.AddParticles(BackgroundEffectPosition);
               }

               else if (nIndex == 2)
               {
                   m_BackgroundParticle2.AddParticles(BackgroundEffectPosition);
               }

               else if (nIndex == 3)
               {
                   m_BackgroundParticle3.AddParticles(BackgroundEffectPosition);
               }

               else if (nIndex == 4)
               {
                   m_BackgroundParticle4.AddParticles(BackgroundEffectPosition);
               }

               else if (nIndex == 5)
               {
                   m_BackgroundParticle5.AddParticles(BackgroundEffectPosition);
               }

               else if (nIndex == 6)
               {
                   m_BackgroundParticle6.AddParticles(BackgroundEffectPosition);
               }

               else 
               {
                   m_BackgroundParticle7.AddParticles(BackgroundEffectPosition);
               }
               // Cleared after spawning, so each request starts only one burst.
               m_bUpdateBackground = false;
           }
        }
    #endregion Update and Draw
    }
}
