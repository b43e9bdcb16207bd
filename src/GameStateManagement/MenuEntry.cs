#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    class MenuEntry : IComparable<MenuEntry>
    {
        const float SEL_FONT_SCALE = 1.25f;

        #region Properties


        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return m_Text; }
            set
            {
                m_Text = value;
            }
        }


        /// <summary>
        /// Gets the position at which to draw this menu entry.
        /// </summary>
        public Vector2 Position
        {
            // Holds the position given to the last Draw call; it is zero until the entry has been
            // drawn once.
            get { return m_Position; }
        }

        public Color StandardColor
        {
            get { return m_TextColor; }
            set { m_TextColor = value; }
        }

        public Color SelectedColor
        {
            get { return m_TextSelColor; }
            set { m_TextSelColor = value; }
        }

        private Color m_TextColor = Color.Black;
        private Color m_TextSelColor = Color.Green;


        private Vector2 m_Position = new Vector2();

        public string InfoText
        {
            get { return m_strInfoText; }
            set { m_strInfoText = value; }
        }

        private string m_strInfoText = "";


        private string m_Text;
        /// <summary>
        /// Ranges from 0 when fully unselected to 1 when fully selected.
        /// </summary>
        private float selectionFade;

        private PlayerIndex m_LastPlayerIndex;
        public PlayerIndex LastPlayerIndex
        {
            get
            {
                return m_LastPlayerIndex;
            }
            set
            {
                m_LastPlayerIndex = value;
            }
        }


        #endregion

        #region Events

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<EventArgs> Selected;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex index)
        {
            // The player index is recorded only when a handler is attached, so without subscribers
            // LastPlayerIndex keeps its previous value.
            if (Selected != null)
            {
                // Set before raising the event so handlers can read which player made the
                // selection.
                m_LastPlayerIndex = index;
                Selected(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> FocusChanged;

        protected internal virtual void OnFocusChanged()
        {
            if (FocusChanged != null)
                FocusChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.m_Text = text;
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected,
                                                      GameTime gameTime)
        {
            // Fade runs at 4 per second, so a full fade in or out takes 0.25 seconds.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;
            if (isSelected)
            {
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            }
            else
            {
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
            }
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position,
                                                 bool isSelected, GameTime gameTime)
        {
            // Colour switches at once on selection, while the size pulse fades in through
            // selectionFade.
            Color color = isSelected ? m_TextSelColor : m_TextColor;

            // this is for the click visual effect
            m_Position = position;

            // Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;

            // Ranges from 0 to 2 and repeats about every 1.05 seconds, since the period is 2π
            // divided by 6.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            // A fully selected entry scales between 1 and 1.14; with selectionFade at 0 it stays
            // at 1.
            float scaleSel = 1 + pulsate * 0.07f * selectionFade;

            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;

            // Origin at half the line height centres the text vertically on position.Y, with its
            // left edge at position.X.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);
            spriteBatch.DrawString(font, Text, position, color, 0, origin, scaleSel, SpriteEffects.None, 0);


        }
            /// <summary>
            /// Queries how much space this menu entry requires.
            /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Height ignores the pulse scale, so the layout does not shift while an entry pulses.
            return screen.ScreenManager.Font.LineSpacing;
        }

        #endregion


        /// <summary>
        /// this enables us to alphabetize MenuEntry lists
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(MenuEntry other)
        {
            // Uses the culture-sensitive string comparison; a null Text or a null other throws
            // NullReferenceException.
            return Text.CompareTo(other.Text);
        }
    }
}
