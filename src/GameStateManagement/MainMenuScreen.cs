namespace GameStateManagement
{
    using System;
    using System.Collections.Generic;

    using DrumSession.Sounds;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Trial state as seen at construction. Update compares it with the live state to detect a
        /// purchase.
        /// </summary>
        bool m_bInTrialMode;
        MenuEntry m_purchaseMenuEntry;

        List<string> m_tipMessages;

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("Drum XPlosion")
        {
            DrawMenuTitle = false;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Create our menu entries.
            MenuEntry playGameMenuEntry = new MenuEntry("Play The Drums!");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            // Always created so Update can remove it by reference, but the handler is only hooked
            // up and the entry only added in trial mode.
            m_purchaseMenuEntry = new MenuEntry("Purchase Full Version");
            if (Guide.IsTrialMode)
            {
                m_purchaseMenuEntry.Selected += new EventHandler<EventArgs>(PurchaseMenuEntrySelected);
                m_bInTrialMode = true;
            }
            else
            {
                m_bInTrialMode = false;
            }
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            // Routes through the OnCancel override, so choosing Exit asks for confirmation just
            // like backing out.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            if (Guide.IsTrialMode)
            {
                MenuEntries.Add(m_purchaseMenuEntry);
            }
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            Sound.SetVolumes(DrumSession.Helpers.GameSettings.Default.SoundVolume, DrumSession.Helpers.GameSettings.Default.MusicVolume, DrumSession.Helpers.GameSettings.Default.DrumVolume);

            m_tipMessages = new List<string>();
            m_tipMessages.Add("Tip: Change drum sounds and button settings in the configuration menu");
            m_tipMessages.Add("Tip: You can use up to 2 controllers to play the drums");
            m_tipMessages.Add("Tip: Access your music library via the 'Guide' button while you play");
            m_tipMessages.Add("Tip: Set up a 2nd pedal as a kick or a hi-hat in the configuration menu");
            m_tipMessages.Add("Tip: Tweak the reverb and pitch in the configuration menu");
            m_tipMessages.Add("Tip: Change the visual settings in the options menu");
            m_tipMessages.Add("Tip: Find out more information at www.rhythmgame.example");
        }

        #region Handle Input

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, EventArgs e)
        {
            // A new Random is seeded from the clock on each selection. Next's upper bound is
            // exclusive, so 7 tips give an index from 0 to 6.
            Random rnd = new Random();

            int pos = rnd.Next(0, m_tipMessages.Count);

            LoadingScreen.Load(ScreenManager, true, m_tipMessages[pos], new GameplayScreen());
        }


        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, EventArgs e)
        {
            OptionsMenuScreen optionsMenuScreen = new OptionsMenuScreen();

            ScreenManager.AddScreen(optionsMenuScreen);
        }


        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, EventArgs e)
        {
            CreditsScreen creditsScreen = new CreditsScreen();
            // Re-applies the saved volumes when the credits screen exits, so any level changed
            // while it ran is put back to the stored settings.
            creditsScreen.OnExit += new EventHandler<EventArgs>(credits_OnExit);
            ScreenManager.AddScreen(creditsScreen);
        }

        void PurchaseMenuEntrySelected(object sender, EventArgs e)
        {
            try
            {
                // The cast holds because this handler is only ever attached to a MenuEntry's
                // Selected event.
                MenuEntry entry = (MenuEntry)sender;
                Guide.ShowMarketplace(entry.LastPlayerIndex);
            }
            catch (Exception)
            {
                // this should only occur if user is relying on XBLA download, and user whose 
                // sign in is active is not permitted to do online purchases
                MessageBoxScreen screen = new MessageBoxScreen("Not allowed - ensure this gamertag can purchase online content.", MessageBoxScreen.ButtonTypes.BTN_OK);
                ScreenManager.AddScreen(screen);
            }
        }

        void credits_OnExit(object sender, EventArgs e)
        {
            Sound.SetVolumes(DrumSession.Helpers.GameSettings.Default.SoundVolume, DrumSession.Helpers.GameSettings.Default.MusicVolume, DrumSession.Helpers.GameSettings.Default.DrumVolume);
        }

        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel()
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit?");

            confirmExitMessageBox.Accepted += new EventHandler<EventArgs>(ConfirmExitMessageBoxAccepted);

            ScreenManager.AddScreen(confirmExitMessageBox);
        }    


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, 
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Checked every frame and acts only once. Removing the entry shifts Credits and Exit
            // up by one index.
            if ((m_bInTrialMode) && (!Guide.IsTrialMode))
            {
                // player has purchased the game
                m_bInTrialMode = false;
                MenuEntries.Remove(m_purchaseMenuEntry);
            }
        }
        #endregion
    }
}
