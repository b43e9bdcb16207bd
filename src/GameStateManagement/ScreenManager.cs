using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen instances. It keeps
    /// a stack of screens, calls their Update and Draw methods at the appropriate times, and
    /// routes input to the topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Bottom to top: the last screen is drawn last and gets input first.
        /// </summary>
        private List<GameScreen> m_Screens = new List<GameScreen>();
        private List<GameScreen> m_ScreensToUpdate = new List<GameScreen>();

        private InputState m_Input = new InputState();

        private SpriteBatch m_SpriteBatch;
        private SpriteFont m_Font;
        private Texture2D m_BlankTexture;

        private bool m_bIsInitialized;

        /// <summary>
        /// The screen that had the focus last frame, so OnActive is called only when the focus
        /// moves to another screen.
        /// </summary>
        private GameScreen m_FocusedScreen;

        #endregion

        #region Properties

        /// <summary>
        /// A sprite batch shared by all the screens.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return m_SpriteBatch; }
        }

        /// <summary>
        /// A font shared by all the screens.
        /// </summary>
        public SpriteFont Font
        {
            get { return m_Font; }
        }

        #endregion

        #region Initialization

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            m_bIsInitialized = true;
        }

        /// <summary>
        /// Loads the shared content and the content of the screens added before the device
        /// existed.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            m_SpriteBatch = new SpriteBatch(GraphicsDevice);
            m_Font = content.Load<SpriteFont>("menufont");
            m_BlankTexture = content.Load<Texture2D>("blank");

            foreach (GameScreen screen in m_Screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in m_Screens)
            {
                screen.UnloadContent();
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Reads the input and updates every screen from the top down; only the topmost active
        /// screen handles input.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            m_Input.Update();

            // Screens may add or remove screens while they update, so a copy is walked.
            m_ScreensToUpdate.Clear();
            m_ScreensToUpdate.AddRange(m_Screens);

            bool bOtherScreenHasFocus = false;
            bool bCoveredByOtherScreen = false;

            while (m_ScreensToUpdate.Count > 0)
            {
                GameScreen screen = m_ScreensToUpdate[m_ScreensToUpdate.Count - 1];
                m_ScreensToUpdate.RemoveAt(m_ScreensToUpdate.Count - 1);

                screen.Update(gameTime, bOtherScreenHasFocus, bCoveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // The first active screen found gets the input.
                    if (!bOtherScreenHasFocus)
                    {
                        if (m_FocusedScreen != screen)
                        {
                            m_FocusedScreen = screen;
                            screen.OnActive();
                        }

                        screen.HandleInput(m_Input);

                        bOtherScreenHasFocus = true;
                    }

                    // A full screen covers every screen beneath it; a popup does not.
                    if (!screen.IsPopup)
                    {
                        bCoveredByOtherScreen = true;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the screens bottom-up, skipping hidden ones.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in m_Screens.ToArray())
            {
                if (screen.ScreenState == ScreenState.Hidden)
                {
                    continue;
                }

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen on top. A screen that exited before may be added again.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // A screen still on its way out is moved back to the top instead of added twice.
            m_Screens.Remove(screen);

            if (m_bIsInitialized)
            {
                screen.LoadContent();
            }

            m_Screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen at once, without its exit transition. Usually a screen calls
        /// ExitScreen instead.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (!m_Screens.Contains(screen))
            {
                return;
            }

            if (m_bIsInitialized)
            {
                screen.UnloadContent();
            }

            m_Screens.Remove(screen);
            m_ScreensToUpdate.Remove(screen);

            if (m_FocusedScreen == screen)
            {
                m_FocusedScreen = null;
            }
        }

        /// <summary>
        /// A copy of the screens, bottom to top.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return m_Screens.ToArray();
        }

        /// <summary>
        /// Draws a black layer of the given alpha over the whole viewport, to darken the screens
        /// beneath a popup or to fade them out.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            m_SpriteBatch.Begin();

            m_SpriteBatch.Draw(m_BlankTexture,
                               new Rectangle(0, 0, viewport.Width, viewport.Height),
                               new Color(0, 0, 0, alpha));

            m_SpriteBatch.End();
        }

        #endregion
    }
}
