/*
 * Runs a timed intro slideshow: a title and two lines of text are drawn over one of five
 * background images while a repeating drum loop grows louder. The constructor loads the jazz loop
 * into the audio player, sets the starting volumes and schedules the first image change.
 * LoadContent loads the textures and starts the screen's lifetime. Update ramps the drum volume,
 * starts the loop when it is not playing, and ends the screen once select is pressed or the
 * lifetime runs out, stopping the loop first. Draw moves to the next image every four seconds and
 * stays on the fifth.
 */
using System;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrumSession.DrumSet;
using DrumSession.Sounds;
using DrumSession.Helpers;

namespace GameStateManagement
{
    class IntroScreen : GameScreen
    {
        /// <summary>
        /// The screen exits by itself this many seconds after LoadContent.
        /// </summary>
        const float SCREEN_LIFE_TIME = 20.0f;
        /// <summary>
        /// Seconds between background image changes.
        /// </summary>
        const float TRANSITION_TIME = 4.0f;
        ContentManager content;
        DateTime m_TransitionTime;

        int m_CurrentTextureIndex;
        Texture2D m_introTexture1;
        Texture2D m_introTexture2;
        Texture2D m_introTexture3;
        Texture2D m_introTexture4;
        Texture2D m_introTexture5;
        Texture2D m_TitleTexture;

        DateTime m_expireTime;
        bool m_bExit;
        /// <summary>
        /// The title is centred half-way across and a quarter of the way down the configured
        /// screen, e.g. at 640,180 for 1280x720.
        /// </summary>
        float m_PosXTitle = GameSettings.Default.ScreenWidth / 2f;
        float m_PosYTitle = GameSettings.Default.ScreenHeight/4f;

        // Drum audio
        float m_fDrumVol = 0.25f;
        CDrumAudioPlayer m_AudioPlayer = new CDrumAudioPlayer();

        public IntroScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Set up drum beat 
            m_AudioPlayer.RepeatPlayback = true;
            // RepeatPlayback is set first, so the loop starts over after each pass until Stop is
            // called.
            CDrumLoops.InitializeJazzBeat(m_AudioPlayer, "Standard1");

            Sound.SetVolumes(GameSettings.Default.SoundVolume, GameSettings.Default.MusicVolume, m_fDrumVol);

            // Create new intro transition time
            m_TransitionTime = DateTime.Now.AddSeconds(TRANSITION_TIME);
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            m_introTexture1 = content.Load<Texture2D>("IntroScreen1");
            m_introTexture2 = content.Load<Texture2D>("IntroScreen2");
            m_introTexture3 = content.Load<Texture2D>("IntroScreen3");
            m_introTexture4 = content.Load<Texture2D>("IntroScreen4");
            m_introTexture5 = content.Load<Texture2D>("IntroScreen5");

            m_TitleTexture = content.Load<Texture2D>("DrumXPlosion_Title");

            // The lifetime counts from LoadContent, while the first image change is counted from
            // the constructor.
            m_expireTime = DateTime.Now.AddSeconds(SCREEN_LIFE_TIME);
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void HandleInput(InputState input)
        {
            if (input.MenuSelect)
            {
                // Only a flag is set here; Update does the stopping and exiting.
                m_bExit = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The volume grows by 0.25% per update: 0.25 × 1.0025^n passes 2.0 after about 833
            // updates. The ramp also stops once an exit is requested.
            if (!m_bExit && m_fDrumVol < 2.0f) // Hardcoded max volume of 2.0
            {
                m_fDrumVol *= 1.0025f;
                Sound.SetVolumes(GameSettings.Default.SoundVolume, GameSettings.Default.MusicVolume, m_fDrumVol);
            }

            // Play drum loop if not started
            if (!m_AudioPlayer.IsRunning && !this.IsExiting)
            {
                // The IsExiting test keeps the loop from starting again after Stop while the
                // screen is fading out.
                m_AudioPlayer.Play();
            }

            // Check if time is up
            if (m_expireTime.CompareTo(DateTime.Now) < 0)
            {
                m_bExit = true;
            }

            // If exiting screens
            if ((m_bExit) && (!IsExiting))
            {
                // The IsExiting guard makes Stop and ExitScreen run only once, even though m_bExit
                // stays true.
                m_AudioPlayer.Stop();
                this.ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            byte fade = TransitionAlpha;

            // Check if sprites need to be transitioned
            if (DateTime.Now > m_TransitionTime)
            {
                // Adding to the previous target rather than to Now keeps a steady four-second
                // pace. Only one step is taken per Draw, so a late frame is caught up over the
                // next draws.
                m_TransitionTime = m_TransitionTime.Add(TimeSpan.FromSeconds(TRANSITION_TIME));
                m_CurrentTextureIndex++;
            }

            Texture2D texture;
            if (m_CurrentTextureIndex == 0)
            {
                texture = m_introTexture1;
            }
            else if (m_CurrentTextureIndex == 1)
            {
                texture = m_introTexture2;
            }
            else if (m_CurrentTextureIndex == 2)
            {
                texture = m_introTexture3;
            }
            else if (m_CurrentTextureIndex == 3)
            {
                texture = m_introTexture4;
            }
            else
            {
                // An index of 4 or more keeps showing the fifth image.
                texture = m_introTexture5;
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // The grey tint from TransitionAlpha fades the background and title in and out. The
            // text below uses a fixed colour and does not fade.
            Color color = new Color(fade, fade, fade);
            spriteBatch.Draw(texture, fullscreen, color);

            SpriteFont font = ScreenManager.Font;

            // Draw tiitle
            Vector2 stringPosition = new Vector2(m_PosXTitle, m_PosYTitle);
            // Using the texture's centre as origin places the title's centre on the position.
            Vector2 stringOrigin = new Vector2(m_TitleTexture.Width/2, m_TitleTexture.Height/2);
            spriteBatch.Draw(m_TitleTexture, stringPosition, null, color,
                                     0, stringOrigin, 1, SpriteEffects.None, 0);

            // Draw instructions
            string strInstruction = "Press <start> to continue";
            // The instruction sits 400 pixels below the title's centre. Half its measured size is
            // used as origin, so it is centred and the 0.8 scale shrinks it about that centre.
            stringPosition.Y += 400;
            stringOrigin = font.MeasureString(strInstruction) / 2;
            spriteBatch.DrawString(font, strInstruction, stringPosition, Color.Wheat, 0,
                                    stringOrigin, 0.8f, SpriteEffects.None, 0);

            // Draw web site
            string strSite = "www.rhythmgame.example";
            // The second line goes 50 pixels below the instruction and is centred the same way.
            stringPosition.Y += 50; 
            stringOrigin = font.MeasureString(strSite) / 2;
            spriteBatch.DrawString(font, strSite, stringPosition, Color.Wheat, 0,
                                    stringOrigin, 0.8f, SpriteEffects.None, 0);


            spriteBatch.End();
        }
    }
}
