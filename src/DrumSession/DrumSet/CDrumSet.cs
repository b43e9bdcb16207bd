using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DrumSession.Sounds;

namespace DrumSession.DrumSet
{
    /// <summary>
    /// A named drum kit holding one drum of each drum type. The active kit reads the controllers
    /// through CDrumSetSettings.ControllerDrums and plays the drums that were hit.
    /// </summary>
    public class CDrumSet
    {
        #region Variables

        string m_strName;
        Dictionary<CDrumSetSettings.DrumTypes, CDrum> m_Drums = new Dictionary<CDrumSetSettings.DrumTypes, CDrum>();

        /// <summary>
        /// The controllers' states of the last UpdateInputState, so only new presses hit a drum.
        /// </summary>
        GamePadState[] m_LastGamePadStates = new GamePadState[2];

        #endregion

        #region Constructors

        public CDrumSet(string name)
        {
            m_strName = name;
        }

        /// <summary>
        /// Working copy: its own dictionary holding the same drum objects, under the same name.
        /// </summary>
        public CDrumSet(CDrumSet other)
        {
            m_strName = other.Name;
            m_Drums = new Dictionary<CDrumSetSettings.DrumTypes, CDrum>(other.Drums);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get/Setter for the kit name, the key of CDrumSetSettings.AllDrumSets.
        /// </summary>
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        /// <summary>
        /// The kit's drums by drum type.
        /// </summary>
        public Dictionary<CDrumSetSettings.DrumTypes, CDrum> Drums
        {
            get { return m_Drums; }
        }

        #endregion

        #region Public methods

        public CDrum GetDrum(CDrumSetSettings.DrumTypes drumType)
        {
            return m_Drums[drumType];
        }

        /// <summary>
        /// Puts the drum in the kit under its own drum type.
        /// </summary>
        public void AddDrum(CDrum drum)
        {
            m_Drums[drum.DrumType] = drum;
        }

        public void RemoveDrum(CDrumSetSettings.DrumTypes drumType)
        {
            m_Drums.Remove(drumType);
        }

        /// <summary>
        /// Reads the active controllers and marks the drums whose control was pressed this frame
        /// as hit, clearing the others. The hi-hat is closed while the pedal control is held.
        /// </summary>
        public void UpdateInputState()
        {
            GamePadState[] states = new GamePadState[2];
            for (int i = 0; i < CDrumSetSettings.ActiveControllerCount; i++)
            {
                states[i] = GamePad.GetState(CDrumSetSettings.PlayerIndexes[i]);
            }

            foreach (CDrum drum in m_Drums.Values)
            {
                drum.IsHit = false;
            }

            foreach (KeyValuePair<CDrumSetSettings.DrumControls, CDrumSetSettings.DrumTypes> kvp in
                                                        CDrumSetSettings.ControllerDrums)
            {
                int iController = ControllerOf(kvp.Key);
                if (iController < 0)
                {
                    continue;
                }

                if (IsControlDown(states[iController], kvp.Key) &&
                    !IsControlDown(m_LastGamePadStates[iController], kvp.Key))
                {
                    m_Drums[kvp.Value].IsHit = true;
                }
            }

            CHiHatDrum hiHat = m_Drums[CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE] as CHiHatDrum;
            if (hiHat != null)
            {
                int iPedalController = ControllerOf(CDrumSetSettings.HiHatPedalControl);
                hiHat.IsClosed = iPedalController >= 0 &&
                                 IsControlDown(states[iPedalController], CDrumSetSettings.HiHatPedalControl);
            }

            m_LastGamePadStates = states;
        }

        /// <summary>
        /// Plays every drum that was hit; an open hi-hat plays its opened cue.
        /// </summary>
        public void OutputAudio()
        {
            foreach (CDrum drum in m_Drums.Values)
            {
                if (drum.IsHit)
                {
                    string strCue = drum.SoundCue;
                    CHiHatDrum hiHat = drum as CHiHatDrum;
                    if (hiHat != null && !hiHat.IsClosed)
                    {
                        strCue = hiHat.OpenedSoundCue;
                    }
                    Sound.Play(strCue, drum.Pitch, drum.Volume, drum.Reverb);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The index of the control's controller in the active controllers (its name ends in 1 or
        /// 2), or -1 for an empty control or one of an inactive controller.
        /// </summary>
        private static int ControllerOf(CDrumSetSettings.DrumControls control)
        {
            if (control == CDrumSetSettings.DrumControls.CNTL_EMPTY)
            {
                return -1;
            }

            int iController = CDrumSetSettings.ControllerOf(control) - 1;
            return iController < CDrumSetSettings.ActiveControllerCount ? iController : -1;
        }

        /// <summary>
        /// Whether the control is held. A drum kit controller signals its cymbals by holding
        /// RightShoulder with A, X or Y, which count as AA, XX or YY instead.
        /// </summary>
        private static bool IsControlDown(GamePadState state, CDrumSetSettings.DrumControls control)
        {
            string strButton = CDrumSetSettings.ButtonOf(control);
            bool bCymbal = state.IsButtonDown(Buttons.RightShoulder);

            switch (strButton)
            {
                case "A": return state.IsButtonDown(Buttons.A) && !bCymbal;
                case "AA": return state.IsButtonDown(Buttons.A) && bCymbal;
                case "B": return state.IsButtonDown(Buttons.B);
                case "X": return state.IsButtonDown(Buttons.X) && !bCymbal;
                case "XX": return state.IsButtonDown(Buttons.X) && bCymbal;
                case "Y": return state.IsButtonDown(Buttons.Y) && !bCymbal;
                case "YY": return state.IsButtonDown(Buttons.Y) && bCymbal;
                case "LS": return state.IsButtonDown(Buttons.LeftShoulder);
                case "RS": return bCymbal;
                case "DUP": return state.IsButtonDown(Buttons.DPadUp);
                case "DDOWN": return state.IsButtonDown(Buttons.DPadDown);
                case "DLEFT": return state.IsButtonDown(Buttons.DPadLeft);
                case "DRIGHT": return state.IsButtonDown(Buttons.DPadRight);
                case "LTHUMB": return state.IsButtonDown(Buttons.LeftStick);
                case "RTHUMB": return state.IsButtonDown(Buttons.RightStick);
            }
            return false;
        }

        #endregion
    }
}
