/*
 * Sets up the game window from saved settings, registers the screen manager and gamer services as
 * components, and starts sound in the constructor. When the run begins, it records the viewport's
 * title-safe area and stacks a background screen under an intro screen. The main menu is added
 * only when the intro raises its exit event. Each frame clears to black, and then the components
 * draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using DrumSession;
using GameStateManagement;
using DrumSession.Sounds;
using DrumSession.DrumSet;
using DrumSession.Helpers;

namespace DrumSession
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class DrumSessionGame : Game
    {
        GraphicsDeviceManager graphics;
        
        ScreenManager m_screenManager;
        public DrumSessionGame()
        {
            // The fullscreen flag and preferred back-buffer size are set before the device exists,
            // so they take effect when the device is created.
            graphics = new GraphicsDeviceManager(this);

            graphics.IsFullScreen = GameSettings.Default.Fullscreen;
            graphics.PreferredBackBufferWidth = GameSettings.Default.ScreenWidth;
            graphics.PreferredBackBufferHeight = GameSettings.Default.ScreenHeight;
            
            // Initialize the screen management
            Content.RootDirectory = "Content";
            m_screenManager = new ScreenManager(this);
            Components.Add(m_screenManager);

            GamerServicesComponent gs = new GamerServicesComponent(this);
            Components.Add(gs);

            Sound.Initialize();
        }


        protected override void BeginRun()
        {
            // BeginRun runs once the graphics device exists, so the viewport can be read here; the
            // safe area is captured once, at this point.
            GameSettings.Default.SafeArea = m_screenManager.GraphicsDevice.Viewport.TitleSafeArea;

            m_screenManager.AddScreen(new BackgroundScreen());
            CDrumSetSettings.Initialize();
            
            // Add the intro screen
            IntroScreen introScreen = new IntroScreen();
            // The main menu is added only from this handler, so it appears after the intro has
            // finished rather than alongside it.
            introScreen.OnExit += new EventHandler<EventArgs>(introScreen_OnExit);
            m_screenManager.AddScreen(introScreen);


                 
            base.BeginRun();
        }

        void introScreen_OnExit(object sender, EventArgs e)
        {
            m_screenManager.AddScreen(new MainMenuScreen());
        }

        protected override void Draw(GameTime gameTime)
        {
            // The clear comes before base.Draw because base.Draw draws the components, including
            // every screen held by the screen manager.
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
