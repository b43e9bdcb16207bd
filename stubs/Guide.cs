// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices.Guide, which MonoGame does not
// have. There is no licence, marketplace or on-screen keyboard here: the game is always unpaid
// (trial) unless a test's own call sets SimulateTrialMode, ShowMarketplace always fails, and the
// keyboard returns its default text at once.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The members of the Xbox guide that the game calls.
    /// </summary>
    public static class Guide
    {
        #region Fields

        static bool m_bSimulateTrialMode = true;

        #endregion

        #region Properties

        /// <summary>
        /// True while the game has not been bought; nothing here can buy it.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return m_bSimulateTrialMode; }
        }

        /// <summary>
        /// XNA's test switch for the trial state; only tests set it.
        /// </summary>
        public static bool SimulateTrialMode
        {
            get { return m_bSimulateTrialMode; }
            set { m_bSimulateTrialMode = value; }
        }

        /// <summary>
        /// The guide never shows here.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// There is no marketplace to show, so this always throws and the callers show their
        /// "Not allowed" message.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("No marketplace is available.");
        }

        /// <summary>
        /// The on-screen keyboard completes at once with the default text and calls the callback.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title,
            string description, string defaultText, AsyncCallback callback, object state)
        {
            KeyboardResult result = new KeyboardResult(defaultText, state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        /// <summary>
        /// Returns the text that the keyboard completed with.
        /// </summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((KeyboardResult)result).Text;
        }

        #endregion

        /// <summary>
        /// A completed keyboard request carrying its text.
        /// </summary>
        class KeyboardResult : IAsyncResult
        {
            string m_strText;
            object m_State;
            ManualResetEvent m_WaitHandle = new ManualResetEvent(true);

            public KeyboardResult(string text, object state)
            {
                m_strText = text;
                m_State = state;
            }

            public string Text
            {
                get { return m_strText; }
            }

            public object AsyncState
            {
                get { return m_State; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get { return m_WaitHandle; }
            }

            public bool CompletedSynchronously
            {
                get { return true; }
            }

            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }
}
