/*
 * Shows centred credit lines on a panel while a drum beat loops behind them. The constructor sets
 * up the repeating player and the volumes. Update starts playback whenever the player is not
 * running and the screen is not exiting, and HandleInput stops the player before exiting on select
 * or cancel. Draw lays out a scaled title and then each line in turn, all centred on the panel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DrumSession.DrumSet;
using DrumSession.Helpers;
using DrumSession.Sounds;

namespace GameStateManagement
{
    /// <summary>
    /// The credits over the background, with a drum loop on the Standard1 kit while they show.
    /// Select or cancel stops the loop and closes the screen.
    /// </summary>
    class CreditsScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The drum volume of the loop; the main menu puts the saved volumes back on exit.
        /// </summary>
        private const float CREDITS_DRUM_VOLUME = 1.0f;

        /// <summary>
        /// Empty entries draw nothing but still advance one line, which leaves blank gaps.
        /// </summary>
        private static readonly string[] CREDITS_LINES =
        {
            "Game design and programming",
            "Drum kits and sound design",
            "Visual effects",
            "",
            "Find out more at www.rhythmgame.example",
            "",
            "Thanks for playing!",
        };

        /// <summary>
        /// Created with the screen, so the constructor can load the beat into it before the screen
        /// is added.
        /// </summary>
        private CDrumAudioPlayer m_AudioPlayer = new CDrumAudioPlayer();
        private Texture2D m_gradientTexture;

        #endregion

        #region Initialization

        public CreditsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            m_AudioPlayer.RepeatPlayback = true;
            CDrumLoops.InitializeStandardBeat(m_AudioPlayer, "Standard1");

            // Only the drum volume is overridden; sound and music keep their saved values.
            Sound.SetVolumes(GameSettings.Default.SoundVolume, GameSettings.Default.MusicVolume, CREDITS_DRUM_VOLUME);
        }

        public override void LoadContent()
        {
            m_gradientTexture = ScreenManager.Game.Content.Load<Texture2D>("DialogBackground");
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            if (input.MenuSelect || input.MenuCancel)
            {
                // Stopped before ExitScreen, so no beat plays during the exit transition.
                m_AudioPlayer.Stop();
                ExitScreen();
            }
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The IsExiting check keeps the loop from starting again once it has been stopped.
            if (!m_AudioPlayer.IsRunning && !IsExiting)
            {
                // Also restarts playback if the player stops while the screen stays open.
                m_AudioPlayer.Play();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // The panel is two thirds of the viewport and centred: 853×480 at (213, 120) on
            // 1280×720. The slide below adds TransitionPosition² × 100, so the panel sits 25
            // pixels lower at half transition and 100 lower when fully off.
            Rectangle recPanel = new Rectangle(viewport.Width / 6, viewport.Height / 6,
                                               viewport.Width * 2 / 3, viewport.Height * 2 / 3);
            // The panel slides up into place during transitions.
            recPanel.Y += (int)(TransitionPosition * TransitionPosition * 100);
            Color textColor = new Color(0, 0, 0, (int)TransitionAlpha);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(m_gradientTexture, recPanel, new Color(255, 255, 255, (int)TransitionAlpha));

            // Each string's origin is half its measured width, so it is centred on the panel's
            // middle X.
            Vector2 position = new Vector2(recPanel.Center.X, recPanel.Y + 30);
            const string strTitle = "Credits";
            spriteBatch.DrawString(font, strTitle, position, textColor, 0,
                                   new Vector2(font.MeasureString(strTitle).X / 2, 0), 1.5f, SpriteEffects.None, 0);
            // The title is drawn at 1.5 scale, so the first line starts 2.5 line spacings below
            // it; later lines are 1.2 spacings apart.
            position.Y += font.LineSpacing * 2.5f;

            foreach (string strLine in CREDITS_LINES)
            {
                spriteBatch.DrawString(font, strLine, position, textColor, 0,
                                       new Vector2(font.MeasureString(strLine).X / 2, 0), 1.0f, SpriteEffects.None, 0);
                position.Y += font.LineSpacing * 1.2f;
            }

            spriteBatch.End();
        }

        #endregion
    }
}
