using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrumSession.Helpers
{
    /// <summary>
    /// A small help box of text lines on a background panel, which fades in when shown and fades
    /// out when closed.
    /// </summary>
    public class CHelpMessage
    {
        #region Enums

        /// <summary>
        /// A box goes MSG_OPENING, MSG_OPEN, MSG_CLOSING and back to MSG_CLOSED.
        /// </summary>
        public enum MessageStates { MSG_CLOSED, MSG_OPENING, MSG_OPEN, MSG_CLOSING }

        #endregion

        #region Variables

        /// <summary>
        /// Seconds that opening or closing takes.
        /// </summary>
        const float FADE_TIME = 0.25f;
        const int BORDER = 10;

        SpriteBatch m_SpriteBatch;
        SpriteFont m_Font;
        Texture2D m_Background;
        List<string> m_Lines = new List<string>();
        Vector2 m_Position;
        float m_fFontScale = 1.0f;
        bool m_bIsOverHelpArea;
        MessageStates m_State = MessageStates.MSG_CLOSED;
        /// <summary>
        /// 0 when closed, 1 when fully open.
        /// </summary>
        float m_fFade;

        #endregion

        #region Properties

        public MessageStates State
        {
            get { return m_State; }
        }

        /// <summary>
        /// Top left corner of the box.
        /// </summary>
        public Vector2 Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public float FontScale
        {
            get { return m_fFontScale; }
            set { m_fFontScale = value; }
        }

        /// <summary>
        /// Set by the callers while the focused entry has help text.
        /// </summary>
        public bool IsOverHelpArea
        {
            get { return m_bIsOverHelpArea; }
            set { m_bIsOverHelpArea = value; }
        }

        #endregion

        #region Constructors

        public CHelpMessage(SpriteBatch spriteBatch, SpriteFont font, Texture2D background)
        {
            m_SpriteBatch = spriteBatch;
            m_Font = font;
            m_Background = background;
        }

        #endregion

        #region Public methods

        public void AddLine(string line)
        {
            m_Lines.Add(line);
        }

        public void Clear()
        {
            m_Lines.Clear();
        }

        /// <summary>
        /// Starts opening the box.
        /// </summary>
        public void Show()
        {
            m_State = MessageStates.MSG_OPENING;
        }

        /// <summary>
        /// Starts closing the box, unless it is closed already.
        /// </summary>
        public void Close()
        {
            if (m_State != MessageStates.MSG_CLOSED)
            {
                m_State = MessageStates.MSG_CLOSING;
            }
        }

        /// <summary>
        /// Carries an opening or closing box forward in time.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float fDelta = (float)gameTime.ElapsedGameTime.TotalSeconds / FADE_TIME;

            if (m_State == MessageStates.MSG_OPENING)
            {
                m_fFade = Math.Min(m_fFade + fDelta, 1.0f);
                if (m_fFade == 1.0f)
                {
                    m_State = MessageStates.MSG_OPEN;
                }
            }
            else if (m_State == MessageStates.MSG_CLOSING)
            {
                m_fFade = Math.Max(m_fFade - fDelta, 0.0f);
                if (m_fFade == 0.0f)
                {
                    m_State = MessageStates.MSG_CLOSED;
                }
            }
        }

        /// <summary>
        /// Draws the lines on the background sized to them, faded by the opening or closing.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (m_State == MessageStates.MSG_CLOSED)
            {
                return;
            }

            Vector2 size = Vector2.Zero;
            foreach (string strLine in m_Lines)
            {
                Vector2 lineSize = m_Font.MeasureString(strLine) * m_fFontScale;
                size.X = Math.Max(size.X, lineSize.X);
                size.Y += lineSize.Y;
            }

            Rectangle recBox = new Rectangle((int)m_Position.X - BORDER, (int)m_Position.Y - BORDER,
                                             (int)size.X + BORDER * 2, (int)size.Y + BORDER * 2);
            int alpha = (int)(m_fFade * 255);

            m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            m_SpriteBatch.Draw(m_Background, recBox, new Color(255, 255, 200, alpha));

            Vector2 linePosition = m_Position;
            foreach (string strLine in m_Lines)
            {
                m_SpriteBatch.DrawString(m_Font, strLine, linePosition, new Color(0, 0, 0, alpha),
                                         0, Vector2.Zero, m_fFontScale, SpriteEffects.None, 0);
                linePosition.Y += m_Font.LineSpacing * m_fFontScale;
            }
            m_SpriteBatch.End();
        }

        #endregion
    }
}
