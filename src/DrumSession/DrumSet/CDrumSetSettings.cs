using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using DrumSession.Helpers;
using DrumSession.Sounds;

namespace DrumSession.DrumSet
{
    /// <summary>
    /// All drums and drum kits, the active kit, and the controls that play the drums. The system
    /// drums come from the sound bank's cues and the system kits from Content\DrumSets.xml; the
    /// player's own drums, kits and controls are kept as XML files in the player's storage.
    /// </summary>
    public static class CDrumSetSettings
    {
        #region Enums

        /// <summary>
        /// Each name must equal a mesh name of the DrumSet model.
        /// </summary>
        public enum DrumTypes
        {
            DRUM_TYPE_SNARE,
            DRUM_TYPE_HIHAT_CLOSE,
            DRUM_TYPE_HIHAT_FOOT,
            DRUM_TYPE_CRASH,
            DRUM_TYPE_CRASH2,
            DRUM_TYPE_TOM_HIGH,
            DRUM_TYPE_TOM_MID,
            DRUM_TYPE_TOM_LOW,
            DRUM_TYPE_KICK1,
            DRUM_TYPE_KICK2,
            DRUM_TYPE_RIDE,
            DRUM_TYPE_OTHER,
        }

        /// <summary>
        /// Controller buttons that can play a drum; the last digit is the controller. The doubled
        /// AA, XX and YY are a drum kit controller's cymbals.
        /// </summary>
        public enum DrumControls
        {
            CNTL_EMPTY,
            CNTL_A1, CNTL_AA1, CNTL_B1, CNTL_X1, CNTL_XX1, CNTL_Y1, CNTL_YY1, CNTL_LS1, CNTL_RS1,
            CNTL_DUP1, CNTL_DDOWN1, CNTL_DLEFT1, CNTL_DRIGHT1, CNTL_LTHUMB1, CNTL_RTHUMB1,
            CNTL_A2, CNTL_AA2, CNTL_B2, CNTL_X2, CNTL_XX2, CNTL_Y2, CNTL_YY2, CNTL_LS2, CNTL_RS2,
            CNTL_DUP2, CNTL_DDOWN2, CNTL_DLEFT2, CNTL_DRIGHT2, CNTL_LTHUMB2, CNTL_RTHUMB2,
        }

        #endregion

        #region Variables

        const string ACTIVE_DRUM_SET = "Standard1";
        const string SYSTEM_DRUM_SETS_FILE = "DrumSets.xml";
        const string USER_DRUMS_FILE = "UserDrums.xml";
        const string USER_DRUM_SETS_FILE = "UserDrumSets.xml";
        const string CONTROL_SETTINGS_FILE = "ControlSettings.xml";

        static Dictionary<string, CDrum> m_AllDrums = new Dictionary<string, CDrum>();
        static Dictionary<string, CDrumSet> m_AllDrumSets = new Dictionary<string, CDrumSet>();
        static CDrumSet m_ActiveDrumSet;
        static Dictionary<DrumControls, DrumTypes> m_ControllerDrums = new Dictionary<DrumControls, DrumTypes>();
        static DrumControls m_HiHatPedalControl;
        static List<PlayerIndex> m_PlayerIndexes = new List<PlayerIndex>();
        static int m_iActiveControllerCount = 1;

        /// <summary>
        /// The player's saved drums and kits, written back whole on each save.
        /// </summary>
        static List<CDrum> m_UserDrums = new List<CDrum>();
        static List<CDrumSet> m_UserDrumSets = new List<CDrumSet>();

        #endregion

        #region Properties

        /// <summary>
        /// Every drum by name.
        /// </summary>
        public static Dictionary<string, CDrum> AllDrums
        {
            get { return m_AllDrums; }
        }

        /// <summary>
        /// Every drum kit by name.
        /// </summary>
        public static Dictionary<string, CDrumSet> AllDrumSets
        {
            get { return m_AllDrumSets; }
        }

        public static CDrumSet ActiveDrumSet
        {
            get { return m_ActiveDrumSet; }
            set { m_ActiveDrumSet = value; }
        }

        /// <summary>
        /// The drum type each control plays.
        /// </summary>
        public static Dictionary<DrumControls, DrumTypes> ControllerDrums
        {
            get { return m_ControllerDrums; }
        }

        /// <summary>
        /// The control of the hi-hat foot drum; the hi-hat is closed while it is held.
        /// </summary>
        public static DrumControls HiHatPedalControl
        {
            get { return m_HiHatPedalControl; }
            set { m_HiHatPedalControl = value; }
        }

        /// <summary>
        /// The controllers that play the drum set, at most two.
        /// </summary>
        public static List<PlayerIndex> PlayerIndexes
        {
            get { return m_PlayerIndexes; }
        }

        public static int ActiveControllerCount
        {
            get { return m_iActiveControllerCount; }
            set { m_iActiveControllerCount = value; }
        }

        /// <summary>
        /// The player's own folder for saved drums, kits and controls.
        /// </summary>
        static string UserDirectory
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                                                              Environment.SpecialFolderOption.Create),
                                    "DrumSession");
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Loads the system drums and kits, then the player's saved drums, kits and controls;
        /// the active kit is Standard1.
        /// </summary>
        public static void Initialize()
        {
            m_AllDrums.Clear();
            m_AllDrumSets.Clear();
            m_UserDrums.Clear();
            m_UserDrumSets.Clear();

            foreach (Sound.SoundsEnum sound in Enum.GetValues(typeof(Sound.SoundsEnum)))
            {
                CDrum drum = CreateSystemDrum(sound.ToString());
                if (drum != null)
                {
                    m_AllDrums.Add(drum.Name, drum);
                }
            }

            using (Stream stream = TitleContainer.OpenStream(Path.Combine(Directories.ContentDirectory, SYSTEM_DRUM_SETS_FILE)))
            {
                foreach (CDrumSet drumSet in ReadDrumSets(XDocument.Load(stream)))
                {
                    m_AllDrumSets.Add(drumSet.Name, drumSet);
                }
            }

            // Default controls: one plain pad plays every drum.
            m_ControllerDrums.Clear();
            m_ControllerDrums.Add(DrumControls.CNTL_A1, DrumTypes.DRUM_TYPE_KICK1);
            m_ControllerDrums.Add(DrumControls.CNTL_B1, DrumTypes.DRUM_TYPE_SNARE);
            m_ControllerDrums.Add(DrumControls.CNTL_X1, DrumTypes.DRUM_TYPE_HIHAT_CLOSE);
            m_ControllerDrums.Add(DrumControls.CNTL_Y1, DrumTypes.DRUM_TYPE_CRASH);
            m_ControllerDrums.Add(DrumControls.CNTL_LS1, DrumTypes.DRUM_TYPE_HIHAT_FOOT);
            m_ControllerDrums.Add(DrumControls.CNTL_RS1, DrumTypes.DRUM_TYPE_RIDE);
            m_ControllerDrums.Add(DrumControls.CNTL_DUP1, DrumTypes.DRUM_TYPE_TOM_HIGH);
            m_ControllerDrums.Add(DrumControls.CNTL_DRIGHT1, DrumTypes.DRUM_TYPE_TOM_MID);
            m_ControllerDrums.Add(DrumControls.CNTL_DDOWN1, DrumTypes.DRUM_TYPE_TOM_LOW);
            m_ControllerDrums.Add(DrumControls.CNTL_DLEFT1, DrumTypes.DRUM_TYPE_CRASH2);
            m_ControllerDrums.Add(DrumControls.CNTL_LTHUMB1, DrumTypes.DRUM_TYPE_KICK2);
            m_ControllerDrums.Add(DrumControls.CNTL_RTHUMB1, DrumTypes.DRUM_TYPE_OTHER);
            m_HiHatPedalControl = DrumControls.CNTL_LS1;
            m_iActiveControllerCount = 1;

            string strFile = Path.Combine(UserDirectory, USER_DRUMS_FILE);
            if (File.Exists(strFile))
            {
                foreach (XElement element in XDocument.Load(strFile).Root.Elements("Drum"))
                {
                    CDrum drum = ReadDrum(element);
                    m_UserDrums.Add(drum);
                    m_AllDrums.Add(drum.Name, drum);
                }
            }

            strFile = Path.Combine(UserDirectory, USER_DRUM_SETS_FILE);
            if (File.Exists(strFile))
            {
                foreach (CDrumSet drumSet in ReadDrumSets(XDocument.Load(strFile)))
                {
                    m_UserDrumSets.Add(drumSet);
                    m_AllDrumSets.Add(drumSet.Name, drumSet);
                }
            }

            strFile = Path.Combine(UserDirectory, CONTROL_SETTINGS_FILE);
            if (File.Exists(strFile))
            {
                XElement root = XDocument.Load(strFile).Root;
                m_ControllerDrums.Clear();
                foreach (XElement element in root.Elements("Control"))
                {
                    m_ControllerDrums.Add(ParseEnum<DrumControls>((string)element.Attribute("Name")),
                                          ParseEnum<DrumTypes>((string)element.Attribute("Drum")));
                }
                m_HiHatPedalControl = ParseEnum<DrumControls>((string)root.Attribute("HiHatPedalControl"));
                m_iActiveControllerCount = (int)root.Attribute("ActiveControllerCount");
            }

            m_ActiveDrumSet = m_AllDrumSets[ACTIVE_DRUM_SET];

            InitializePlayerIndexes();
        }

        /// <summary>
        /// The connected controllers, at most two, in order; controller one alone when none is
        /// connected. The active controller count never exceeds them.
        /// </summary>
        public static void InitializePlayerIndexes()
        {
            m_PlayerIndexes.Clear();
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four && m_PlayerIndexes.Count < 2; index++)
            {
                if (GamePad.GetState(index).IsConnected)
                {
                    m_PlayerIndexes.Add(index);
                }
            }

            if (m_PlayerIndexes.Count == 0)
            {
                m_PlayerIndexes.Add(PlayerIndex.One);
            }

            m_iActiveControllerCount = Math.Min(m_iActiveControllerCount, m_PlayerIndexes.Count);
        }

        /// <summary>
        /// The button part of a control's name: "A", "AA", "DUP" and so on.
        /// </summary>
        public static string ButtonOf(DrumControls control)
        {
            string strControl = control.ToString();
            return strControl.Substring(5, strControl.Length - 6);
        }

        /// <summary>
        /// The controller number, 1 or 2, that a control's name ends in.
        /// </summary>
        public static int ControllerOf(DrumControls control)
        {
            string strControl = control.ToString();
            return strControl[strControl.Length - 1] - '0';
        }

        /// <summary>
        /// Names the drum and adds it to the player's saved drums; a name already taken gets a
        /// number. Returns false when the storage cannot be written.
        /// </summary>
        public static bool SaveUserDrum(CDrum drum, string name)
        {
            drum.Name = UniqueName(name, m_AllDrums.ContainsKey);
            m_UserDrums.Add(drum);

            XElement root = new XElement("Drums");
            foreach (CDrum userDrum in m_UserDrums)
            {
                root.Add(new XElement("Drum",
                    new XAttribute("Name", userDrum.Name),
                    new XAttribute("Type", userDrum.DrumType),
                    new XAttribute("Cue", userDrum.SoundCue),
                    new XAttribute("Pitch", userDrum.Pitch),
                    new XAttribute("Volume", userDrum.Volume),
                    new XAttribute("Reverb", userDrum.Reverb)));
            }

            if (!Save(root, USER_DRUMS_FILE))
            {
                m_UserDrums.Remove(drum);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Names the kit and adds it to the player's saved kits; a name already taken gets a
        /// number. Returns false when the storage cannot be written.
        /// </summary>
        public static bool SaveUserDrumset(CDrumSet drumSet, string name)
        {
            drumSet.Name = UniqueName(name, m_AllDrumSets.ContainsKey);
            m_UserDrumSets.Add(drumSet);

            XElement root = new XElement("DrumSets");
            foreach (CDrumSet userDrumSet in m_UserDrumSets)
            {
                XElement element = new XElement("DrumSet", new XAttribute("Name", userDrumSet.Name));
                foreach (CDrum drum in userDrumSet.Drums.Values)
                {
                    element.Add(new XElement("Drum", new XAttribute("Name", drum.Name)));
                }
                root.Add(element);
            }

            if (!Save(root, USER_DRUM_SETS_FILE))
            {
                m_UserDrumSets.Remove(drumSet);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the controls, the pedal control and the controller count. Returns false when the
        /// storage cannot be written.
        /// </summary>
        public static bool SaveControlSettings()
        {
            XElement root = new XElement("Controls",
                new XAttribute("HiHatPedalControl", m_HiHatPedalControl),
                new XAttribute("ActiveControllerCount", m_iActiveControllerCount));
            foreach (KeyValuePair<DrumControls, DrumTypes> kvp in m_ControllerDrums)
            {
                root.Add(new XElement("Control", new XAttribute("Name", kvp.Key), new XAttribute("Drum", kvp.Value)));
            }

            return Save(root, CONTROL_SETTINGS_FILE);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The system drum of a sound bank cue, typed by its cue name; null for the cues that are
        /// no drums (the open hi-hat, the music and the menu sounds).
        /// </summary>
        static CDrum CreateSystemDrum(string strCue)
        {
            if (strCue.StartsWith("hihat_close"))
            {
                return new CHiHatDrum(strCue, Sound.SoundsEnum.hihat_open.ToString());
            }

            DrumTypes drumType;
            if (strCue.StartsWith("crash2")) drumType = DrumTypes.DRUM_TYPE_CRASH2;
            else if (strCue.StartsWith("crash")) drumType = DrumTypes.DRUM_TYPE_CRASH;
            else if (strCue.StartsWith("hihat_foot")) drumType = DrumTypes.DRUM_TYPE_HIHAT_FOOT;
            else if (strCue.StartsWith("kickdrum2")) drumType = DrumTypes.DRUM_TYPE_KICK2;
            else if (strCue.StartsWith("kickdrum")) drumType = DrumTypes.DRUM_TYPE_KICK1;
            else if (strCue.StartsWith("ride")) drumType = DrumTypes.DRUM_TYPE_RIDE;
            else if (strCue.StartsWith("snaredrum")) drumType = DrumTypes.DRUM_TYPE_SNARE;
            else if (strCue.StartsWith("tom_") && strCue.EndsWith("_high")) drumType = DrumTypes.DRUM_TYPE_TOM_HIGH;
            else if (strCue.StartsWith("tom_") && strCue.EndsWith("_medium")) drumType = DrumTypes.DRUM_TYPE_TOM_MID;
            else if (strCue.StartsWith("tom_") && strCue.EndsWith("_low")) drumType = DrumTypes.DRUM_TYPE_TOM_LOW;
            else if (strCue.StartsWith("conga") || strCue == "clap" || strCue == "cowbell" ||
                     strCue == "tambo" || strCue == "triangle") drumType = DrumTypes.DRUM_TYPE_OTHER;
            else return null;

            return new CDrum(strCue, drumType);
        }

        /// <summary>
        /// A saved drum; a hi-hat gets the open hi-hat as its opened cue.
        /// </summary>
        static CDrum ReadDrum(XElement element)
        {
            DrumTypes drumType = ParseEnum<DrumTypes>((string)element.Attribute("Type"));
            string strCue = (string)element.Attribute("Cue");
            CDrum drum;
            if (drumType == DrumTypes.DRUM_TYPE_HIHAT_CLOSE)
            {
                drum = new CHiHatDrum(strCue, Sound.SoundsEnum.hihat_open.ToString());
            }
            else
            {
                drum = new CDrum(strCue, drumType);
            }
            drum.Name = (string)element.Attribute("Name");
            drum.Pitch = (float)element.Attribute("Pitch");
            drum.Volume = (float)element.Attribute("Volume");
            drum.Reverb = (float)element.Attribute("Reverb");
            return drum;
        }

        /// <summary>
        /// The kits of a kit file, each drum named by its key in AllDrums.
        /// </summary>
        static List<CDrumSet> ReadDrumSets(XDocument document)
        {
            List<CDrumSet> drumSets = new List<CDrumSet>();
            foreach (XElement element in document.Root.Elements("DrumSet"))
            {
                CDrumSet drumSet = new CDrumSet((string)element.Attribute("Name"));
                foreach (XElement drum in element.Elements("Drum"))
                {
                    drumSet.AddDrum(m_AllDrums[(string)drum.Attribute("Name")]);
                }
                drumSets.Add(drumSet);
            }
            return drumSets;
        }

        /// <summary>
        /// The name itself when it is free, else the name with the first free number.
        /// </summary>
        static string UniqueName(string name, Predicate<string> isTaken)
        {
            string strName = name;
            for (int i = 2; isTaken(strName); i++)
            {
                strName = name + " " + i.ToString();
            }
            return strName;
        }

        /// <summary>
        /// Writes a file to the player's storage; false when it cannot be written.
        /// </summary>
        static bool Save(XElement root, string fileName)
        {
            try
            {
                Directory.CreateDirectory(UserDirectory);
                root.Save(Path.Combine(UserDirectory, fileName));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        static T ParseEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value);
        }

        #endregion
    }
}
