/*
 * Options menu with four entries: drum kit, drum configuration, visual settings and back. Choosing
 * the kit or visual entry opens a list screen beside that entry. In trial mode, kits whose name
 * lacks "Standard" get a suffix, and picking one offers a Marketplace purchase instead. Moving
 * focus through the kit list plays a looping beat of that kit on one shared audio player, and the
 * volumes are restored when the list exits. A single help box is refilled and repositioned on each
 * entry's focus change, and Update opens it after a delay. That box is created in LoadContent, so
 * the handlers that use it depend on content having been loaded first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using DrumSession.Sounds;
using DrumSession.DrumSet;
using DrumSession.Helpers;

namespace GameStateManagement
{
    /// <summary>
    /// Zune-style options menu system.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        /// <summary>
        /// Horizontal gap between a menu entry and the list screen it opens.
        /// </summary>
        const float LIST_OFFSET_X = 300f;

        ListMenuScreen m_lstDrumCats;
        ListMenuScreen m_lstVisualEffects;
        MenuEntry m_mnuDrumCategory;

        CHelpMessage m_HelpBox;

        /// <summary>
        /// One looping player is reused for every kit preview; InitializeDrumLoop stops and resets
        /// it before loading the next loop.
        /// </summary>
        CDrumAudioPlayer m_AudioPlayer;
        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen() : base("Options")
        {
            DrawMenuTitle = false;

            // Create our menu entries.
            m_mnuDrumCategory = new MenuEntry("Drum Kit: " + CDrumSetSettings.ActiveDrumSet.Name);
            MenuEntry mnuDrumSettings = new MenuEntry("Drum Configuration");
            MenuEntry mnuVisualEffects = new MenuEntry("Visual Settings");
            MenuEntry cancelEntry = new MenuEntry("Back");

            m_AudioPlayer = new CDrumAudioPlayer();
            m_AudioPlayer.RepeatPlayback = true;

            // Hook up menu event handlers.
            m_mnuDrumCategory.Selected += mnuDrumCategorySelected;
            m_mnuDrumCategory.FocusChanged += new EventHandler<EventArgs>(menuItemFocus);
            m_mnuDrumCategory.InfoText = "Select a new drum kit";

            mnuDrumSettings.Selected += mnuDrumSettingsSelected;
            mnuDrumSettings.FocusChanged += new EventHandler<EventArgs>(menuItemFocus);
            mnuDrumSettings.InfoText = "Advanced settings (sounds and controllers)";

            mnuVisualEffects.Selected += new EventHandler<EventArgs>(mnuVisualEffectsSelected);
            mnuVisualEffects.FocusChanged += new EventHandler<EventArgs>(menuItemFocus);
            mnuVisualEffects.InfoText = "Specify visual effects that occur when playing the drums";

            cancelEntry.Selected += OnCancel;
            cancelEntry.FocusChanged += new EventHandler<EventArgs>(menuItemFocus);


            // Add entries to the menu.
            MenuEntries.Add(m_mnuDrumCategory);
            MenuEntries.Add(mnuDrumSettings);
            MenuEntries.Add(mnuVisualEffects);
            MenuEntries.Add(cancelEntry);
        }

        /// <summary>
        /// Stopping and resetting first keeps the previous kit's loop from playing on.
        /// RepeatPlayback is set again after Reset so that the new loop keeps repeating.
        /// </summary>
        void InitializeDrumLoop(string strDrumSetName)
        {
            m_AudioPlayer.Stop();
            m_AudioPlayer.Reset();
            m_AudioPlayer.RepeatPlayback = true;
            CDrumLoops.InitializeBluesBeat(m_AudioPlayer, strDrumSetName);
        }
        /// <summary>
        /// Earliest time the help box may open. It starts HELP_TIME seconds after construction and
        /// is pushed back on each focus change.
        /// </summary>
        DateTime m_ShowHelpTime = DateTime.Now.Add(TimeSpan.FromSeconds(GameSettings.HELP_TIME));
        void mnuDrumCategorySelected(object sender, EventArgs e)
        {
            // Clearing IsOverHelpArea keeps Update from reopening the help box while the list
            // screen is on top.
            m_HelpBox.Close();
            m_HelpBox.IsOverHelpArea = false;
            
            m_lstDrumCats = new ListMenuScreen("Drum Sets");

            foreach (string strDrumCat in CDrumSetSettings.AllDrumSets.Keys)
            {
                string strItemName = strDrumCat;
                // The suffix makes the list text differ from the dictionary key, for example
                // "Rock" becomes "Rock (Full Version Only)". mnuListItemSelected and
                // mnuListItemFocus both check for this suffix.
                if (Guide.IsTrialMode && !strItemName.Contains("Standard"))
                {
                    strItemName += " (Full Version Only)";
                }
                m_lstDrumCats.AddListItem(strItemName);
            }

            m_lstDrumCats.Sort();

            MenuEntry mnuThis= (MenuEntry)sender;
            // The list is placed to the right of the chosen entry; an entry at (100, 200) puts the
            // list at (400, 200).
            m_lstDrumCats.SetListPosition(mnuThis.Position.X + LIST_OFFSET_X, mnuThis.Position.Y);
            m_lstDrumCats.ListItemSelected += mnuListItemSelected;
            m_lstDrumCats.ListItemReceivedFocus += mnuListItemFocus;
            m_lstDrumCats.OnExit += mnuListExit;
            // The active kit is preselected by its Name. In trial mode, a suffixed item's text no
            // longer matches the plain name.
            m_lstDrumCats.SelectedItem = CDrumSetSettings.ActiveDrumSet.Name;

            ScreenManager.AddScreen(m_lstDrumCats);
        }

        void mnuDrumSettingsSelected(object sender, EventArgs e)
        {
            m_HelpBox.Close();
            m_HelpBox.IsOverHelpArea = false;

            DrumsetSettingsScreen drumSettingsScreen = new DrumsetSettingsScreen();
            // The kit may change inside the configuration screen, so the entry's label is rebuilt
            // when that screen exits.
            drumSettingsScreen.OnExit += new EventHandler<EventArgs>(drumSetSettingsScreen_OnExit);
            ScreenManager.AddScreen(drumSettingsScreen);
        }

        void drumSetSettingsScreen_OnExit(object sender, EventArgs e)
        {
            m_mnuDrumCategory.Text = "Drum Kit: " + CDrumSetSettings.ActiveDrumSet.Name;
        }

        void mnuVisualEffectsSelected(object sender, EventArgs e)
        {
            m_HelpBox.Close();
            m_HelpBox.IsOverHelpArea = false;

            m_lstVisualEffects = new ListMenuScreen("Visual Effects");
            
            m_lstVisualEffects.AddListItem(GameSettings.VE_DOTS);
            m_lstVisualEffects.AddListItem(GameSettings.VE_FIREWORKS);
            m_lstVisualEffects.AddListItem(GameSettings.VE_PAINTS);
            m_lstVisualEffects.AddListItem(GameSettings.VE_FLARE);
            m_lstVisualEffects.AddListItem(GameSettings.VE_RANDOM);

            MenuEntry mnuThis= (MenuEntry)sender;
            m_lstVisualEffects.SetListPosition(mnuThis.Position.X + LIST_OFFSET_X, mnuThis.Position.Y);
            m_lstVisualEffects.ListItemSelected += mnuListItemVisualEffectSelected;
            
            ScreenManager.AddScreen(m_lstVisualEffects);
        }


        void mnuListItemSelected(object sender, EventArgs e)
        {
            string strCat = m_lstDrumCats.SelectedItem;
            
            // A suffixed item only raises the purchase prompt and returns, leaving the active kit
            // unchanged.
            if (strCat.Contains(" (Full Version Only)") )
            {
                MessageBoxScreen msgShowMarketPlace = new MessageBoxScreen("Select all drum sets in the full version. Purchase the full version?");
                msgShowMarketPlace.Accepted += new EventHandler<EventArgs>(MessageShowMarketPlaceAccepted);
                ScreenManager.AddScreen(msgShowMarketPlace);
                return;
            }

            // Only unsuffixed texts reach this line, and those are exactly the dictionary keys
            // that were added to the list.
            CDrumSetSettings.ActiveDrumSet = CDrumSetSettings.AllDrumSets[strCat];
            m_mnuDrumCategory.Text = "Drum Kit: " + CDrumSetSettings.ActiveDrumSet.Name;
        }

        void MessageShowMarketPlaceAccepted(object sender, EventArgs e)
        {
            // Any exception from opening the Marketplace is shown as an OK-only message instead of
            // propagating.
            try
            {
                // The sender is the message box that raised Accepted; its LastPlayerIndex
                // identifies the controller used to accept.
                MessageBoxScreen screen = (MessageBoxScreen)sender;
                Guide.ShowMarketplace(screen.LastPlayerIndex);
            }
            catch (Exception)
            {
                MessageBoxScreen errorScreen = new MessageBoxScreen("Not allowed - ensure this gamertag can purchase online content.", MessageBoxScreen.ButtonTypes.BTN_OK);
                ScreenManager.AddScreen(errorScreen);
            }
        }

        void mnuListItemFocus(object sender, EventArgs e)
        {
            // The third argument takes the place that DrumVolume holds in mnuListExit, which puts
            // the saved value back when the list closes.
            Sound.SetVolumes(GameSettings.Default.SoundVolume, GameSettings.Default.MusicVolume,3.00f);
            
            string strCat = m_lstDrumCats.SelectedItem;
            // Hack for the demo version.
            if (strCat.Contains(" (Full Version Only)"))
            {
                strCat = strCat.Replace(" (Full Version Only)", "");
            }
            InitializeDrumLoop(strCat);
            m_AudioPlayer.Play();
        }

        void menuItemFocus(object sender, EventArgs e)
        {
            MenuEntry mnuThis = (MenuEntry)sender;

            m_HelpBox.Close();
            Vector2 mnuPos = mnuThis.Position;
            // The help box sits 50 units above the focused entry.
            mnuPos.Y = mnuPos.Y - 50;
            m_HelpBox.Position = mnuPos;
            m_HelpBox.Clear();
            
            // An entry with empty info text gets no help box, because Update only shows the box
            // while IsOverHelpArea is true.
            if (mnuThis.InfoText.Length > 0)
            {
                m_HelpBox.IsOverHelpArea = true;
                m_HelpBox.AddLine(mnuThis.InfoText);
            }
            else
                m_HelpBox.IsOverHelpArea = false;

            // Each focus change restarts the delay, so the box waits HELP_TIME seconds after the
            // latest move.
            m_ShowHelpTime = DateTime.Now.Add(TimeSpan.FromSeconds(GameSettings.HELP_TIME));
        }

        void mnuListExit(object sender, EventArgs e)
        {
            // Restores all three saved volumes, including the drum volume that the preview
            // replaced.
            m_AudioPlayer.Stop();
            Sound.SetVolumes(GameSettings.Default.SoundVolume, GameSettings.Default.MusicVolume, GameSettings.Default.DrumVolume);
        }

        void mnuListItemVisualEffectSelected(object sender, EventArgs e)
        {
            // The list text is stored directly, so the setting holds one of the VE_ constants
            // added in mnuVisualEffectsSelected.
            GameSettings.Default.CurrentVisualEffect = m_lstVisualEffects.SelectedItem;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // base.LoadContent runs first; the help box then takes the inherited m_gradientTexture
            // along with the manager's sprite batch and font.
            m_HelpBox = new CHelpMessage(ScreenManager.SpriteBatch, ScreenManager.Font, m_gradientTexture);
            m_HelpBox.FontScale = 0.9f;
        }

        public override void OnActive()
        {
            OnFocusChange();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            m_HelpBox.Update(gameTime);
            // All three conditions must hold: the delay has passed, the box is closed, and the
            // focused entry had info text. This lets a closed box reopen after a fresh delay.
            if (DateTime.Now > m_ShowHelpTime && 
                m_HelpBox.State == CHelpMessage.MessageStates.MSG_CLOSED && 
                m_HelpBox.IsOverHelpArea)
            {
                m_HelpBox.Show();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Integer arithmetic dims the screens below to two thirds of the transition value; for
            // example, 255 gives 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);

            // The help box is drawn after the menu so that it appears on top.
            m_HelpBox.Draw(gameTime);
        }
    }
}
