using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// The loading screen coordinates the move from one set of screens to another: every screen
    /// on the stack exits, and once they are gone the new screens are added and the loading
    /// screen removes itself. A slow load shows "Loading..." and a message meanwhile.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        private bool m_bLoadingIsSlow;
        private bool m_bOtherScreensAreGone;
        private string m_strMessage;
        private GameScreen[] m_ScreensToLoad;

        #endregion

        #region Initialization

        /// <summary>
        /// Private: screens are loaded through the static Load method.
        /// </summary>
        private LoadingScreen(bool loadingIsSlow, string message, GameScreen[] screensToLoad)
        {
            m_bLoadingIsSlow = loadingIsSlow;
            m_strMessage = message;
            m_ScreensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Makes every current screen exit and starts the loading screen, which adds the given
        /// screens once the others are gone.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, string message,
                                params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }

            screenManager.AddScreen(new LoadingScreen(loadingIsSlow, message, screensToLoad));
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (m_bOtherScreensAreGone)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in m_ScreensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen);
                    }
                }

                // The load was one long frame; the game's timing should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        /// <summary>
        /// The screens are loaded only after a frame in which the loading screen is drawn alone,
        /// so a slow load shows its message first.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if ((ScreenState == ScreenState.Active) && (ScreenManager.GetScreens().Length == 1))
            {
                m_bOtherScreensAreGone = true;
            }

            if (m_bLoadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

                const string strLoading = "Loading...";
                Vector2 loadingPosition = (viewportSize - font.MeasureString(strLoading)) / 2;
                Vector2 messagePosition = new Vector2((viewportSize.X - font.MeasureString(m_strMessage).X) / 2,
                                                      loadingPosition.Y + font.LineSpacing * 2);

                Color color = new Color(255, 255, 255, (int)TransitionAlpha);

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                spriteBatch.DrawString(font, strLoading, loadingPosition, color);
                spriteBatch.DrawString(font, m_strMessage, messagePosition, color);
                spriteBatch.End();
            }
        }

        #endregion
    }
}
