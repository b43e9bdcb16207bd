using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// Helper for reading input from the keyboard and the four controllers. It keeps the current
    /// and previous state of each, so new presses can be told from held buttons, and maps them to
    /// the menu actions.
    /// </summary>
    public class InputState
    {
        #region Fields

        private const int MAX_INPUTS = 4;

        private KeyboardState m_CurrentKeyboardState;
        private KeyboardState m_LastKeyboardState;
        private GamePadState[] m_CurrentGamePadStates = new GamePadState[MAX_INPUTS];
        private GamePadState[] m_LastGamePadStates = new GamePadState[MAX_INPUTS];

        private PlayerIndex m_LastPlayerIndex = PlayerIndex.One;

        #endregion

        #region Properties

        /// <summary>
        /// The controller of the last press that these members reported; the keyboard counts as
        /// controller one.
        /// </summary>
        public PlayerIndex LastPlayerIndex
        {
            get { return m_LastPlayerIndex; }
        }

        /// <summary>
        /// A new press of up on the DPad or left thumbstick, or the Up key.
        /// </summary>
        public bool MenuUp
        {
            get
            {
                return IsNewKeyPress(Keys.Up) ||
                       IsNewButtonPress(Buttons.DPadUp) ||
                       IsNewButtonPress(Buttons.LeftThumbstickUp);
            }
        }

        /// <summary>
        /// A new press of down on the DPad or left thumbstick, or the Down key.
        /// </summary>
        public bool MenuDown
        {
            get
            {
                return IsNewKeyPress(Keys.Down) ||
                       IsNewButtonPress(Buttons.DPadDown) ||
                       IsNewButtonPress(Buttons.LeftThumbstickDown);
            }
        }

        /// <summary>
        /// A new press of A or Start, or of Enter or Space.
        /// </summary>
        public bool MenuSelect
        {
            get
            {
                return IsNewKeyPress(Keys.Space) ||
                       IsNewKeyPress(Keys.Enter) ||
                       IsNewButtonPress(Buttons.A) ||
                       IsNewButtonPress(Buttons.Start);
            }
        }

        /// <summary>
        /// A new press of B or Back, or of Escape.
        /// </summary>
        public bool MenuCancel
        {
            get
            {
                return IsNewKeyPress(Keys.Escape) ||
                       IsNewButtonPress(Buttons.B) ||
                       IsNewButtonPress(Buttons.Back);
            }
        }

        /// <summary>
        /// A new press of Start or Back, or of Escape.
        /// </summary>
        public bool PauseGame
        {
            get
            {
                return IsNewKeyPress(Keys.Escape) ||
                       IsNewButtonPress(Buttons.Back) ||
                       IsNewButtonPress(Buttons.Start);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the latest state of the keyboard and the controllers; called once a frame.
        /// </summary>
        public void Update()
        {
            m_LastKeyboardState = m_CurrentKeyboardState;
            m_CurrentKeyboardState = Keyboard.GetState();

            for (int i = 0; i < MAX_INPUTS; i++)
            {
                m_LastGamePadStates[i] = m_CurrentGamePadStates[i];
                m_CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// A key pressed this frame and not the last.
        /// </summary>
        public bool IsNewKeyPress(Keys key)
        {
            if (m_CurrentKeyboardState.IsKeyDown(key) && m_LastKeyboardState.IsKeyUp(key))
            {
                m_LastPlayerIndex = PlayerIndex.One;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A button held on any controller.
        /// </summary>
        public bool IsButtonPress(Buttons button)
        {
            for (int i = 0; i < MAX_INPUTS; i++)
            {
                if (m_CurrentGamePadStates[i].IsButtonDown(button))
                {
                    m_LastPlayerIndex = (PlayerIndex)i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A button pressed this frame and not the last, on any controller.
        /// </summary>
        public bool IsNewButtonPress(Buttons button)
        {
            for (int i = 0; i < MAX_INPUTS; i++)
            {
                if (m_CurrentGamePadStates[i].IsButtonDown(button) &&
                    m_LastGamePadStates[i].IsButtonUp(button))
                {
                    m_LastPlayerIndex = (PlayerIndex)i;
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
