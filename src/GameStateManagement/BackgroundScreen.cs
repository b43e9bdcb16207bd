using System;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// Background screen used for rest of game.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        /// <summary>
        /// A private ContentManager means UnloadContent frees only this screen's texture.
        /// </summary>
        ContentManager content;
        Texture2D backgroundTexture;


        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Loads graphics content for this screen using its own ContentManager,
        /// which is unloaded again when the screen is removed.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("MainDrumSet");
        }
        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps the backdrop from transitioning off
            // when menus or other screens cover it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // At a fade of 0 the backdrop draws black.
            byte fade = TransitionAlpha;

            // This blend mode ignores alpha, so fading comes only from the color tint.
            spriteBatch.Begin(SpriteBlendMode.None);

            spriteBatch.Draw(backgroundTexture, fullscreen,
                            new Color(fade, fade, fade));

            spriteBatch.End();
        }
    }
}
