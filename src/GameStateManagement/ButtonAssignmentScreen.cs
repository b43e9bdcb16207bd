/*
 * Lets the player choose one drum control, or none, from a scrolling popup list built from the
 * controllers active when the screen is added. LoadContent fills m_Controls. HandleInput moves
 * m_iSelected and drags m_iVisibleStartIndex so the selection stays inside a window of at most
 * VISIBLE_ROWS rows, and Draw renders that same window. A select stores the chosen control, raises
 * Accepted and exits; a cancel only exits. SetButtonTextures has to be called before the first
 * Draw, because Draw looks up a texture for every shown control other than CNTL_EMPTY.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DrumSession.DrumSet;
using DrumSession.Sounds;

namespace GameStateManagement
{
    /// <summary>
    /// A popup listing "None" and every control of the active controllers, each with its button
    /// image and controller number. Selecting one sets SelectedDrumControl and raises Accepted.
    /// </summary>
    class ButtonAssignmentScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Rows shown at once; the list scrolls to keep the selection in view.
        /// </summary>
        private const int VISIBLE_ROWS = 10;
        /// <summary>
        /// Each list row, and the title row above the list, is ROW_HEIGHT pixels tall; Draw sizes
        /// and centres the panel from these two values.
        /// </summary>
        private const int ROW_HEIGHT = 40;
        private const int PANEL_WIDTH = 420;

        private Dictionary<CDrumSetSettings.DrumControls, Texture2D> m_ButtonTextures;
        private List<CDrumSetSettings.DrumControls> m_Controls = new List<CDrumSetSettings.DrumControls>();
        /// <summary>
        /// Changes only on a select, so a cancel keeps the last accepted choice, or CNTL_EMPTY if
        /// none was made.
        /// </summary>
        private CDrumSetSettings.DrumControls m_SelectedDrumControl = CDrumSetSettings.DrumControls.CNTL_EMPTY;
        private int m_iSelected;
        /// <summary>
        /// Index in m_Controls of the first drawn row; Draw shows the rows from here up to here
        /// plus the visible row count.
        /// </summary>
        private int m_iVisibleStartIndex;
        private Texture2D m_gradientTexture;

        #endregion

        #region Events

        public event EventHandler<EventArgs> Accepted;

        #endregion

        #region Properties

        /// <summary>
        /// The control chosen last; CNTL_EMPTY for "None".
        /// </summary>
        public CDrumSetSettings.DrumControls SelectedDrumControl
        {
            get { return m_SelectedDrumControl; }
        }

        #endregion

        #region Initialization

        public ButtonAssignmentScreen()
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// The button images, by control, that the list is drawn with.
        /// </summary>
        public void SetButtonTextures(Dictionary<CDrumSetSettings.DrumControls, Texture2D> buttonTextures)
        {
            m_ButtonTextures = buttonTextures;
        }

        /// <summary>
        /// Lists the controls of the controllers active now, each time the screen is added.
        /// </summary>
        public override void LoadContent()
        {
            m_gradientTexture = ScreenManager.Game.Content.Load<Texture2D>("DialogBackground");

            m_Controls.Clear();
            foreach (CDrumSetSettings.DrumControls control in Enum.GetValues(typeof(CDrumSetSettings.DrumControls)))
            {
                // Keeps CNTL_EMPTY and each control whose controller number is at or below the
                // active count, in the order Enum.GetValues yields them; with two active
                // controllers, the controls of controllers three and four are left out.
                if (control == CDrumSetSettings.DrumControls.CNTL_EMPTY ||
                    CDrumSetSettings.ControllerOf(control) <= CDrumSetSettings.ActiveControllerCount)
                {
                    m_Controls.Add(control);
                }
            }

            // Selection and scroll start over because the list has just been rebuilt.
            m_iSelected = 0;
            m_iVisibleStartIndex = 0;
        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            if (input.MenuUp && m_iSelected > 0)
            {
                m_iSelected--;
                Sound.Play(Sound.SoundsEnum.menu_move);
            }

            if (input.MenuDown && m_iSelected < m_Controls.Count - 1)
            {
                m_iSelected++;
                Sound.Play(Sound.SoundsEnum.menu_move);
            }

            // Clamps the window start between m_iSelected - 9 and m_iSelected. Moving down to 12
            // from start 0 gives Clamp(0, 3, 12) = 3, showing rows 3 to 12; moving back up to 2
            // gives Clamp(3, -7, 2) = 2. The start only rises to m_iSelected - 9, which is at most
            // Count - 10, so Draw never reads past the list.
            m_iVisibleStartIndex = MathHelper.Clamp(m_iVisibleStartIndex, m_iSelected - VISIBLE_ROWS + 1, m_iSelected);

            if (input.MenuSelect)
            {
                Sound.Play(Sound.SoundsEnum.menu_select);
                // Stored before Accepted is raised, so handlers read the new choice from
                // SelectedDrumControl.
                m_SelectedDrumControl = m_Controls[m_iSelected];
                if (Accepted != null)
                {
                    Accepted(this, EventArgs.Empty);
                }
                ExitScreen();
            }
            else if (input.MenuCancel)
            {
                ExitScreen();
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha / 2);

            int iRows = Math.Min(VISIBLE_ROWS, m_Controls.Count);
            // The panel holds the title plus up to VISIBLE_ROWS rows, with 20 pixels of extra
            // height; with 10 rows on a 1280×720 viewport it is 420×460 at (430, 140).
            Rectangle recPanel = new Rectangle((viewport.Width - PANEL_WIDTH) / 2,
                                               (viewport.Height - (iRows + 1) * ROW_HEIGHT) / 2,
                                               PANEL_WIDTH, (iRows + 1) * ROW_HEIGHT + 20);
            Vector2 position = new Vector2(recPanel.X + 20, recPanel.Y + 10);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(m_gradientTexture, recPanel, new Color(255, 255, 255, (int)TransitionAlpha));
            spriteBatch.DrawString(font, "Assign a button", position, new Color(0, 0, 0, (int)TransitionAlpha));

            for (int i = m_iVisibleStartIndex; i < m_iVisibleStartIndex + iRows; i++)
            {
                // Moves down before drawing, so the first row sits ROW_HEIGHT below the title.
                position.Y += ROW_HEIGHT;
                CDrumSetSettings.DrumControls control = m_Controls[i];
                Color color = (i == m_iSelected) ? Color.Green : Color.Black;
                color = new Color(color.R, color.G, color.B, (int)TransitionAlpha);

                if (control == CDrumSetSettings.DrumControls.CNTL_EMPTY)
                {
                    spriteBatch.DrawString(font, "None", new Vector2(position.X + 40, position.Y), color);
                    continue;
                }

                // Drawn at half scale, with the label 40 pixels to its right; a listed control
                // missing from the dictionary throws KeyNotFoundException here.
                spriteBatch.Draw(m_ButtonTextures[control], position, null, new Color(255, 255, 255, (int)TransitionAlpha),
                                 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

                // The doubled AA, XX and YY are a drum kit controller's cymbals.
                string strButton = CDrumSetSettings.ButtonOf(control);
                if (strButton.Length == 2 && strButton[0] == strButton[1])
                {
                    // For example, "XX" becomes "X cymbal", and the label reads "X cymbal  (2)"
                    // for controller two.
                    strButton = strButton[0] + " cymbal";
                }
                spriteBatch.DrawString(font, strButton + "  (" + CDrumSetSettings.ControllerOf(control).ToString() + ")",
                                       new Vector2(position.X + 40, position.Y), color);
            }

            spriteBatch.End();
        }

        #endregion
    }
}
