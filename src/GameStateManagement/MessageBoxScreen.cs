/*
 * Shows a message and its button hints on a panel over the darkened screens beneath, and reports
 * the answer. On select, HandleInput records the answering controller and raises Accepted; on
 * cancel it only closes. Both paths go through ExitScreen, so the box fades out over its
 * transition time. Draw measures the message and the hint line each frame to size and centre the
 * panel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// A popup message box that asks the player to accept or cancel, or only to acknowledge a
    /// message. It closes itself once answered.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Enums

        /// <summary>
        /// BTN_OK offers OK alone; BTN_OK_CANCEL offers OK and Cancel.
        /// </summary>
        public enum ButtonTypes
        {
            BTN_OK,
            BTN_OK_CANCEL,
        }

        #endregion

        #region Fields

        /// <summary>
        /// Space in pixels around the text block, and between the message and the hint line.
        /// </summary>
        private const int HORIZ_PAD = 32;
        private const int VERT_PAD = 16;

        private string m_strMessage;
        private ButtonTypes m_Buttons;
        private Texture2D m_gradientTexture;
        /// <summary>
        /// Set only on select; after a cancel it keeps its default, PlayerIndex.One.
        /// </summary>
        private PlayerIndex m_LastPlayerIndex;

        #endregion

        #region Events

        public event EventHandler<EventArgs> Accepted;

        #endregion

        #region Properties

        /// <summary>
        /// The controller that answered the message box.
        /// </summary>
        public PlayerIndex LastPlayerIndex
        {
            get { return m_LastPlayerIndex; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// A message box offering OK and Cancel.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, ButtonTypes.BTN_OK_CANCEL)
        {
        }

        public MessageBoxScreen(string message, ButtonTypes buttons)
        {
            m_strMessage = message;
            m_Buttons = buttons;

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            m_gradientTexture = ScreenManager.Game.Content.Load<Texture2D>("DialogBackground");
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Select accepts and cancel cancels; either closes the box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.MenuSelect)
            {
                // Copied before Accepted is raised, so handlers can read which controller
                // accepted.
                m_LastPlayerIndex = input.LastPlayerIndex;

                if (Accepted != null)
                {
                    Accepted(this, EventArgs.Empty);
                }

                ExitScreen();
            }
            else if (input.MenuCancel)
            {
                // Closes the box without raising Accepted, for either button type.
                ExitScreen();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the message and its buttons centred on a panel over the darkened screens below.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darkens the screens below with an alpha of up to 170 when the box is fully on.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            string strButtons = "A / Enter: OK";
            if (m_Buttons == ButtonTypes.BTN_OK_CANCEL)
            {
                strButtons += "     B / Esc: Cancel";
            }

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 messageSize = font.MeasureString(m_strMessage);
            Vector2 buttonsSize = font.MeasureString(strButtons);

            // The block is as wide as the wider of the two strings and stacks them with VERT_PAD
            // between. For a 300×40 message and 350×20 hints on 1280×720, the message starts at
            // (465, 322) and the hints, centred on their own width, start at (465, 378).
            float fWidth = Math.Max(messageSize.X, buttonsSize.X);
            float fHeight = messageSize.Y + VERT_PAD + buttonsSize.Y;
            Vector2 messagePosition = (viewportSize - new Vector2(fWidth, fHeight)) / 2;
            Vector2 buttonsPosition = new Vector2((viewportSize.X - buttonsSize.X) / 2,
                                                  messagePosition.Y + messageSize.Y + VERT_PAD);

            // The panel extends HORIZ_PAD and VERT_PAD beyond the block on each side, so in that
            // example it is 414×108 at (433, 306).
            Rectangle backgroundRectangle = new Rectangle((int)messagePosition.X - HORIZ_PAD,
                                                          (int)messagePosition.Y - VERT_PAD,
                                                          (int)fWidth + HORIZ_PAD * 2,
                                                          (int)fHeight + VERT_PAD * 2);

            // Fade the popup alpha during transitions.
            Color panelColor = new Color(255, 255, 255, (int)TransitionAlpha);
            Color textColor = new Color(0, 0, 0, (int)TransitionAlpha);
            // The hint line is dark green against the black message, and both fade with the panel.
            Color buttonsColor = new Color(0, 100, 0, (int)TransitionAlpha);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            spriteBatch.Draw(m_gradientTexture, backgroundRectangle, panelColor);
            spriteBatch.DrawString(font, m_strMessage, messagePosition, textColor);
            spriteBatch.DrawString(font, strButtons, buttonsPosition, buttonsColor);

            spriteBatch.End();
        }

        #endregion
    }
}
