using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which can be combined with
    /// other layers to build up a complex menu system. The screen manager drives it and moves it
    /// through its transition states.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields

        private bool m_bIsPopup;
        private bool m_bIsExiting;
        private bool m_bOtherScreenHasFocus;
        private TimeSpan m_TransitionOnTime = TimeSpan.Zero;
        private TimeSpan m_TransitionOffTime = TimeSpan.Zero;
        /// <summary>
        /// 1 when fully off, 0 when fully on.
        /// </summary>
        private float m_fTransitionPosition = 1;
        private ScreenState m_ScreenState = ScreenState.TransitionOn;
        private ScreenManager m_ScreenManager;

        #endregion

        #region Events

        /// <summary>
        /// Raised once when the screen starts to exit.
        /// </summary>
        public event EventHandler<EventArgs> OnExit;

        #endregion

        #region Properties

        /// <summary>
        /// A popup leaves the screens beneath it on, so they keep drawing under it.
        /// </summary>
        public bool IsPopup
        {
            get { return m_bIsPopup; }
            protected set { m_bIsPopup = value; }
        }

        public TimeSpan TransitionOnTime
        {
            get { return m_TransitionOnTime; }
            protected set { m_TransitionOnTime = value; }
        }

        public TimeSpan TransitionOffTime
        {
            get { return m_TransitionOffTime; }
            protected set { m_TransitionOffTime = value; }
        }

        public float TransitionPosition
        {
            get { return m_fTransitionPosition; }
        }

        /// <summary>
        /// 255 when the screen is fully on, 0 when it is fully off.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - m_fTransitionPosition * 255); }
        }

        public ScreenState ScreenState
        {
            get { return m_ScreenState; }
        }

        /// <summary>
        /// Set once the screen has started to exit; the screen removes itself when its exit
        /// transition ends.
        /// </summary>
        public bool IsExiting
        {
            get { return m_bIsExiting; }
            internal set { m_bIsExiting = value; }
        }

        /// <summary>
        /// True while the screen is on and no other screen has the focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !m_bOtherScreenHasFocus &&
                       (m_ScreenState == ScreenState.TransitionOn ||
                        m_ScreenState == ScreenState.Active);
            }
        }

        public ScreenManager ScreenManager
        {
            get { return m_ScreenManager; }
            internal set { m_ScreenManager = value; }
        }

        #endregion

        #region Initialization

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        /// <summary>
        /// Called each time the screen becomes the active screen: when it first gets the focus
        /// and again when a screen over it closes.
        /// </summary>
        public virtual void OnActive() { }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Advances the screen's transition. Unlike HandleInput, this is called whether or not the
        /// screen has the focus.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            m_bOtherScreenHasFocus = otherScreenHasFocus;

            if (m_bIsExiting)
            {
                m_ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, m_TransitionOffTime, 1))
                {
                    // The exit transition has ended.
                    m_ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                if (UpdateTransition(gameTime, m_TransitionOffTime, 1))
                {
                    m_ScreenState = ScreenState.TransitionOff;
                }
                else
                {
                    m_ScreenState = ScreenState.Hidden;
                }
            }
            else
            {
                if (UpdateTransition(gameTime, m_TransitionOnTime, -1))
                {
                    m_ScreenState = ScreenState.TransitionOn;
                }
                else
                {
                    m_ScreenState = ScreenState.Active;
                }
            }
        }

        /// <summary>
        /// Moves the transition position; returns false once it has reached its end.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float fDelta;

            if (time == TimeSpan.Zero)
            {
                fDelta = 1;
            }
            else
            {
                fDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }

            m_fTransitionPosition += fDelta * direction;

            if (((direction < 0) && (m_fTransitionPosition <= 0)) ||
                ((direction > 0) && (m_fTransitionPosition >= 1)))
            {
                m_fTransitionPosition = MathHelper.Clamp(m_fTransitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called by the screen manager only while this screen has the focus.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts the exit transition, or removes the screen at once when it has none.
        /// </summary>
        public void ExitScreen()
        {
            if (m_bIsExiting)
            {
                return;
            }

            m_bIsExiting = true;

            if (OnExit != null)
            {
                OnExit(this, EventArgs.Empty);
            }

            if (m_TransitionOffTime == TimeSpan.Zero)
            {
                m_ScreenManager.RemoveScreen(this);
            }
        }

        #endregion
    }
}
