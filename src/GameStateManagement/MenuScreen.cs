namespace GameStateManagement
{
    using System;
    using System.Collections.Generic;
    
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

	/// <summary>
	/// Base class for screens that contain a menu of options. The user can
	/// move up and down to select an entry, or cancel to back out of the screen.
	/// </summary>
	internal abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// List order is both the display order and the up/down navigation order.
        /// </summary>
        private List<MenuEntry> menuEntries = new List<MenuEntry>();
        /// <summary>
        /// Index into menuEntries. HandleInput keeps it within 0..Count-1, and OnFocusChange and
        /// OnSelectEntry index with it, so at least one entry is assumed.
        /// </summary>
        protected int selectedEntry = 0;
        string menuTitle;

        // menu style
        const int MENU_PANEL_ALPHA = 200;
        private const int HORIZ_PAD = 25;
        private const int VERT_PAD = 40;
        private const int LEFT_BORDER = 80;
        private const int TOP_BORDER = 40;

        /// <summary>
        /// Positions are fixed from SafeArea when the screen is constructed. For example,
        /// SafeArea.X 64 puts items at x 144, and items start 200 px below SafeArea.Y.
        /// </summary>
        private float m_posXMenuItem = DrumSession.Helpers.GameSettings.Default.SafeArea.X + LEFT_BORDER;
        private float m_posYMenuItem = DrumSession.Helpers.GameSettings.Default.SafeArea.Y + TOP_BORDER + 160;
        private Color m_TitleColor = Color.Black;

        private float posXTitle = DrumSession.Helpers.GameSettings.Default.SafeArea.X + LEFT_BORDER;
        private float posYTitle = DrumSession.Helpers.GameSettings.Default.SafeArea.Y + TOP_BORDER;

        protected Texture2D m_gradientTexture;
        private Texture2D m_arrowTexture;

        private bool m_bDrawPanel = true;
        private bool m_bDrawTitle = true;

        /// <summary>
        /// At most 8 entries are shown, namely indices m_iVisibleStartIndex up to
        /// m_iVisibleStartIndex + 7.
        /// </summary>
        protected const int MAX_MENU_COUNT = 8;

        protected int m_iVisibleStartIndex = 0;
        private bool m_bScrollEnabled = false;

        // used to prevent pills button jam
        private int m_iScrollRefreshCount = 0;

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected List<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }


        public Color TitleColor
        {
            get { return m_TitleColor; }
            set { m_TitleColor = value; }
        }

        public bool DrawPanel
        {
            get { return m_bDrawPanel; }
            set { m_bDrawPanel = value; }
        }


        public float PosYMenuItem
        {
            get { return m_posYMenuItem; }
            set { m_posYMenuItem = value; }
        }

        public float PosXMenuItem
        {
            get { return m_posXMenuItem; }
            set { m_posXMenuItem = value; }
        }


        public bool DrawMenuTitle
        {
            get { return m_bDrawTitle; }
            set { m_bDrawTitle = value; }
        }


        public bool ScrollEnabled
        {
            get { return m_bScrollEnabled; }
            set { m_bScrollEnabled = value; }
        }

        #endregion

        #region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            m_gradientTexture = content.Load<Texture2D>("DialogBackground");
            m_arrowTexture = content.Load<Texture2D>("Arrow");
        }
        #endregion


        #region Handle Input

		/// <summary>
		/// Responds to user input, changing the selected entry and accepting
		/// or cancelling the menu.
		/// </summary>
		public override void HandleInput(InputState input)
        {
            bool bMenuUp = false;
            bool bMenuDown = false;

           

            bool bScroll = false;

            // Up and down share one counter. Each call with a direction held adds 1, and only
            // every 12th call produces a move, e.g. counter 11 becomes 12 % 12 = 0 and the
            // selection moves.
            if (m_bScrollEnabled)
            {
                // We check to see if motion controller buttons are pressed
                if (input.IsButtonPress(Buttons.DPadUp) ||
                    input.IsButtonPress(Buttons.LeftThumbstickUp))
                {
                    bScroll = true;

                    // only do the press work every 12 ticks
                    m_iScrollRefreshCount++;
                    m_iScrollRefreshCount %= 12;

                    if (m_iScrollRefreshCount == 0)
                    {
                        bMenuUp = true;
                    }
                }

                if (input.IsButtonPress(Buttons.DPadDown) ||
                    input.IsButtonPress(Buttons.LeftThumbstickDown))
                {
                    bScroll = true;

                    // only do the press work every 12 ticks
                    m_iScrollRefreshCount++;
                    m_iScrollRefreshCount %= 12;
                    if (m_iScrollRefreshCount == 0)
                    {
                        bMenuDown = true;
                    }
                }
            }

            // Releasing both directions resets the counter, so the next hold again waits 12 calls
            // before repeating.
            if (!bScroll)
            {
                m_iScrollRefreshCount = 0;
            }

            // Move to the previous menu entry?
            if (input.MenuUp || bMenuUp)
            {
                // The selection stops at the top instead of wrapping. The move sound plays only
                // when the selection actually changed.
                selectedEntry--;

                if (selectedEntry < 0)
                {
                    selectedEntry++;
                }
                else
                {
                    DrumSession.Sounds.Sound.Play(DrumSession.Sounds.Sound.SoundsEnum.menu_move);
                }

                // Pulls the visible window up so the selection stays on screen.
                if (selectedEntry < m_iVisibleStartIndex)
                {
                    m_iVisibleStartIndex = selectedEntry;
                }

                // This is called even when the selection was already at the top and did not move.
                OnFocusChange();
            }

            // Move to the next menu entry?
            if (input.MenuDown || bMenuDown)
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                {
                    selectedEntry--;
                }
                else
                {
                    DrumSession.Sounds.Sound.Play(DrumSession.Sounds.Sound.SoundsEnum.menu_move);
                }

                // The selection moves one step at a time, so it can only leave the window by
                // landing exactly one past its end. For example, start 0 and selection 7 to 8
                // gives start 1, showing 1..8.
                if (selectedEntry == m_iVisibleStartIndex + MAX_MENU_COUNT)
                {
                    m_iVisibleStartIndex++;
                }

                OnFocusChange();
            }

            if (input.MenuSelect)
            {
                DrumSession.Sounds.Sound.Play(DrumSession.Sounds.Sound.SoundsEnum.menu_select);
                OnSelectEntry(selectedEntry, input.LastPlayerIndex);
            }
            else if (input.MenuCancel)
            {
                OnCancel();
            }
        }


		/// <summary>
		/// Handler for when the user has chosen a menu entry.
		/// </summary>
		protected virtual void OnSelectEntry(int entryIndex, PlayerIndex player)
        {
            // Uses selectedEntry, not entryIndex; the two are the same value when called from
            // HandleInput.
            menuEntries[selectedEntry].OnSelectEntry(player);
        }

        protected virtual void OnFocusChange()
        {
            menuEntries[selectedEntry].OnFocusChanged();
        }

		/// <summary>
		/// Handler for when the user has cancelled the menu.
		/// </summary>
		protected virtual void OnCancel()
        {
            ExitScreen();
        }


		/// <summary>
		/// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
		/// </summary>
		protected void OnCancel(object sender, EventArgs e)
        {
            OnCancel();
        }
        #endregion


        #region Update and Draw


		/// <summary>
		/// Updates the menu.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            bool bItemHasFocus;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = m_iVisibleStartIndex; i < menuEntries.Count; ++i)
            {
                if (i < m_iVisibleStartIndex + MAX_MENU_COUNT)
                {
                    // An entry has focus only while this screen is active.
                    bItemHasFocus = (IsActive) && (i == selectedEntry);

                    menuEntries[i].Update(this, bItemHasFocus, gameTime);
                }
            }
        }


		/// <summary>
		/// Draws the menu.
		/// </summary>
		public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            Vector2 menuSize = new Vector2(0f, 0f);
            Vector2 position = new Vector2(m_posXMenuItem, m_posYMenuItem);

            Color panelColour = new Color(255, 255, 255, MENU_PANEL_ALPHA);
            Color shadowColour = new Color(2, 2, 2, 100);
            Color arrowColour = new Color(255, 255, 255, 200);

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
            {
                position.X -= transitionOffset * 256;
            }
            else
            {
                position.X += transitionOffset * 512;
            }


            // vert scroll arrow parameters           
            Vector2 arrowPosition = new Vector2(position.X + HORIZ_PAD + 5, m_posYMenuItem - VERT_PAD);
            // Its Y is filled in after the items are drawn, once the bottom of the list is known.
            Vector2 arrowPositionDown = new Vector2(position.X + HORIZ_PAD + 5, 0f);       // don't know yet...



			// Draw each menu entry in turn.
			spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            int panelTop = (int)position.Y;
            int panelHeight = 0;
            int panelWidth = 0;

            if (m_bDrawPanel)
            {
                // calc overall dimensions
                {
                    panelTop = (int)position.Y;


                    // Measure the required total height, need to do this
                    // beforehand to determine alignment.
                    for (int i = 0; i < menuEntries.Count; ++i)
                    {
                        MenuEntry menuEntry = menuEntries[i];

                        if (i < MAX_MENU_COUNT)
                        {
                            position.Y += menuEntry.GetHeight(this);
                        }

                        // we need to determine the longest string length to properly size our panel
                        menuSize = font.MeasureString(menuEntry.Text);
                        // The width covers every entry, not only the visible ones, so the panel
                        // keeps its width while scrolling.
                        if ((int)menuSize.X > panelWidth)
                        {
                            panelWidth = (int)menuSize.X;
                        }

                    }
                    panelHeight = (int)position.Y - panelTop;





                    // draw gradient panel
                    Rectangle panel = new Rectangle((int)position.X - HORIZ_PAD, panelTop - VERT_PAD, panelWidth + HORIZ_PAD + LEFT_BORDER, panelHeight + VERT_PAD);

                    // The shadow is drawn first, offset by 10,10, so the panel drawn next at the
                    // original spot covers all of it except the lower-right edges.
                    panel.X += 10;
                    panel.Y += 10;
                    spriteBatch.Draw(m_gradientTexture, panel, shadowColour);

                    panel.X -= 10;
                    panel.Y -= 10;
                    spriteBatch.Draw(m_gradientTexture, panel, panelColour);
                }
            }

            // The measuring pass moved Y, so it is reset before the visible slice is drawn from
            // the top.
            position.Y = m_posYMenuItem;
            // now draw the vert slice of menu items


            for (int i = m_iVisibleStartIndex; i < menuEntries.Count; ++i)
            {


                if (i < MAX_MENU_COUNT + m_iVisibleStartIndex)
                {
                    MenuEntry menuEntry = menuEntries[i];


                    bool isSelected = IsActive && (i == selectedEntry);

                    menuEntry.Draw(this, position, isSelected, gameTime);

                    position.Y += menuEntry.GetHeight(this);
                }
            }



            // draw vert scrolling hints if required

            arrowPositionDown.Y = position.Y;

            // Up arrow shown only when entries are hidden above the window. The same texture is
            // drawn rotated 180 degrees as the down arrow.
            if (m_iVisibleStartIndex > 0)
            {
                spriteBatch.Draw(m_arrowTexture,
                    arrowPosition,
                    null, arrowColour,
                    0, new Vector2(16, 16), new Vector2(1.5f, 1.5f), SpriteEffects.None, 0);
            }

            // Down arrow shown only when entries are hidden below the window, placed just under
            // the last drawn item.
            if (m_iVisibleStartIndex + MAX_MENU_COUNT < menuEntries.Count)
            {
                spriteBatch.Draw(m_arrowTexture,
                    arrowPositionDown,
                    null, arrowColour,
                    MathHelper.ToRadians(180), new Vector2(16, 16), new Vector2(1.5f, 1.5f), SpriteEffects.None, 0);
            }



            if (m_bDrawTitle)
            {
                Vector2 titlePosition = new Vector2(posXTitle, posYTitle);
                Vector2 titleOrigin = Vector2.Zero;

                float titleScale = 2.25f;

				// Make the menu title transition along with the screen
				titlePosition.Y -= transitionOffset * 100;

                spriteBatch.DrawString(font, menuTitle, titlePosition, m_TitleColor,
                    0, titleOrigin, titleScale, SpriteEffects.None, 0);
            }


            spriteBatch.End();
        }


	#endregion
    }
}
