using System;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using DrumSession.Helpers;
using DrumSession.DrumSet;
using DrumSession.Sounds;

namespace GameStateManagement
{
    /// <summary>
    /// A popup list menu that lets the user pick one item
    /// from a scrollable list of entries.
    /// </summary>
    class ListMenuScreen : MenuScreen
    {
        #region Events

        /// <summary>
        /// Neither event carries data; handlers read SelectedItem.
        /// </summary>
        public event EventHandler<EventArgs> ListItemSelected;
        public event EventHandler<EventArgs> ListItemReceivedFocus;

        #endregion

        #region Constants

        const int VERT_PAD = 40;
        const int HORIZ_PAD = 40;

        #endregion

        #region Fields

        Vector2 m_ListPosition = new Vector2(0, 0);
        // Default selected
        string m_strSelected = "";

        #endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public ListMenuScreen(string listName)
            : base(listName)
        {
            IsPopup = true;
            DrawMenuTitle = false;
            ScrollEnabled = true;
        }

        /// <summary>
        /// Convienence method to add a new item to the list menu.
        /// </summary>
        /// <param name="strName">Name of new item</param>
        public void AddListItem(string strName)
        {
            MenuEntry entry = new MenuEntry(strName);
            entry.Selected += listItemSelected;
            entry.FocusChanged += listItemFocus;

            MenuEntries.Add(entry);
        }

        /// <summary>
        /// Sorts the list alphabetically
        /// </summary>
        public void Sort()
        {
            MenuEntries.Sort();
        }


        public void SetListPosition(float xPos, float yPos)
        {
            PosXMenuItem = xPos;
            PosYMenuItem = yPos;
        }


        /// <summary>
        /// Retrieves the currently slected list item.
        /// </summary>
        public string SelectedItem
        {
            get
            {
                return m_strSelected;
            }
            set
            {
                // The text is stored even when no entry matches; in that case the selection index
                // is left unchanged. Every matching entry raises ListItemReceivedFocus, and the
                // last match wins.
                m_strSelected = value;

                // Retrieve selected
                int iIndex = 0;
                foreach (MenuEntry me in MenuEntries)
                {
                    if (me.Text == m_strSelected)
                    {
                        selectedEntry = iIndex;
                        if (null != ListItemReceivedFocus)
                        {
                            ListItemReceivedFocus(this, EventArgs.Empty);
                        }
                    }
                    iIndex += 1;
                }

                // Make selected visible in ListMenu area
                if (selectedEntry < m_iVisibleStartIndex)
                {
                    m_iVisibleStartIndex = selectedEntry;
                }

                // For example, selecting index 10 with a start of 0 moves the start to 3, showing
                // entries 3 to 10.
                if (selectedEntry >= (m_iVisibleStartIndex + MAX_MENU_COUNT))
                {
                    m_iVisibleStartIndex = selectedEntry - MAX_MENU_COUNT + 1;
                }
            }
        }

        /// <summary>
        /// Event handler for when a listMenu item is selected.
        /// </summary>
        void listItemSelected(object sender, EventArgs e)
        {
            MenuEntry menu = (MenuEntry)sender;
            // The text is stored and handlers run before the screen exits, so they can read
            // SelectedItem.
            m_strSelected = menu.Text;
            if (null != ListItemSelected)
            {
                ListItemSelected(this, EventArgs.Empty);
            }

            ExitScreen();
        }

        void listItemFocus(object sender, EventArgs e)
        {
            MenuEntry menu = (MenuEntry)sender;
            // Focus updates the selection but leaves the list open.
            m_strSelected = menu.Text;
            if (null != ListItemReceivedFocus)
            {
                ListItemReceivedFocus(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// At full alpha this darkens by 127, which is lighter than the pause menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha / 2);
            base.Draw(gameTime);
        }
    } // class
}
