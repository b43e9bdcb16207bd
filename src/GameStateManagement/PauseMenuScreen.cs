using System;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen()
            : base("Paused")
        {
            InitMenu();
        }

        /// <summary>
        /// Initializes menu items and listeners.
        /// </summary>
        void InitMenu()
        {
            // As a popup, the session screen underneath stays in place instead of transitioning
            // off.
            IsPopup = true;
            var optionsMenu = new MenuEntry("Options");
            var resumeGame = new MenuEntry("Resume Session");
            var quitGame = new MenuEntry("Exit");

            optionsMenu.Selected += optionMenuEntrySelected;
            // Resume uses the same handler as the cancel/back input, so both leave the menu the
            // same way.
            resumeGame.Selected += OnCancel;
            quitGame.Selected += QuitGameMenuEntrySelected;

            // Entries appear in the order they are added.
            MenuEntries.Add(optionsMenu);
            MenuEntries.Add(resumeGame);
            MenuEntries.Add(quitGame);

        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, EventArgs e)
        {
            var confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to exit the session?");

            // Only acceptance quits; declining the message box returns to this pause menu.
            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox);
        }

        void optionMenuEntrySelected(object sender, EventArgs e)
        {
            var optionsMenu = new OptionsMenuScreen();
            ScreenManager.AddScreen(optionsMenu);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            DrumSession.Sounds.Sound.Play(DrumSession.Sounds.Sound.SoundsEnum.menu_confirm);
            // The current screens are swapped for the background and main menu through the loading
            // screen.
            LoadingScreen.Load(ScreenManager, false, string.Empty,
                               new BackgroundScreen(), new MainMenuScreen());
        }
        #endregion

        #region Draw
        /// <summary>
        /// At full alpha, 255 * 2 / 3 = 170 darkening, which is stronger than the list popup's 127.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            base.Draw(gameTime);
        }
        #endregion
    }
}
