/*
 * Runs the drum-kit options screen, a menu over a turning 3D drum-set model whose mesh names match
 * the drum-type enum values. It moves between three states held in m_drumModState. In MODIFY_NONE
 * the base menu handles input, which picks the active kit, toggles the controller count or opens
 * editing. MODIFY_DRUMS picks a drum on the model from a cloned working kit. MODIFY_SINGLE_DRUM
 * changes that drum's pitch, volume, reverb, sound or button. Keyboard callbacks and dialog
 * handlers only set flags and fields, and Update turns those flags into message boxes and a
 * settings reload, so results show one frame later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrumSession.Helpers;
using DrumSession.Sounds;
using DrumSession.DrumSet;

namespace GameStateManagement
{
    /// <summary>
    /// this is the options screen that allows for drum kit editing and remapping; the screen
    /// has a 3d drum kit with drum names defined within the model (Blender3d file)
    /// </summary>
    class DrumsetSettingsScreen : MenuScreen
    {

        #region 3d model display globals
        /// <summary>
        /// The three editing levels: MODIFY_NONE shows the main menu, MODIFY_DRUMS picks a drum on
        /// the model, and MODIFY_SINGLE_DRUM edits the picked drum through a five-item side menu.
        /// Update, Draw and HandleInput all branch on this value.
        /// </summary>
        private enum DrumSettingsState { MODIFY_NONE=0, MODIFY_DRUMS, MODIFY_SINGLE_DRUM };

        // define the menu and its menu items here
        private const float LIST_OFFSET_X = 300.0f;

        /// <summary>
        /// Upper bound for m_iSelectedMenuItem; ModifySingleDrumInputHandler wraps the index to
        /// MENU_DRUM_NAME when it reaches this count, and MENU_DRUM_BUTTON is the wrap target going
        /// up.
        /// </summary>
        private const int DRUM_MENU_COUNT = 5; // must match number of MENU_DRUM_ items below
        private const int MENU_DRUM_NAME = 0;
        private const int MENU_DRUM_PITCH = 1;
        private const int MENU_DRUM_VOLUME = 2;
        private const int MENU_DRUM_REVERB = 3;
        private const int MENU_DRUM_BUTTON = 4;

        /// <summary>
        /// Degrees added about the Y axis on each rotation step in Update; Update negates it for
        /// the idle back-and-forth swing, doubles it for the catch-up spin and sets it to zero to
        /// freeze the model.
        /// </summary>
        private const float Y_ROT_DEGREES = 0.12f;

        /// <summary>
        /// controls the world movement (rotation in this case) of the 3d drumset
        /// </summary>
        private Matrix m_WorldMatrix = Matrix.CreateFromYawPitchRoll(MathHelper.Pi - MathHelper.ToRadians(40.0f),
                                                                     MathHelper.ToRadians(10.0f), 0.0f) *
                                       Matrix.CreateScale(0.012f) *
                                       Matrix.CreateTranslation(-2.8f, -1.5f, 1.0f);

        /// <summary>
        /// model rotation by degrees when drumset is in focus (ie user can modify settings)
        /// </summary>
        private float m_fYRotation = Y_ROT_DEGREES;

        /// <summary>
        /// Fixed camera eight units behind and two above the origin, looking at the origin with +Y
        /// up; LoadContent builds m_ViewMatrix from these once, so changing them later has no
        /// effect.
        /// </summary>
        private Vector3 m_camPos = new Vector3(0, 2.0f, -8.0f);
        private Vector3 m_camTarget = new Vector3(0, 0.0f, 0.0f);
        private Vector3 m_camUp = new Vector3(0.0f, 1.0f, 0.0f);

        /// <summary>
        /// defines how long the rotation after selecting a new drum should continue; when
        /// this timer has elapsed, the drum rotation is freezed so the user can modify settings
        /// </summary>
        private double m_dRotationDurationTime;

        /// <summary>
        /// Created on the first LoadContent only, so a second load reuses the same manager;
        /// UnloadContent releases every asset loaded through it, including the model and all button
        /// textures.
        /// </summary>
        private ContentManager content;

        private Texture2D m_backgroundTexture;
        private Texture2D m_progBarTexture;
        private Texture2D m_drumInfoTexture;
        private Texture2D m_pointerTexture;

        private Model m_DrumSetModel;
        /// <summary>
        /// One matrix per model bone, filled by CopyAbsoluteBoneTransformsTo each Draw; its length
        /// is fixed from the bone count when the model loads.
        /// </summary>
        private Matrix[] m_modelTransforms;

        /// <summary>
        /// Maps every drum control to the texture of its gamepad button; the controller-2 keys
        /// point at the same texture objects as their controller-1 twins, so any control shown on
        /// screen must have an entry here or the lookup in Draw and GetButtonTexture throws.
        /// </summary>
        private Dictionary<CDrumSetSettings.DrumControls, Texture2D> m_ButtonTextures;

        /// <summary>
        /// Order in which left/right cycles through the drums on the model; each entry's ToString
        /// must equal a mesh name in the model for the highlight, the pointer and the button icons
        /// to find it.
        /// </summary>
        private List<CDrumSetSettings.DrumTypes> m_DrumTypes;
        #endregion


        #region drumset options members
        /// <summary>
        /// Private copy of the selected drum that the sliders change; it is created lazily the
        /// first time a slider item is active and set back to null whenever the edit is dropped,
        /// saved or the drum is swapped.
        /// </summary>
        private CDrum m_ModifiedDrum;

        /// <summary>
        /// Separate dirty flags: the first covers slider edits to m_ModifiedDrum, the second any
        /// change to m_DrumSetCopy, and the third button remapping, which is saved on its own when
        /// kit editing ends.
        /// </summary>
        private bool m_bDrumHasBeenModified;
        private bool m_bDrumSetHasBeenModified;
        private bool m_bControlsHaveBeenModified;

        private Matrix m_ProjectionMatrix;
        private Matrix m_ViewMatrix;

        private MenuEntry m_mnuControllerCount;
        private MenuEntry m_mnuDrumsetName;
        private ListMenuScreen m_lstDrumKits;
        private ListMenuScreen m_lstDrums;

        /// <summary>
        /// Built once in the constructor and re-added to the screen manager each time the button
        /// item is selected, so its Accepted handler is subscribed only once.
        /// </summary>
        private ButtonAssignmentScreen m_buttonScreen;

        private DrumSettingsState m_drumModState;
        #endregion

        #region sliders members
        /// <summary>
        /// Two players keep the single-drum preview from the drum list and the kit demo loop from
        /// the kit list apart, so stopping one list's sound does not cut the other's.
        /// </summary>
        private CDrumAudioPlayer m_AudioPlayer = new CDrumAudioPlayer();
        private CDrumAudioPlayer m_DrumLoopPlayer = new CDrumAudioPlayer();

        /// <summary>
        /// Index into m_DrumTypes; HandleInput keeps it within 0..Count-1 by wrapping, and Draw
        /// still range-checks it before using it.
        /// </summary>
        private int m_iSelectedDrum = 0;
        private int m_iSelectedMenuItem = MENU_DRUM_NAME;

        /// <summary>
        /// Set while a slider direction is held and cleared on the first frame it is released,
        /// which is when the edited drum is played once as a preview.
        /// </summary>
        private bool m_bModifyingSliderPositive = false;
        private bool m_bModifyingSliderNegative = false;
        /// <summary>
        /// Cycles 0, 1, 2 across input frames; a held slider only changes its value on the frames
        /// where this is 0.
        /// </summary>
        private int m_iSliderRefreshCount = 0;
        /// <summary>
        /// Time after which Update may open the help box; each focus change pushes it forward by
        /// GameSettings.HELP_TIME seconds.
        /// </summary>
        private DateTime m_ShowHelpTime = DateTime.Now.Add(TimeSpan.FromSeconds(GameSettings.HELP_TIME));
        /// <summary>
        /// Slider input is ignored until this time, which is set half a second ahead whenever the
        /// single-drum menu selection moves.
        /// </summary>
        private DateTime m_SliderMenuActiveTime;

        /// <summary>
        /// Values shown by the sliders in DrawSelectedDrumInfo, on a 0 to 100 scale; they follow
        /// the working kit's drum while picking and m_ModifiedDrum while a slider is moved.
        /// </summary>
        private float m_fCurrentPitch = 50.0f;
        private float m_fCurrentVolume = 50.0f;
        private float m_fCurrentReverb = 0.0f;
        
        /// <summary>
        /// Screen position of the drum-name line, written by DrawSelectedDrumInfo each frame and
        /// read by BuildSelectedDrumList to place the drum list, so the list relies on that draw
        /// having run first.
        /// </summary>
        private float m_fListPositionX;
        private float m_fListPositionY;
        #endregion

        #region work copy members
        /// <summary>
        /// Clone of the active kit made when editing starts; drum swaps and newly saved drums
        /// change only this copy until it is saved as a new kit or shown through ActiveDrumSet.
        /// </summary>
        private CDrumSet m_DrumSetCopy;

        /// <summary>
        /// The kit the working copy was made from; it is the active kit again when the changes
        /// are discarded.
        /// </summary>
        private CDrumSet m_DrumSetOriginal;
        #endregion        

        #region help box
        private CHelpMessage m_HelpBox;
        #endregion

        #region error message handling
        /// <summary>
        /// Keyboard and dialog callbacks set these; Update shows m_strSaveResults in an OK box when
        /// m_bSaveAttempted is set, and reloads the settings once the guide is gone when
        /// m_bReloadFileData is set.
        /// </summary>
        private bool m_bSaveAttempted = false;
        private bool m_bReloadFileData = false;
        private string m_strSaveResults;
        #endregion

        /// <summary>
        /// Builds the four main menu entries, wires their select and focus handlers, creates the
        /// shared button-assignment screen and fills the drum cycle order; nothing graphical is
        /// loaded here, because that waits for LoadContent.
        /// </summary>
        public DrumsetSettingsScreen()
            : base("Drum Set Settings")
        {
            // The player indexes are set up before the controller-count label below reads
            // ActiveControllerCount.
            CDrumSetSettings.InitializePlayerIndexes();

            #region menu setup
            MenuEntry mnuModify = new MenuEntry("Modify Drum Set");
            MenuEntry mnuCancel = new MenuEntry("Back");
            m_mnuControllerCount = new MenuEntry("Controller Count: " + CDrumSetSettings.ActiveControllerCount.ToString());
            m_mnuDrumsetName = new MenuEntry("Drum Kit: " + CDrumSetSettings.ActiveDrumSet.Name);

            // All four entries share mnuItemFocus, which shows each entry's InfoText as help, so
            // an entry without InfoText, like Back, gets an empty string and no help box.
            m_mnuControllerCount.Selected += new EventHandler<EventArgs>(mnuControllerCount_Selected);
            m_mnuControllerCount.FocusChanged += new EventHandler<EventArgs>(mnuItemFocus);
            m_mnuDrumsetName.Selected += new EventHandler<EventArgs>(mnuDrumsetName_Selected);
            m_mnuDrumsetName.FocusChanged+=new EventHandler<EventArgs>(mnuItemFocus);
            mnuModify.Selected += mnuModifyDrumset_Selected;
            mnuModify.FocusChanged += new EventHandler<EventArgs>(mnuItemFocus);
            mnuCancel.Selected += OnCancel;
            mnuCancel.FocusChanged += new EventHandler<EventArgs>(mnuItemFocus);

            m_mnuControllerCount.InfoText = "Specify number of controllers to use for drum set (up to 2)";
            m_mnuDrumsetName.InfoText = "Select a new drum kit";
            mnuModify.InfoText = "Modify drum sounds and controller button assignments";

            this.MenuEntries.Add(m_mnuDrumsetName);
            this.MenuEntries.Add(m_mnuControllerCount);
            this.MenuEntries.Add(mnuModify);
            this.MenuEntries.Add(mnuCancel);

            // button assignment screen for drumset modification
            m_buttonScreen = new ButtonAssignmentScreen();
            // Fires when the user accepts a control on the assignment screen;
            // buttonScreen_Accepted then rewrites the control-to-drum map for the drum selected at
            // that moment.
            m_buttonScreen.Accepted += new EventHandler<EventArgs>(buttonScreen_Accepted);

            // This order is how the drums are stepped through, not how they sit on screen; with
            // twelve entries, index 11 steps right to 0.
            m_DrumTypes = new List<CDrumSetSettings.DrumTypes>();
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_FOOT);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_SNARE);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH2);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_TOM_HIGH);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_OTHER);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_TOM_MID);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK2);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_KICK1);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_TOM_LOW);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_CRASH);
            m_DrumTypes.Add(CDrumSetSettings.DrumTypes.DRUM_TYPE_RIDE);


            #endregion

            DrawMenuTitle = false;

            // The menu starts 200 pixels below and 80 to the right of the safe area's top-left
            // corner.
            PosYMenuItem = GameSettings.Default.SafeArea.Y+200;
            PosXMenuItem = GameSettings.Default.SafeArea.X+80;
        }

        /// <summary>
        /// drum loop used on screen to demonstrate the selected kit
        /// </summary>
        /// <param name="strDrumSetName"></param>
        void InitializeDrumLoop(string strDrumSetName)
        {
            // Stopping and resetting first clears the previous kit's steps, so the loop that is
            // built next holds only the new kit's beat and repeats until stopped.
            m_DrumLoopPlayer.Stop();
            m_DrumLoopPlayer.Reset();
            m_DrumLoopPlayer.RepeatPlayback = true;
            CDrumLoops.InitializeStandardBeat(m_DrumLoopPlayer, strDrumSetName);
        }

        public override void OnActive()
        {
            OnFocusChange();
        }

        /// <summary>
        /// Load graphics content for the Drum Set Settings screen.
        /// </summary>
        public override void LoadContent()
        {
            // The manager is tied to the game's service provider and the Content root folder, so
            // every asset name below is relative to that folder.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            m_backgroundTexture = content.Load<Texture2D>("DrumSettings");
            m_progBarTexture = content.Load<Texture2D>("blank");
            m_drumInfoTexture = content.Load<Texture2D>("DialogBackground");
            m_pointerTexture = content.Load<Texture2D>("Pointer");

            m_DrumSetModel = content.Load<Model>("DrumSet");

            // Sized from the loaded model so Draw can copy the absolute bone transforms without
            // reallocating each frame.
            m_modelTransforms = new Matrix[m_DrumSetModel.Bones.Count];

            m_HelpBox = new CHelpMessage(this.ScreenManager.SpriteBatch, this.ScreenManager.Font, m_drumInfoTexture);
            m_HelpBox.FontScale = 0.9f;

            #region 3d model init 
            // A 45 degree vertical field of view with the viewport's aspect ratio; geometry nearer
            // than 0.5 or farther than 100 units from the camera is clipped.
            float fieldOfView = MathHelper.PiOver4;
            float aspectRatio = ScreenManager.GraphicsDevice.Viewport.AspectRatio;
            float nearPlaneDistance = 0.50f;
            float farPlaneDistance = 100.0f;

            m_ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(fieldOfView,
                                                                    aspectRatio,
                                                                    nearPlaneDistance,
                                                                    farPlaneDistance);

            // The view is built once from the fixed camera fields; the model's motion comes
            // entirely from m_WorldMatrix.
            m_ViewMatrix = Matrix.CreateLookAt(m_camPos, m_camTarget, m_camUp);

            // The player-2 keys reuse the texture objects already stored for player 1, and the
            // doubled keys such as CNTL_AA1 load the same asset names as their single-letter
            // twins, so one image stands for each physical button whatever the controller.
            m_ButtonTextures = new Dictionary<CDrumSetSettings.DrumControls, Texture2D>();
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_A1, content.Load<Texture2D>("xboxControllerButtonA"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_AA1, content.Load<Texture2D>("xboxControllerButtonA"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_A2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_A1]);
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_AA2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_A1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_B1, content.Load<Texture2D>("xboxControllerButtonB"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_B2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_B1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_X1, content.Load<Texture2D>("xboxControllerButtonX"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_XX1, content.Load<Texture2D>("xboxControllerButtonX"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_X2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_X1]);
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_XX2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_X1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_Y1, content.Load<Texture2D>("xboxControllerButtonY"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_YY1, content.Load<Texture2D>("xboxControllerButtonY"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_Y2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_Y1]);
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_YY2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_Y1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_LS1, content.Load<Texture2D>("xboxControllerLeftShoulder"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_LS2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_LS1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_RS1, content.Load<Texture2D>("xboxControllerRightShoulder"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_RS2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_RS1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_DUP1, content.Load<Texture2D>("xboxControllerDPad_up"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_DUP2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_DUP1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_DDOWN1, content.Load<Texture2D>("xboxControllerDPad_down"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_DDOWN2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_DDOWN1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_DLEFT1, content.Load<Texture2D>("xboxControllerDPad_left"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_DLEFT2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_DLEFT1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_DRIGHT1, content.Load<Texture2D>("xboxControllerDPad_right"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_DRIGHT2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_DRIGHT1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_LTHUMB1, content.Load<Texture2D>("xboxControllerLeftThumbstick"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_LTHUMB2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_LTHUMB1]);

            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_RTHUMB1, content.Load<Texture2D>("xboxControllerRightThumbstick"));
            m_ButtonTextures.Add(CDrumSetSettings.DrumControls.CNTL_RTHUMB2, m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_RTHUMB1]);

            #endregion // 3d model init

            base.LoadContent();
        }

        /// <summary>
        /// Unload graphics content used by the screen.
        /// </summary>
        public override void UnloadContent()
        {
            // Unloading through the manager frees every texture and the model at once; the fields
            // still hold references afterwards and need LoadContent before they are drawn again.
            content.Unload();
        }

        public override void HandleInput(InputState input)
        {
            // Outside editing, the base menu screen handles all input; this screen adds nothing.
            if (m_drumModState == DrumSettingsState.MODIFY_NONE)
            {
                base.HandleInput(input);
                return;
            }

            #region modify drums - handle input
            if (m_drumModState == DrumSettingsState.MODIFY_DRUMS)
            {
                // Right and left step through m_DrumTypes with wrap-around, for example from index
                // 0 to Count-1 going left; every step plays the menu move sound.
                if (input.IsNewButtonPress(Buttons.LeftThumbstickRight) || input.IsNewButtonPress(Buttons.DPadRight))
                {
                    m_iSelectedDrum++;
                    if (m_iSelectedDrum == m_DrumTypes.Count)
                    {
                        m_iSelectedDrum = 0;
                    }
                    Sound.Play(Sound.SoundsEnum.menu_move);
                }
                if (input.IsNewButtonPress(Buttons.LeftThumbstickLeft) || input.IsNewButtonPress(Buttons.DPadLeft))
                {
                    m_iSelectedDrum--;
                    if (m_iSelectedDrum == -1)
                    {
                        m_iSelectedDrum = m_DrumTypes.Count - 1;
                    }
                    Sound.Play(Sound.SoundsEnum.menu_move);
                }

                // The shown slider values are refreshed from the working kit on every input call
                // in this state, so they always show the drum as it sits in the copy, not any
                // unsaved single-drum edit.
                CDrum drum = m_DrumSetCopy.GetDrum(m_DrumTypes[m_iSelectedDrum]);
                m_fCurrentPitch = drum.Pitch;
                m_fCurrentVolume = drum.Volume;
                m_fCurrentReverb = drum.Reverb;

                // Select only changes the state; the side menu then starts on whatever
                // m_iSelectedMenuItem held last, which the exit paths set back to MENU_DRUM_NAME.
                if (input.MenuSelect)
                {
                    m_drumModState = DrumSettingsState.MODIFY_SINGLE_DRUM;
                }

                // With kit changes pending, leaving needs the confirm box, whose handler leaves
                // the editing state; otherwise it leaves now and saves remapped controls, flagging
                // a reload when saving fails.
                if (input.MenuCancel)
                {
                    if (m_bDrumSetHasBeenModified)
                    {
                        MessageBoxScreen confirmCancelMessageBox = new MessageBoxScreen(
                            "Drum set modifications will be lost, continue?");
                        confirmCancelMessageBox.Accepted += CancelSaveMessageAccepted;
                        ScreenManager.AddScreen(confirmCancelMessageBox);
                    }
                    else
                    {
                        m_drumModState = DrumSettingsState.MODIFY_NONE;

                        // save user controller settings if they've been modified
                        if (m_bControlsHaveBeenModified)
                        {
                            // A failed save only sets flags here; Update shows the message and
                            // reloads the settings once the guide is not visible.
                            if (!CDrumSetSettings.SaveControlSettings())
                            {
                                m_bSaveAttempted = true;
                                m_strSaveResults = "Failed to save controller settings, storage not found for current profile (try again)";
                                m_bReloadFileData = true;
                            }

                            m_bControlsHaveBeenModified = false;
                        }
                    }
                }

                // Saving a kit needs pending changes; trial mode shows a purchase prompt and
                // returns before the keyboard opens.
                if (input.IsNewButtonPress(Buttons.X) && m_bDrumSetHasBeenModified)
                {
                    if (Guide.IsTrialMode)
                    {
                        MessageBoxScreen confirmMessageBox = new MessageBoxScreen(
                            "Save new drum sets in the full version. Purchase the full version?");
                        confirmMessageBox.Accepted += MessageShowMarketPlaceAccepted;
                        ScreenManager.AddScreen(confirmMessageBox);
                        return;
                    }

                    // The copy's current name is the default text in the keyboard;
                    // SaveDrumsetKeyboardComplete runs when the user closes it.
                    string currentDrumSetName = m_DrumSetCopy.Name;

                    Guide.BeginShowKeyboardInput(input.LastPlayerIndex,
                                        "Save New Drum Set",
                                        "",
                                        currentDrumSetName,
                                        SaveDrumsetKeyboardComplete,
                                        null);

                    // set the game to use the newly modified (not saved) drum set for demonstration
                    CDrumSetSettings.ActiveDrumSet = m_DrumSetCopy;
                }
            }
            #endregion // modify drums - handle input

            #region modify single drum - handle input
            else if (m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                // Every input in the single-drum state goes through ModifySingleDrumInputHandler,
                // including cancel, save and slider moves.
                ModifySingleDrumInputHandler(input);
            }
            #endregion // modify single drum - handle input
        }

        /// <summary>
        /// Handles Accepted from the two discard prompts and, because both share it, picks its
        /// action from the state at the time the user accepts.
        /// </summary>
        void CancelSaveMessageAccepted(object sender, EventArgs e)
        {
            // Both discard prompts use this handler, so it tells them apart by the current state.
            // In MODIFY_DRUMS it leaves kit editing and puts back the kit the working copy was
            // made from; otherwise it drops the single-drum edit and returns to drum selection.
            if (m_drumModState == DrumSettingsState.MODIFY_DRUMS)
            {
                m_drumModState = DrumSettingsState.MODIFY_NONE;

                // The active kit may point at the working copy after a save was started, so
                // putting back the original undoes that; with no changes the original is still
                // active and nothing is needed.
                if (m_bDrumSetHasBeenModified)
                {
                    CDrumSetSettings.ActiveDrumSet = m_DrumSetOriginal;
                }
                m_bDrumSetHasBeenModified = false;
            }
            else
            {
                // user decided not to save the modifications on this drum
                m_drumModState = DrumSettingsState.MODIFY_DRUMS;
                m_bDrumHasBeenModified = false;
                m_ModifiedDrum = null;
                m_iSelectedMenuItem = MENU_DRUM_NAME;
            }

            // save user controller settings if they've been modified
            if (m_bControlsHaveBeenModified)
            {
                // Leaving either editing level through this prompt also saves any remapped
                // controls, as the direct exit in HandleInput does.
                if (!CDrumSetSettings.SaveControlSettings())
                {
                    m_bSaveAttempted = true;
                    m_strSaveResults = "Failed to save controller settings, storage not found for current profile (try again)";
                    m_bReloadFileData = true;
                }

                m_bControlsHaveBeenModified = false;
            }

        }

        void MessageShowMarketPlaceAccepted(object sender, EventArgs e)
        {
            try
            {
                // The sender is the message box that raised Accepted; its LastPlayerIndex picks
                // whose marketplace opens, and any exception from the cast or the call becomes an
                // OK-only notice.
                MessageBoxScreen screen = (MessageBoxScreen)sender;
                Guide.ShowMarketplace(screen.LastPlayerIndex);
            }
            catch (Exception)
            {
                MessageBoxScreen confirmMessageBox = new MessageBoxScreen(
                    "Not allowed - ensure this gamertag can purchase online content.",
                    MessageBoxScreen.ButtonTypes.BTN_OK);
                ScreenManager.AddScreen(confirmMessageBox);
            }
        }

        /// <summary>
        /// user has input a name for a new drum; the drum needs to be saved to the drum file, the current in-memory 
        /// list of drums needs to reflect the new drum, and the drum sets need to be modified
        /// to use this new drum
        /// </summary>
        /// <param name="result"></param>
        private void SaveDrumKeyboardComplete(IAsyncResult result)
        {
            // Gets the text that was entered
            string enteredText = Guide.EndShowKeyboardInput(result);
            // Set when the name held a comma, so the replace below runs only when needed.
            bool bReplacedComma = false;

            // A null result means the keyboard gave no text, and the save is dropped without a
            // message.
            if (enteredText == null)
                return;

            // Every character must exist in the screen font; the first one that does not aborts
            // the save with an error shown by Update.
            foreach (char ch in enteredText)
            {
                if (!this.ScreenManager.Font.Characters.Contains(ch))
                {
                    m_bSaveAttempted = true;
                    m_strSaveResults = "Invalid drum name - use standard characters";
                    return;
                }
                if (ch == ',')
                {
                    bReplacedComma = true;
                }

            }

            // Put a period where the comma was
            if (bReplacedComma)
            {
                // Commas become periods, so "Rock, heavy" is saved as "Rock. heavy".
                enteredText = enteredText.Replace(',', '.');
            }

            // The modified drum and the entered name go to the settings store; on success the
            // message below reads the drum's Name after this call, not enteredText.
            bool bSaveSuccess = CDrumSetSettings.SaveUserDrum(m_ModifiedDrum, enteredText);

            if (bSaveSuccess)
            {
                m_bSaveAttempted = true;
                // The saved drum replaces the current drum of its type in the working copy;
                // RemoveDrum and AddDrum work by drum type, so the kit keeps one drum per type.
                m_strSaveResults = "New drum created: " + m_ModifiedDrum.Name;
                
                // remove the system drum
                m_DrumSetCopy.RemoveDrum(m_DrumTypes[m_iSelectedDrum]);

                //
                // add the new user drum to the list of drums
                // hi-hat open shares sound cue 'hi_hat_open' with hi-hat - must test for 
                // and intercept this situation
                if (m_DrumTypes[m_iSelectedDrum] == CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_CLOSE)
                {
                    // create the hi-hat open drum from the settings of the modified drum
                    CHiHatDrum hiHatOpen = new CHiHatDrum(
                                            m_ModifiedDrum.SoundCue,
                                            Sound.SoundsEnum.hihat_open.ToString());
                    // The open hi-hat copies every setting from the modified drum, so the closed
                    // and open sounds keep the same pitch, volume and reverb, and it is this drum,
                    // not m_ModifiedDrum, that is registered and added.
                    hiHatOpen.Name = m_ModifiedDrum.Name;
                    hiHatOpen.Pitch = m_ModifiedDrum.Pitch;
                    hiHatOpen.Volume = m_ModifiedDrum.Volume;
                    hiHatOpen.Reverb = m_ModifiedDrum.Reverb;

                    CDrumSetSettings.AllDrums.Add(hiHatOpen.Name, hiHatOpen);
                    m_DrumSetCopy.AddDrum(hiHatOpen);
                }
                else
                {
                    // add the pointer to the new drum
                    CDrumSetSettings.AllDrums.Add(m_ModifiedDrum.Name, m_ModifiedDrum);
                    m_DrumSetCopy.AddDrum(m_ModifiedDrum);
                }

                // The kit is now dirty so Draw shows the save prompt, and the edit returns to drum
                // picking with the single-drum state cleared.
                m_bDrumSetHasBeenModified = true;
                m_iSelectedMenuItem = MENU_DRUM_NAME;

                m_drumModState = DrumSettingsState.MODIFY_DRUMS;
                m_bDrumHasBeenModified = false;
                m_ModifiedDrum = null;
            }
            else
            {
                m_bSaveAttempted = true;
                m_strSaveResults = "Failed to save new drum, storage not found for current profile (try again)";
                m_bReloadFileData = true;
            }
        }

        /// <summary>
        /// complete callback for new drum set name keyboard entry
        /// </summary>
        /// <param name="result"></param>
        private void SaveDrumsetKeyboardComplete(IAsyncResult result)
        {
            // Gets the text that was entered
            string enteredText = Guide.EndShowKeyboardInput(result);
            // Same checks as the drum name callback: a null result drops the save, and any
            // character missing from the font stops it with an error.
            bool bReplacedComma = false;

            // do minor check on entered value
            if (enteredText == null)
                return;

            foreach (char ch in enteredText)
            {
                if (!this.ScreenManager.Font.Characters.Contains(ch))
                {
                    m_bSaveAttempted = true;
                    m_strSaveResults = "Invalid drum set name - use standard characters";
                    return;
                }

                if (ch == ',')
                {
                    bReplacedComma = true;
                }
            }

            // Put a period where the comma was
            if (bReplacedComma)
            {
                // Commas become periods, so "Kit, two" is saved as "Kit. two".
                enteredText = enteredText.Replace(',', '.');
            }

            // On success the working copy is registered under its Name read after this call, the
            // dirty flag is cleared and the screen returns to the main menu with the copy still
            // active.
            bool bSaveSuccess=CDrumSetSettings.SaveUserDrumset(m_DrumSetCopy, enteredText);
            
            if (bSaveSuccess)
            {
                m_bSaveAttempted = true;
                m_strSaveResults = "New drumset created: " + m_DrumSetCopy.Name;

                // 
                // add the new user drum set to the list of drum sets
                CDrumSetSettings.AllDrumSets.Add(m_DrumSetCopy.Name, m_DrumSetCopy);

                m_bDrumSetHasBeenModified = false;
                m_drumModState = DrumSettingsState.MODIFY_NONE;
            }
            else
            {
                // On failure the state stays MODIFY_DRUMS with the changes kept, so the user can
                // try again after the reload Update starts.
                m_bSaveAttempted = true;
                m_strSaveResults = "Failed to save new drum set, storage not found for current profile (try again)";
                m_bReloadFileData = true;
            }
        }

        #region modify single drum - handle input
        /// <summary>
        /// setup a change in mod state to ModifySingle(screen)
        /// </summary>
        /// <param name="input"></param>
        private void ModifySingleDrumInputHandler(InputState input)
        {
            // Down and up move through the five side-menu items with wrap-around: down from
            // MENU_DRUM_BUTTON gives MENU_DRUM_NAME and up from MENU_DRUM_NAME gives
            // MENU_DRUM_BUTTON.
            if (input.MenuDown)
            {
                m_iSelectedMenuItem++;
                if (m_iSelectedMenuItem == DRUM_MENU_COUNT)
                {
                    m_iSelectedMenuItem = MENU_DRUM_NAME;
                }
            }
            if (input.MenuUp)
            {
                m_iSelectedMenuItem--;
                if (m_iSelectedMenuItem == -1)
                {
                    m_iSelectedMenuItem = MENU_DRUM_BUTTON;
                }
            }
            // Any selection move blocks the sliders for half a second, so a stick tilted while
            // moving does not also change the newly selected slider.
            if (input.MenuDown || input.MenuUp)
            {
                Sound.Play(Sound.SoundsEnum.menu_move);

                // disable the slider inputs during menu selection for a bit so the slider doesn't
                // get altered when the user is just trying to move a menu item
                m_SliderMenuActiveTime = DateTime.Now.Add(TimeSpan.FromSeconds(0.5));

                m_HelpBox.Close();
                m_HelpBox.Clear();
                // The help box sits 160 pixels right of the safe area and 40 pixels lower per
                // item, so the volume item (index 2) puts it at safe area Y plus 80.
                m_HelpBox.Position = new Vector2(GameSettings.Default.SafeArea.X + 160, GameSettings.Default.SafeArea.Y + 40 * m_iSelectedMenuItem);
                switch (m_iSelectedMenuItem)
                {
                    case MENU_DRUM_NAME:
                        m_HelpBox.AddLine("Select a new drum");
                        break;
                    case MENU_DRUM_PITCH:
                        m_HelpBox.AddLine("Move slider to update pitch");
                        break;
                    case MENU_DRUM_VOLUME:
                        m_HelpBox.AddLine("Move slider to update volume");
                        break;
                    case MENU_DRUM_REVERB:
                        m_HelpBox.AddLine("Move slider to update reverb");
                        break;
                    case MENU_DRUM_BUTTON:
                        m_HelpBox.AddLine("Assign a button to this drum (controller 1 or 2)");
                        break;
                    default:
                        m_HelpBox.Clear();
                        break;
                }

                // The new help text only shows after HELP_TIME seconds without another move;
                // Update opens it once the box is closed and this flag is set.
                m_HelpBox.IsOverHelpArea = true;
                m_ShowHelpTime = DateTime.Now.Add(TimeSpan.FromSeconds(GameSettings.HELP_TIME));
            }

            // Cancel with slider changes asks first through CancelSaveMessageAccepted; without
            // changes it drops the working drum at once and resets the side menu to its first
            // item.
            if (input.MenuCancel)
            {
                m_HelpBox.Close();
                m_HelpBox.IsOverHelpArea = false;

                if (m_bDrumHasBeenModified)
                {
                    MessageBoxScreen confirmCancelMessageBox = new MessageBoxScreen(
                        "Drum modifications will be lost, continue?");
                    confirmCancelMessageBox.Accepted += CancelSaveMessageAccepted;
                    ScreenManager.AddScreen(confirmCancelMessageBox);
                }
                else
                {
                    m_drumModState = DrumSettingsState.MODIFY_DRUMS;
                    // user decided not to save the modifications on this drum
                    m_ModifiedDrum = null;
                    m_iSelectedMenuItem = MENU_DRUM_NAME;
                    m_bDrumHasBeenModified = false;
                }
            }

            // Select acts only on the name and button items; on the slider items it just closes
            // the help box.
            if (input.MenuSelect)
            {
                m_HelpBox.Close();
                m_HelpBox.IsOverHelpArea = false;

                // display a list of available drums
                if (m_iSelectedMenuItem == MENU_DRUM_NAME)
                {
                    // if we're switching drums, reset the modified drum
                    m_ModifiedDrum = null;
                    // Picking a new drum throws away unsaved slider edits without asking, because
                    // the list replaces the drum in the working kit.
                    m_bDrumHasBeenModified = false;

                    BuildSelectedDrumList();
                }

                // button configuration screen
                if (m_iSelectedMenuItem == MENU_DRUM_BUTTON)
                {
                    // The textures are handed over on every open so the assignment screen shows
                    // the same button images as this screen.
                    m_buttonScreen.SetButtonTextures(m_ButtonTextures);
                    ScreenManager.AddScreen(m_buttonScreen);
                }
            }

            // X saves the single drum only after a slider changed it; in trial mode a purchase
            // prompt shows and the method returns before the slider code below.
            if (input.IsNewButtonPress(Buttons.X))
            {
                m_HelpBox.Close();
                m_HelpBox.IsOverHelpArea = false;

                // ask user if they want to save this one drum
                if (m_bDrumHasBeenModified)
                {
                    if (Guide.IsTrialMode)
                    {
                        MessageBoxScreen confirmMessageBox = new MessageBoxScreen(
                            "Save new drums in the full version. Purchase the full version?");
                        confirmMessageBox.Accepted += MessageShowMarketPlaceAccepted;
                        ScreenManager.AddScreen(confirmMessageBox);
                        return;
                    }

                    // The keyboard opens with the drum's current name and its type as the
                    // description; SaveDrumKeyboardComplete gets the result.
                    string currentDrumName = m_ModifiedDrum.Name;
                    Guide.BeginShowKeyboardInput(input.LastPlayerIndex,
                                        "Save New Drum",
                                        "Drum type: " + m_ModifiedDrum.DrumType.ToString(),
                                        currentDrumName,
                                        SaveDrumKeyboardComplete,
                                        null);
                }
            }

            #region pitch, volume or reverb selected; handle slider updates
            // slider updates may occur every frame, so use a refresh count to update every
            // third frame for slider updates
            m_iSliderRefreshCount++;
            // Counter modulo three: with a direction held, values change on calls 3, 6, 9 and so
            // on, about one unit per three frames.
            m_iSliderRefreshCount %= 3;

            // The three slider blocks below share the same pattern and differ only in which
            // property they change and show.
            if (m_iSelectedMenuItem == MENU_DRUM_PITCH)
            {
                // modifics are performed on the in-memory list of drums - we have to create
                // a copy of the list of drums to make the modifications on, or else all
                // drums will be modified even though only one drum has been selected

                if (m_ModifiedDrum == null)
                {
                    m_bDrumHasBeenModified = false;
                    CDrum drum = m_DrumSetCopy.GetDrum(m_DrumTypes[m_iSelectedDrum]);

                    m_ModifiedDrum = new CDrum(drum.SoundCue, drum.DrumType);
                    m_ModifiedDrum.Pitch = drum.Pitch;
                    m_ModifiedDrum.Volume = drum.Volume;
                    m_ModifiedDrum.Reverb = drum.Reverb;
                }
                // This return also skips the volume and reverb blocks, which is harmless because
                // only one slider item can be selected at a time.
                if (DateTime.Now < m_SliderMenuActiveTime)
                    return;

                // While held, the value rises by one on every third call and stops at 100: at 99
                // the check passes and the value becomes 100, then the check fails.
                if (input.IsButtonPress(Buttons.DPadRight) || input.IsButtonPress(Buttons.LeftThumbstickRight))
                {
                    m_HelpBox.Close();
                    m_HelpBox.IsOverHelpArea = false;
                    if (m_ModifiedDrum.Pitch < 100)
                    {
                        m_bModifyingSliderPositive = true;

                        // Only the frames where the counter is zero change the value and set the
                        // dirty flag, so holding right for one frame may set the direction flag
                        // without changing anything.
                        if (m_iSliderRefreshCount == 0)
                        {
                            m_bDrumHasBeenModified = true;
                            m_ModifiedDrum.Pitch += 1;
                            m_fCurrentPitch = m_ModifiedDrum.Pitch;
                        }
                    }
                }
                else if (m_bModifyingSliderPositive)
                {
                    // play audio sample for current settings
                    m_bModifyingSliderPositive = false;
                    // Releasing the direction plays the drum once with all three current settings,
                    // so the user hears the final value rather than each step.
                    Sound.Play(m_ModifiedDrum.SoundCue,
                                m_ModifiedDrum.Pitch,
                                m_ModifiedDrum.Volume,
                                m_ModifiedDrum.Reverb);
                }

                // The decrease mirrors the increase and stops at 0; a value of 1 becomes 0, and
                // the next press is ignored.
                if (input.IsButtonPress(Buttons.DPadLeft) || input.IsButtonPress(Buttons.LeftThumbstickLeft))
                {
                    m_HelpBox.Close();
                    m_HelpBox.IsOverHelpArea = false;
                    if (m_ModifiedDrum.Pitch > 0)
                    {
                        m_bModifyingSliderNegative = true;

                        if (m_iSliderRefreshCount == 0)
                        {
                            m_bDrumHasBeenModified = true;
                            m_ModifiedDrum.Pitch -= 1;
                            m_fCurrentPitch = m_ModifiedDrum.Pitch;
                        }
                    }
                }
                else if (m_bModifyingSliderNegative)
                {
                    // play audio sample for current settings
                    m_bModifyingSliderNegative = false;
                    Sound.Play(m_ModifiedDrum.SoundCue,
                                m_ModifiedDrum.Pitch,
                                m_ModifiedDrum.Volume,
                                m_ModifiedDrum.Reverb);
                }
            }


            // Volume uses the same lazy copy, half-second block, every-third-frame step, 0 to 100
            // range and release preview as the pitch slider.
            if (m_iSelectedMenuItem == MENU_DRUM_VOLUME)
            {
                // modifics are performed on the in-memory list of drums - we have to create
                // a copy of the list of drums to make the modifications on, or else all
                // drums will be modified even though only one drum has been selected

                if (m_ModifiedDrum == null)
                {
                    m_bDrumHasBeenModified = false;
                    CDrum drum = m_DrumSetCopy.GetDrum(m_DrumTypes[m_iSelectedDrum]);

                    m_ModifiedDrum = new CDrum(drum.SoundCue, drum.DrumType);
                    m_ModifiedDrum.Pitch = drum.Pitch;
                    m_ModifiedDrum.Volume = drum.Volume;
                    m_ModifiedDrum.Reverb = drum.Reverb;
                }
                if (DateTime.Now < m_SliderMenuActiveTime)
                    return;

                if (input.IsButtonPress(Buttons.DPadRight) || input.IsButtonPress(Buttons.LeftThumbstickRight))
                {
                    m_HelpBox.Close();
                    m_HelpBox.IsOverHelpArea = false;
                    if (m_ModifiedDrum.Volume < 100)
                    {
                        m_bModifyingSliderPositive = true;

                        if (m_iSliderRefreshCount == 0)
                        {
                            m_bDrumHasBeenModified = true;
                            m_ModifiedDrum.Volume += 1;
                            m_fCurrentVolume = m_ModifiedDrum.Volume;
                        }
                    }
                }
                else if (m_bModifyingSliderPositive)
                {
                    // play audio sample for current settings
                    m_bModifyingSliderPositive = false;
                    Sound.Play(m_ModifiedDrum.SoundCue,
                                m_ModifiedDrum.Pitch,
                                m_ModifiedDrum.Volume,
                                m_ModifiedDrum.Reverb);
                }

                if (input.IsButtonPress(Buttons.DPadLeft) || input.IsButtonPress(Buttons.LeftThumbstickLeft))
                {
                    m_HelpBox.Close();
                    m_HelpBox.IsOverHelpArea = false;
                    if (m_ModifiedDrum.Volume > 0)
                    {
                        m_bModifyingSliderNegative = true;

                        if (m_iSliderRefreshCount == 0)
                        {
                            m_bDrumHasBeenModified = true;
                            m_ModifiedDrum.Volume -= 1;
                            m_fCurrentVolume = m_ModifiedDrum.Volume;
                        }
                    }
                }
                else if (m_bModifyingSliderNegative)
                {
                    // play audio sample for current settings
                    m_bModifyingSliderNegative = false;
                    Sound.Play(m_ModifiedDrum.SoundCue,
                                m_ModifiedDrum.Pitch,
                                m_ModifiedDrum.Volume,
                                m_ModifiedDrum.Reverb);
                }
            }

            // Reverb follows the same pattern again; its shown value starts from the drum's own
            // reverb, not from the field's 0 default.
            if (m_iSelectedMenuItem == MENU_DRUM_REVERB)
            {
                // modifics are performed on the in-memory list of drums - we have to create
                // a copy of the list of drums to make the modifications on, or else all
                // drums will be modified even though only one drum has been selected

                if (m_ModifiedDrum == null)
                {
                    m_bDrumHasBeenModified = false;
                    CDrum drum = m_DrumSetCopy.GetDrum(m_DrumTypes[m_iSelectedDrum]);

                    m_ModifiedDrum = new CDrum(drum.SoundCue, drum.DrumType);
                    m_ModifiedDrum.Pitch = drum.Pitch;
                    m_ModifiedDrum.Volume = drum.Volume;
                    m_ModifiedDrum.Reverb = drum.Reverb;
                }
                if (DateTime.Now < m_SliderMenuActiveTime)
                    return;

                if (input.IsButtonPress(Buttons.DPadRight) || input.IsButtonPress(Buttons.LeftThumbstickRight))
                {
                    m_HelpBox.Close();
                    m_HelpBox.IsOverHelpArea = false;
                    if (m_ModifiedDrum.Reverb < 100)
                    {
                        m_bModifyingSliderPositive = true;

                        if (m_iSliderRefreshCount == 0)
                        {
                            m_bDrumHasBeenModified = true;
                            m_ModifiedDrum.Reverb += 1;
                            m_fCurrentReverb = m_ModifiedDrum.Reverb;
                        }
                    }
                }
                else if (m_bModifyingSliderPositive)
                {
                    // play audio sample for current settings
                    m_bModifyingSliderPositive = false;
                    Sound.Play(m_ModifiedDrum.SoundCue,
                                m_ModifiedDrum.Pitch,
                                m_ModifiedDrum.Volume,
                                m_ModifiedDrum.Reverb);
                }

                if (input.IsButtonPress(Buttons.DPadLeft) || input.IsButtonPress(Buttons.LeftThumbstickLeft))
                {
                    m_HelpBox.Close();
                    m_HelpBox.IsOverHelpArea = false;
                    if (m_ModifiedDrum.Reverb > 0)
                    {
                        m_bModifyingSliderNegative = true;

                        if (m_iSliderRefreshCount == 0)
                        {
                            m_bDrumHasBeenModified = true;
                            m_ModifiedDrum.Reverb -= 1;
                            m_fCurrentReverb = m_ModifiedDrum.Reverb;
                        }
                    }
                }
                else if (m_bModifyingSliderNegative)
                {
                    // play audio sample for current settings
                    m_bModifyingSliderNegative = false;
                    Sound.Play(m_ModifiedDrum.SoundCue,
                                m_ModifiedDrum.Pitch,
                                m_ModifiedDrum.Volume,
                                m_ModifiedDrum.Reverb);
                }
            }

            #endregion

        }


        /// <summary>
        /// this handler is invoked when a new button has been assigned to the current drum; 
        /// this control needs to reflect the change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void buttonScreen_Accepted(object sender, EventArgs e)
        {
            // get control to change to
            CDrumSetSettings.DrumControls latestControl = m_buttonScreen.SelectedDrumControl;

            // current control to drum assignments
            Dictionary<CDrumSetSettings.DrumControls, CDrumSetSettings.DrumTypes> controllerDrums =
                                    CDrumSetSettings.ControllerDrums;
            
            // drum we're modifying
            CDrumSetSettings.DrumTypes drum = m_DrumTypes[m_iSelectedDrum];
            
            // find out what control was used to be assigned to this drum (must be done before
            // the control assignments change to preserve original drum->control mapping)
            CDrumSetSettings.DrumControls oldControl = CDrumSetSettings.DrumControls.CNTL_EMPTY;
            // The whole map is scanned and the last control found for this drum wins; CNTL_EMPTY
            // stays when the drum has no control yet.
            foreach (KeyValuePair<CDrumSetSettings.DrumControls, CDrumSetSettings.DrumTypes> kvp in controllerDrums)
            {
                if (kvp.Value == drum)
                {
                    oldControl = kvp.Key;
                }
            }
            
            // no change to control
            if (latestControl == oldControl)
                return;

            // remove old control
            if (controllerDrums.ContainsKey(oldControl))
                controllerDrums.Remove(oldControl);
            
            // the selected button screen control is empty - just remove the drum 
            if (latestControl == CDrumSetSettings.DrumControls.CNTL_EMPTY)
            {
                // Choosing the empty control just leaves the drum without a button and marks
                // controls dirty for saving when editing ends.
                m_bControlsHaveBeenModified = true;
                return;
            }

            // there is an old control that is being replaced; move the old control to the
            // new control
            else
            {
                // When the new control already plays another drum, the two swap: for example, if
                // SNARE was on CNTL_A1 and CNTL_B1 played KICK1, CNTL_B1 now plays SNARE and
                // CNTL_A1 plays KICK1.
                if (CDrumSetSettings.ControllerDrums.ContainsKey(latestControl))
                {
                    CDrumSetSettings.DrumTypes foundDrum = CDrumSetSettings.ControllerDrums[latestControl];
                    if (foundDrum != drum)
                    {
                        // drum control has been reassigned; rewrite hi-hat pedal drum association if necessary
                        controllerDrums.Remove(latestControl);
                        controllerDrums.Add(oldControl, foundDrum);
                        if (foundDrum == CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_FOOT)
                        {
                            // The hi-hat pedal control is tracked apart from the map, so it is
                            // moved whenever the foot hi-hat drum changes buttons.
                            CDrumSetSettings.HiHatPedalControl = oldControl;
                        }
                    }
                }
                
                // drum has changed, so assign the new drum to the new control
                m_bControlsHaveBeenModified = true;
                // The selected drum takes the new control; the pedal record is updated if the drum
                // is the foot hi-hat.
                controllerDrums.Add(latestControl, drum);
                if (drum == CDrumSetSettings.DrumTypes.DRUM_TYPE_HIHAT_FOOT)
                {
                    CDrumSetSettings.HiHatPedalControl = latestControl;
                }
            }
        }
        #endregion // modify single drum - handle input

        #region drum list  (right side of screen)
        /// <summary>
        /// Builds a new list screen each time, listing every known drum of the selected drum's type
        /// and selecting the one now in the working kit.
        /// </summary>
        private void BuildSelectedDrumList()
        {
            // get a list of drums corresponding to the selected drum (e.g. "kicks") and put them in the right-hand
            // screen
            var allDrums = CDrumSetSettings.AllDrums.Values;

            m_lstDrums = new ListMenuScreen("Drums");

            string strDrumName;
            
            foreach (CDrum drum in allDrums)
            {
                // Only drums whose DrumType equals the selected type are listed, so picking the
                // snare shows only snare sounds.
                if (drum.DrumType == m_DrumTypes[m_iSelectedDrum])
                {
                    strDrumName = drum.Name;
                    // In trial mode any name without lowercase "standard" gets the full-version
                    // suffix; mnuDrumItemSelected and mnuDrumItemFocus both look for that suffix.
                    if (Guide.IsTrialMode && !strDrumName.Contains("standard"))
                    {
                        strDrumName += " (Full Version Only)";
                    }
                    m_lstDrums.AddListItem(strDrumName);
                  }
            }
            // Items are sorted before the current drum is selected so the selection is found in
            // the final order.
            m_lstDrums.Sort();

            // The list opens 200 pixels right and 50 down from the drum-name line, whose position
            // was saved by the last DrawSelectedDrumInfo call.
            m_lstDrums.SetListPosition(m_fListPositionX + 200.0f,
                                     m_fListPositionY + 50.0f);
            m_lstDrums.ListItemSelected += mnuDrumItemSelected;
            m_lstDrums.ListItemReceivedFocus += new EventHandler<EventArgs>(mnuDrumItemFocus);
            m_lstDrums.OnExit += new EventHandler<EventArgs>(mnuListDrumsExit);

            // The current drum's name gets the same trial suffix as the list items, or it would
            // not match any item.
            strDrumName = m_DrumSetCopy.GetDrum(m_DrumTypes[m_iSelectedDrum]).Name;
            if (Guide.IsTrialMode && !strDrumName.Contains("standard"))
            {
                strDrumName += " (Full Version Only)"; 
            }

            m_lstDrums.SelectedItem = strDrumName;

            ScreenManager.AddScreen(m_lstDrums);
        }

        /// <summary>
        /// user has selected a drum - added drum to drum set
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mnuDrumItemSelected(object sender, EventArgs e)
        {
            m_HelpBox.Close();
            m_HelpBox.IsOverHelpArea = false;

            string strDrumName = m_lstDrums.SelectedItem;
            // A suffixed name in trial mode is rejected with a purchase prompt, and the working
            // kit is left unchanged.
            if (strDrumName.Contains(" (Full Version Only)"))
            {
                MessageBoxScreen confirmMessageBox = new MessageBoxScreen(
                "Select all drums in the full version. Purchase the full version?");
                confirmMessageBox.Accepted += MessageShowMarketPlaceAccepted;
                ScreenManager.AddScreen(confirmMessageBox);
                return;
            }

            // remove the current drum - this drum will be added because the drum type
            // is the same
            m_DrumSetCopy.RemoveDrum(m_DrumTypes[m_iSelectedDrum]);

            // The name must be a key of AllDrums, which holds because the list was built from
            // those drums and the suffixed ones were turned away above.
            m_DrumSetCopy.AddDrum(CDrumSetSettings.AllDrums[strDrumName]);
            m_bDrumSetHasBeenModified = true;

            // The sliders switch to the new drum's stored values so the panel matches the drum
            // just put in.
            CDrum newDrum = m_DrumSetCopy.GetDrum(m_DrumTypes[m_iSelectedDrum]);
            m_fCurrentPitch = newDrum.Pitch;
            m_fCurrentVolume = newDrum.Volume;
            m_fCurrentReverb = newDrum.Reverb;
        }

        /// <summary>
        /// user has gone over an option in the drum options list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuItemFocus(object sender, EventArgs e)
        {
            // Each main entry's help shows 50 pixels above the entry with its InfoText; an entry
            // with empty text turns the help area off.
            MenuEntry entry = (MenuEntry)sender;

            // we don't want to show the screen when this screen is newly activated (when
            // it is first being created)
            m_HelpBox.Close();
            // An entry at or left of the safe area's left edge shows no help, and the box stays
            // closed.
            if (entry.Position.X <= GameSettings.Default.SafeArea.X)
                return;

            Vector2 vecPos = entry.Position;
            vecPos.Y -= 50.0f;
            m_HelpBox.Position = vecPos;
            m_HelpBox.Clear();
            if (entry.InfoText.Length > 0)
            {
                m_HelpBox.IsOverHelpArea = true;
                m_HelpBox.AddLine(entry.InfoText);
            }
            else
            {
                m_HelpBox.IsOverHelpArea = false;
            }

            m_ShowHelpTime = DateTime.Now.Add(TimeSpan.FromSeconds(GameSettings.HELP_TIME));
        }

        /// <summary>
        /// used as an audio preview for the user when going over a different drum in the
        /// list box
        /// </summary>
        private void mnuDrumItemFocus(object sender, EventArgs e)
        {
            // Each focus change resets the player and builds a new two-step loop: a delay step
            // with DelayTime 1000 followed by one hit of the focused drum.
            m_AudioPlayer.Reset();

            // The delay comes before the hit, so each focus change is followed by a pause before
            // the drum sounds.
            CDrumStep drumStep = new CDrumStep();
            drumStep.Action = CDrumStep.StepAction.STEP_DELAY;
            drumStep.DelayTime = 1000;

            m_AudioPlayer.Steps.Add(drumStep);

            drumStep = new CDrumStep();
            drumStep.Action = CDrumStep.StepAction.STEP_HIT;

            // we've added "(Full Version Only)" to the end of the display name (cosmetic); don't include that
            // when searching for the drum name--it won't be found
            drumStep.DrumName = m_lstDrums.SelectedItem.Replace(" (Full Version Only)", "");

            m_AudioPlayer.Steps.Add(drumStep);
            m_AudioPlayer.RepeatPlayback = true;

            // The third volume argument is set to 3.0 while previewing; mnuListDrumsExit puts back
            // the configured drum volume.
            Sound.SetVolumes(GameSettings.Default.SoundVolume,
                                   GameSettings.Default.MusicVolume,
                                   3.0f);

            m_AudioPlayer.Play();
        }

        /// <summary>
        /// user pressed B or otherwise wants to close out the list box item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mnuListDrumsExit(object sender, EventArgs e)
        {
            // Leaving the list stops the repeating preview and restores the three configured
            // volumes.
            m_AudioPlayer.Stop();
            Sound.SetVolumes(GameSettings.Default.SoundVolume,
                                  GameSettings.Default.MusicVolume,
                                  GameSettings.Default.DrumVolume);
        }

        #endregion

        #region controller count selection

        /// <summary>
        /// update the number of active controllers and display the change; ie, a simple toggle
        /// for these two items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuControllerCount_Selected(object sender, EventArgs e)
        {
            m_HelpBox.Close();
            m_HelpBox.IsOverHelpArea = false;
            // The count toggles only when two player indexes exist; with one or none the entry
            // does nothing at all.
            if (CDrumSetSettings.PlayerIndexes.Count == 2)
            {
                // (count % 2) + 1 toggles: 1 gives 2 and 2 gives 1.
                CDrumSetSettings.ActiveControllerCount = (CDrumSetSettings.ActiveControllerCount % 2) + 1;
                
                // force the text update
                m_mnuControllerCount.Text = "Controller Count: " + CDrumSetSettings.ActiveControllerCount.ToString();

                // inform user which controllers now play the drum set
                string strMessage = "The Drum Set is now on controller " +
                                            CDrumSetSettings.PlayerIndexes[0].ToString();
                // The message names the first player index and, when two controllers are now
                // active, the second as well.
                if (CDrumSetSettings.ActiveControllerCount == 2)
                {
                    strMessage += " and " + CDrumSetSettings.PlayerIndexes[1].ToString();
                }
                MessageBoxScreen message = new MessageBoxScreen(
                            strMessage,
                            MessageBoxScreen.ButtonTypes.BTN_OK);
                ScreenManager.AddScreen(message);
            }
        }
        #endregion

        #region drumset name selection
        void mnuDrumsetName_Selected(object sender, EventArgs e)
        {
            m_HelpBox.Close();
            m_HelpBox.IsOverHelpArea = false;
            // Lists every kit name, adding the trial suffix in trial mode to names without capital
            // "Standard", and opens the list beside the selected entry.
            m_lstDrumKits = new ListMenuScreen("Drum Kits");

            var drumSets = CDrumSetSettings.AllDrumSets.Keys;
            string strDrumset;

            foreach (string strName in drumSets)
            {
                strDrumset = strName;
                if (Guide.IsTrialMode && !strDrumset.Contains("Standard"))
                {
                    strDrumset += " (Full Version Only)";
                }
                m_lstDrumKits.AddListItem(strDrumset);
            }
            m_lstDrumKits.Sort();

            MenuEntry entry = (MenuEntry)sender;

            // The list opens LIST_OFFSET_X (300) pixels right of the selected entry, at the same
            // height.
            m_lstDrumKits.SetListPosition(entry.Position.X + LIST_OFFSET_X, entry.Position.Y);
            m_lstDrumKits.ListItemSelected += new EventHandler<EventArgs>(mnuDrumKitItemSelected);
            m_lstDrumKits.ListItemReceivedFocus += new EventHandler<EventArgs>(mnuDrumKitItemFocus);
            m_lstDrumKits.OnExit += new EventHandler<EventArgs>(mnuDrumKitExit);

            // set the selected drum kit
            m_lstDrumKits.SelectedItem = CDrumSetSettings.ActiveDrumSet.Name;

            ScreenManager.AddScreen(m_lstDrumKits);
        }

        void mnuDrumKitItemSelected(object sender, EventArgs e)
        {
            string strDrumName = m_lstDrumKits.SelectedItem;
            if (strDrumName.Contains(" (Full Version Only)"))
            {
                MessageBoxScreen confirmMessageBox = new MessageBoxScreen(
                    "Select all drum sets in the full version. Purchase the full version?");
                confirmMessageBox.Accepted += MessageShowMarketPlaceAccepted;
                ScreenManager.AddScreen(confirmMessageBox);
                return;
            }
     
            // The active kit switches as soon as a kit is chosen, and the entry's label is
            // rewritten because the text was built from the old name.
            CDrumSetSettings.ActiveDrumSet = CDrumSetSettings.AllDrumSets[strDrumName];
            
            // force the text update
            m_mnuDrumsetName.Text = "Drum Kit: " + CDrumSetSettings.ActiveDrumSet.Name;
        }

        /// <summary>
        /// plays a demonstration beat with the drum kit that currently has focus in the list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mnuDrumKitItemFocus(object sender, EventArgs e)
        {
            // The demo loop plays with 3.0 as the third volume argument; mnuDrumKitExit puts back
            // the configured drum volume.
            Sound.SetVolumes(GameSettings.Default.SoundVolume,
                                  GameSettings.Default.MusicVolume,
                                  3.0f);

            string strDrumsetName = m_lstDrumKits.SelectedItem;

            // when displaying "ultimate" kit in trial mode - it would never stop (replayed
            // after leaving list)
            if (strDrumsetName.Contains(" (Full Version Only)"))
                strDrumsetName = strDrumsetName.Replace(" (Full Version Only)", "");
            // The name is stripped of the trial suffix first, so the loop is built from a real kit
            // name.
            InitializeDrumLoop(strDrumsetName);
            m_DrumLoopPlayer.Play();
        }

        void mnuDrumKitExit(object sender, EventArgs e)
        {
            // Leaving the kit list stops the demo loop and restores the three configured volumes.
            m_DrumLoopPlayer.Stop();
            Sound.SetVolumes(GameSettings.Default.SoundVolume,
                                  GameSettings.Default.MusicVolume,
                                  GameSettings.Default.DrumVolume);
        }

        #endregion

        void mnuModifyDrumset_Selected(object sender, EventArgs e)
        {
            m_HelpBox.Close();
            m_HelpBox.IsOverHelpArea = false;
            // The current active kit is kept as the original and the working copy is built from
            // it, so discarding can make the original active again.
            m_drumModState = DrumSettingsState.MODIFY_DRUMS;

            // this is the working copy -- as soon as the user completes a change to a drum (hits B button), 
            // the copy is updated to reflect changes - this way all changes are recorded in one spot but they
            // are only saved when the user wants to save the changes
            m_DrumSetOriginal = CDrumSetSettings.ActiveDrumSet;
            m_DrumSetCopy = new CDrumSet(m_DrumSetOriginal);
        }


        /// <summary>
        /// Allows the game screen to run logic, such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Results written by the keyboard callbacks are shown here, one OK box per attempt,
            // and the flag and text are cleared so they show only once.
            if (m_bSaveAttempted)
            {
                MessageBoxScreen message = new MessageBoxScreen(m_strSaveResults,
                                                    MessageBoxScreen.ButtonTypes.BTN_OK);
                ScreenManager.AddScreen(message);
                m_bSaveAttempted = false;
                m_strSaveResults = "";
            }

            // if the xbox guide isn't visible and the file data needs to be reloaded, do it
            if (m_bReloadFileData && !Guide.IsVisible)
            {
                // Reloads the drum and control settings after a failed save, but waits until the
                // system guide is closed.
                CDrumSetSettings.Initialize();
                m_bReloadFileData = false;
            }


            // if the drums have been selected (menu is in focus), start the model rotation again
            if (m_drumModState == DrumSettingsState.MODIFY_DRUMS ||
                                    m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                // Entering an editing state while the swing runs backwards reverses it at double
                // speed for 2.5 seconds: -0.12 becomes 0.24 degrees per step.
                if (m_fYRotation < 0)
                {
                    m_fYRotation *= -2.0f;
                    m_dRotationDurationTime = gameTime.TotalGameTime.TotalMilliseconds + 2500.0;
                }
            }

            // perform 3d model rotation; reverse or stop it when the rotation time has elapsed
            TimeSpan elapsed = gameTime.TotalGameTime;
            // When the timer runs out, editing freezes the model, an idle model that was frozen
            // restarts its swing at the default speed, and an idle swinging model reverses
            // direction.
            if (elapsed.TotalMilliseconds > m_dRotationDurationTime)
            {
                if (m_drumModState == DrumSettingsState.MODIFY_DRUMS ||
                        m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
                {
                    m_fYRotation = 0.0f;
                }
                else if (m_fYRotation == 0.0f)
                {
                    // The spin was stopped for editing; the idle swing starts again.
                    m_fYRotation = Y_ROT_DEGREES;
                }
                else
                {
                    m_fYRotation *= -1.0f;
                }
                // Every expiry restarts a 10 second timer, so the idle model swings ten seconds
                // each way.
                m_dRotationDurationTime = gameTime.TotalGameTime.TotalMilliseconds + 10000.0;

            }

            // don't do this all the time - just every 10 milliseconds
            if (gameTime.TotalGameTime.Milliseconds % 10 == 0)
            {
                // Milliseconds is the 0–999 part of the total time, so a step is applied only on
                // frames whose time lands on a multiple of ten milliseconds. The rotation is
                // applied after the world translation, so the model turns about the world Y axis
                // through the origin.
                Matrix modelRotation = Matrix.CreateRotationY(MathHelper.ToRadians(m_fYRotation));
                m_WorldMatrix *= modelRotation;
            }
            m_HelpBox.Update(gameTime);

            // Help opens only after its delay, when the box is closed and a focus handler has
            // marked the help area active.
            if (DateTime.Now > m_ShowHelpTime &&
                    (m_HelpBox.State == CHelpMessage.MessageStates.MSG_CLOSED) && m_HelpBox.IsOverHelpArea)
            {
                m_HelpBox.Show();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// screen 3d model is drawn in this method, which is called by the screen manager
        /// for each screen context
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Each mesh part reuses this variable for its own BasicEffect in the model loop below.
            BasicEffect effect = null;

            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.DarkGray, 1.0f, 0);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // location for help text or drum settings
            int iHelpWidth = (viewport.Width / 3) + 60;
            // The actions board spans a third of the width plus 60 pixels and sits 20 pixels above
            // the safe area's bottom.
            int iHelpHeight = (viewport.Height / 3);
            Rectangle recInfoBoard = new Rectangle(GameSettings.Default.SafeArea.X,
                GameSettings.Default.SafeArea.Bottom-iHelpHeight-20, iHelpWidth, iHelpHeight+10);
            Vector2 vecInfoBoard = new Vector2(recInfoBoard.X + 10, recInfoBoard.Y + 2);

            byte fade;

            // In single-drum editing the background is dimmed to a fixed 150 grey; otherwise it
            // fades in with the screen transition.
            if (m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                fade = 150;
            }
            else
            {
                fade = TransitionAlpha;
            }

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(m_backgroundTexture, fullscreen, new Color(fade, fade, fade));

            // draw on-screen help
            if (m_drumModState == DrumSettingsState.MODIFY_DRUMS ||
                m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                // The board is a translucent green frame with a grey panel inset by 5 pixels on
                // each side.
                spriteBatch.Draw(m_drumInfoTexture, recInfoBoard, new Color(0, 255, 0, 50));

                recInfoBoard.X += 5;
                recInfoBoard.Y += 5;
                recInfoBoard.Width -= 10;
                recInfoBoard.Height -= 10;
                spriteBatch.Draw(m_drumInfoTexture, recInfoBoard, new Color(200, 200, 200, 200));

                spriteBatch.DrawString(ScreenManager.Font, "Actions", vecInfoBoard, TitleColor);
                vecInfoBoard.Y += 50;

                if (m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
                {
                    spriteBatch.DrawString(ScreenManager.Font, "Modify drum settings in menu above", vecInfoBoard, TitleColor,
                                               0.0f, Vector2.Zero, 0.9f, SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.DrawString(ScreenManager.Font, "Select a drum to modify on the right", vecInfoBoard, TitleColor,
                                               0.0f, Vector2.Zero, 0.9f, SpriteEffects.None, 0.0f);
                }

                vecInfoBoard.Y += 50;
                if (m_drumModState == DrumSettingsState.MODIFY_DRUMS)
                {
                    // The A select hint shows only while picking a drum; the B back hint below
                    // shows in both editing states.
                    spriteBatch.Draw(m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_A1], vecInfoBoard, null, Color.White,
                                               0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                    vecInfoBoard.X += 40;
                    spriteBatch.DrawString(ScreenManager.Font, "Select", vecInfoBoard, TitleColor,
                                               0.0f, Vector2.Zero, 0.9f, SpriteEffects.None, 0.0f);
                    vecInfoBoard.X -= 40;
                }

                vecInfoBoard.Y += 50;
                spriteBatch.Draw(m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_B1], vecInfoBoard, null, Color.White,
                                               0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                vecInfoBoard.X += 40;
                spriteBatch.DrawString(ScreenManager.Font, "Back", vecInfoBoard, TitleColor,
                                               0.0f, Vector2.Zero, 0.9f, SpriteEffects.None, 0.0f);
                vecInfoBoard.X -= 40;

                // The pulsing save hint shows only when the current level has something to save:
                // kit changes while picking, slider changes while editing one drum.
                if ((m_bDrumSetHasBeenModified && m_drumModState == DrumSettingsState.MODIFY_DRUMS) ||
                        (m_bDrumHasBeenModified && m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM))
                {
                    double time = gameTime.TotalGameTime.TotalSeconds;
                    // Sin plus one runs from 0 to 2, so the text scale swings between 0.9 and 1.04
                    // about once a second.
                    float pulsate = (float)Math.Sin(time * 6.0) + 1;
                    float scale = 0.9f + pulsate * 0.07f;
                    Vector2 origin = new Vector2(0.0f, 0.0f);
                    vecInfoBoard.Y += 50;
                    spriteBatch.Draw(m_ButtonTextures[CDrumSetSettings.DrumControls.CNTL_X1], vecInfoBoard, null, Color.White,
                                                0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                    vecInfoBoard.X += 40;
                    string strName = "";
                    if (Guide.IsTrialMode)
                    {
                        strName = " (Full Version Only)"; 
                    }
                    string strSaveMessage;
                    if (m_drumModState == DrumSettingsState.MODIFY_DRUMS)
                    {
                        strSaveMessage = "Save drum set" + strName;
                    }
                    else
                    {
                        strSaveMessage = "Save drum" + strName;
                    }
                    spriteBatch.DrawString(ScreenManager.Font, strSaveMessage, vecInfoBoard, Color.DarkBlue, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
                    vecInfoBoard.X -= 40;
                }
            }

            spriteBatch.End();


            // The sprite batch above may have changed the depth state, so the default depth test
            // is set back before drawing the 3D model.
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            // Absolute bone transforms are copied every frame so each mesh is placed by its bone
            // and then by the shared world matrix.
            m_DrumSetModel.CopyAbsoluteBoneTransformsTo(m_modelTransforms);
            foreach (ModelMesh mesh in m_DrumSetModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    effect = (BasicEffect)part.Effect;
                    effect.EnableDefaultLighting();
                    // Lighting defaults are applied first on every part each frame, so only the
                    // currently selected drum keeps the green ambient light.
                    effect.World = Matrix.Identity * m_modelTransforms[mesh.ParentBone.Index] * m_WorldMatrix;
                    effect.View = m_ViewMatrix;
                    effect.Projection = m_ProjectionMatrix;
                    if (m_iSelectedDrum >= 0 && m_iSelectedDrum < m_DrumTypes.Count)
                    {
                        if (m_drumModState == DrumSettingsState.MODIFY_DRUMS ||
                            m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
                        {
                            // A mesh is highlighted when its name equals the selected drum type's
                            // enum name, so mesh names in the model must match these names
                            // exactly.
                            if (m_DrumTypes[m_iSelectedDrum].ToString() == mesh.Name)
                            {
                                effect.AmbientLightColor = new Vector3(0.0f, 0.9f, 0.0f);
                            }
                        }
                    }
                }
                mesh.Draw();
            }

            // The menu is drawn only outside editing; during editing the button icons and the drum
            // panel take its place.
            if (m_drumModState == DrumSettingsState.MODIFY_NONE)
            {
                base.Draw(gameTime);
            }
            else
            {
                // draw button assignments for the drum set
                DrawDrumButtons();

                if (m_iSelectedDrum >= 0 && m_iSelectedDrum < m_DrumTypes.Count)
                {
                    DrawSelectedDrumInfo(m_DrumSetCopy.GetDrum(m_DrumTypes[m_iSelectedDrum]),
                                                                                    gameTime);
                }
            }

            m_HelpBox.Draw(gameTime);
        }

        private void DrawDrumButtons()
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            Texture2D controllerTexture;
            Color buttonColor = new Color(255, 255, 255, 200);
            BoundingSphere sphere;

            foreach (ModelMesh mesh in m_DrumSetModel.Meshes)
            {
                // Each mesh's bounding sphere is moved into world space with the current world
                // matrix, so the icons follow the turning model.
                mesh.BoundingSphere.Transform(ref m_WorldMatrix, out sphere);
                int controllerIndex;
                // Only meshes whose names contain DRUM_TYPE get labels; other parts of the model
                // are skipped.
                if (mesh.Name.Contains("DRUM_TYPE"))
                {
                    // get model coordinates as screen coordinates (location of box rectangle)
                    Vector3 modelCenter = viewport.Project(
                                    sphere.Center,
                                    m_ProjectionMatrix,
                                    m_ViewMatrix,
                                    Matrix.Identity);

                    // Identity is passed as the world because the sphere is already in world
                    // space; the labels start 150 pixels left and 50 above the projected centre.
                    Vector2 screenPointer = new Vector2(modelCenter.X - 150, modelCenter.Y - 50);

                    // draw pointer to currently selected drum
                    if (m_DrumTypes[m_iSelectedDrum].ToString() == mesh.Name)
                    {
                        if (m_drumModState == DrumSettingsState.MODIFY_DRUMS)
                        {
                            spriteBatch.Draw(m_pointerTexture, screenPointer, null, Color.White,
                                                    0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                        }
                    }

                    // The button icon sits 100 pixels right of the pointer position, with the
                    // controller number 30 pixels below it.
                    controllerTexture = GetButtonTexture(mesh.Name, out controllerIndex);
                    if (controllerTexture != null)
                    {
                        screenPointer.X += 100;
                        spriteBatch.Draw(controllerTexture, screenPointer, null, buttonColor,
                                                0.0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
                        screenPointer.Y += 30;
                        spriteBatch.DrawString(ScreenManager.Font, "(" + controllerIndex.ToString() + ")",
                                                        screenPointer, Color.Green);
                    }
                }
            }

            spriteBatch.End();
        }


        private Texture2D GetButtonTexture(string DrumName, out int ControllerIndex)
        {
            // Starts at 0 and is rewritten for each matching control, so the caller should read it
            // only when a texture comes back.
            ControllerIndex = 0;
            // iterate through user controls; if the control's drum is the same as this
            // mesh, display it
            foreach (KeyValuePair<CDrumSetSettings.DrumControls, CDrumSetSettings.DrumTypes> kvp in
                                                        CDrumSetSettings.ControllerDrums)
            {
                // Controls mapped to CNTL_EMPTY are skipped, and the drum is matched by its enum
                // name as a string.
                if ((kvp.Key != CDrumSetSettings.DrumControls.CNTL_EMPTY) && (kvp.Value.ToString() == DrumName))
                {
                    // The controller number comes from the control's name: CNTL_X1 gives 1 and
                    // CNTL_X2 gives 2.
                    if (kvp.Key.ToString().Contains("1"))
                    {
                        ControllerIndex = 1;
                    }
                    else
                    {
                        ControllerIndex = 2;
                    }

                    // draw a controller if it the controller is currently active
                    if (ControllerIndex <= CDrumSetSettings.ActiveControllerCount)
                    {
                        // The first matching control whose controller is active wins; with one
                        // active controller, a drum mapped only on controller 2 returns null.
                        return m_ButtonTextures[kvp.Key];
                    }

                }
            }

            return null;
        }        


        /// <summary>
        /// draw details of the selected drum - name, pitch, volume, reverb, and controller (1 or 2)
        /// </summary>
        /// <param name="drum"></param>
        private void DrawSelectedDrumInfo(CDrum drum, GameTime gameTime)
        {
            // The panel draws at half alpha while picking drums and at full alpha once a single
            // drum is being edited.
            int alpha = 127;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 size = new Vector2(viewport.Width, viewport.Height);

            // dialog size
            Vector2 vecBoardSize = new Vector2(size.X / 2.2f, size.Y / 2.8f);
            // The panel starts 5 pixels inside the safe area, its size is the viewport divided by
            // 2.2 and 2.8, and every row begins 20 pixels in.
            Vector2 vecDrumInfoBoard = new Vector2(GameSettings.Default.SafeArea.X + 5, GameSettings.Default.SafeArea.Y + 5);
            float fBeginX = vecDrumInfoBoard.X + 20;
            Vector2 vecDrumInfoLine = new Vector2(fBeginX, vecDrumInfoBoard.Y + 10);
            Texture2D buttonTexture = null;
            int iControllerIndex;
            Rectangle recInfoBoard = new Rectangle((int)vecDrumInfoBoard.X, (int)vecDrumInfoBoard.Y,
                                                        (int)vecBoardSize.X, (int)vecBoardSize.Y);
            Rectangle recSlider;
            SpriteFont font = ScreenManager.Font;
            string strInfo;

            // menu item selection quick oscillation - fade in/fade out
            double time = gameTime.TotalGameTime.TotalSeconds;
            // Same pulse as the save hint: the focused row's scale swings between 0.9 and 1.04.
            float pulsate = (float)Math.Sin(time * 6.0) + 1;
            float fontScale = 0.9f;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            if (m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                // drum is visible; faded out if menu is selected
                alpha = 255;
            }

            Color boardColor = new Color(2, 2, 2, 100); // dark board
            Color itemColor = new Color(0, 0, 0, alpha);
            Color panelColor = new Color(alpha, alpha, alpha, alpha);

            // board around settings
            spriteBatch.Draw(m_drumInfoTexture, recInfoBoard, boardColor);
            // The panel is drawn 5 pixels up and left of the dark board, so the board shows as a
            // shadow.
            recInfoBoard.X -= 5;
            recInfoBoard.Y -= 5;
            spriteBatch.Draw(m_drumInfoTexture, recInfoBoard, panelColor);
           
            // Each row turns green and pulses only when it is the selected menu item during
            // single-drum editing; otherwise it is black at scale 0.9.
            if (m_iSelectedMenuItem == MENU_DRUM_NAME && m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                itemColor = Color.Green;
                fontScale = 0.9f + pulsate * 0.07f;
            }
            else
            {
                itemColor = Color.Black;
                fontScale = 0.9f;
            }
            strInfo = "Drum Name: ";
            spriteBatch.DrawString(font, (strInfo + drum.Name), vecDrumInfoLine,
                                    itemColor, 0, Vector2.Zero, fontScale, SpriteEffects.None, 0.0f);

            // position of list that we'll create at some point
            m_fListPositionX = vecDrumInfoLine.X;
            // The drum-name line's position is saved every draw so the drum list can open beside
            // it later.
            m_fListPositionY = vecDrumInfoLine.Y;

            vecDrumInfoLine.X = fBeginX;
            vecDrumInfoLine.Y += 40;

            // pulsate item that has user focus (controller input coming from user)
            if (m_iSelectedMenuItem == MENU_DRUM_PITCH && m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                itemColor = Color.Green;
                fontScale = 0.9f + pulsate * 0.07f;
            }
            else
            {
                itemColor = Color.Black;
                fontScale = 0.9f;
            }
            strInfo = "Pitch: ";
            spriteBatch.DrawString(font, strInfo, vecDrumInfoLine,
                                    itemColor, 0, Vector2.Zero, fontScale, SpriteEffects.None, 0.0f);

            // slider background - full range
            vecDrumInfoLine.X += 160;
            recSlider = new Rectangle((int)vecDrumInfoLine.X, (int)vecDrumInfoLine.Y + 15, 
                                                    300, 25);
            spriteBatch.Draw(m_progBarTexture, recSlider, new Color(192, 192, 192, alpha));

            // current value - whole number values for pitch, volume and reverb are shown
            // as a fraction of the slider width
            float fRelativeProgress = (m_fCurrentPitch / 100.0f);
            // Slider fill width is value / 100 times 300 pixels: a pitch of 50 fills 150 pixels
            // and 100 fills the full bar.
            fRelativeProgress *= recSlider.Width;
            Rectangle recSliderProgress = new Rectangle(recSlider.X, recSlider.Y, (int)fRelativeProgress, recSlider.Height);
            spriteBatch.Draw(m_progBarTexture, recSliderProgress, null, new Color(0, 255, 0, alpha));

            vecDrumInfoLine.X += (recSlider.Width + 10);
            spriteBatch.DrawString(font, m_fCurrentPitch.ToString(), vecDrumInfoLine,
                                    itemColor, 0, Vector2.Zero, 0.9f, SpriteEffects.None, 0.0f);

            vecDrumInfoLine.X = fBeginX;
            vecDrumInfoLine.Y += 40;
            if (m_iSelectedMenuItem == MENU_DRUM_VOLUME && m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                itemColor = Color.Green;
                fontScale = 0.9f + pulsate * 0.07f;
            }
            else
            {
                itemColor = Color.Black;
                fontScale = 0.9f;
            }

            strInfo = "Volume: ";
            spriteBatch.DrawString(font, strInfo, vecDrumInfoLine,
                                    itemColor, 0, Vector2.Zero, fontScale, SpriteEffects.None, 0.0f);
            vecDrumInfoLine.X += 160;

            // draw slider box
            recSlider.X = (int)vecDrumInfoLine.X;
            recSlider.Y = (int)vecDrumInfoLine.Y + 15;
            spriteBatch.Draw(m_progBarTexture, recSlider, new Color(192,192,192, alpha));

            fRelativeProgress = (m_fCurrentVolume / 100.0f);
            fRelativeProgress *= recSlider.Width;
            recSliderProgress.X = (int)vecDrumInfoLine.X;
            recSliderProgress.Y = (int)vecDrumInfoLine.Y + 15;
            recSliderProgress.Width = (int)fRelativeProgress;
            spriteBatch.Draw(m_progBarTexture, recSliderProgress, null, new Color(0, 255, 0, alpha));

            vecDrumInfoLine.X += (recSlider.Width + 10);
            spriteBatch.DrawString(font, m_fCurrentVolume.ToString(), vecDrumInfoLine,
                                    itemColor, 0, Vector2.Zero, 0.9f, SpriteEffects.None, 0.0f);
            
            vecDrumInfoLine.X = fBeginX;
            vecDrumInfoLine.Y += 40;
            if (m_iSelectedMenuItem == MENU_DRUM_REVERB && m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                itemColor = Color.Green;
                fontScale = 0.9f + pulsate * 0.07f;
            }
            else
            {
                itemColor = Color.Black;
                fontScale = 0.9f;
            }
            strInfo = "Reverb: ";
            spriteBatch.DrawString(font, strInfo, vecDrumInfoLine,
                                    itemColor, 0, Vector2.Zero, fontScale, SpriteEffects.None, 0.0f);
            vecDrumInfoLine.X += 160.0f;
            recSlider.X = (int)vecDrumInfoLine.X;
            recSlider.Y = (int)vecDrumInfoLine.Y + 15;
            spriteBatch.Draw(m_progBarTexture, recSlider, new Color(192, 192, 192, alpha));

            fRelativeProgress = (m_fCurrentReverb / 100.0f);
            fRelativeProgress *= recSlider.Width;
            recSliderProgress.X = (int)vecDrumInfoLine.X;
            recSliderProgress.Y = (int)vecDrumInfoLine.Y + 15;
            recSliderProgress.Width = (int)fRelativeProgress;
            spriteBatch.Draw(m_progBarTexture, recSliderProgress, null, new Color(0, 255, 0, alpha));

            vecDrumInfoLine.X += (recSlider.Width + 10);
            spriteBatch.DrawString(font, m_fCurrentReverb.ToString(), vecDrumInfoLine,
                                    itemColor, 0, Vector2.Zero, 0.9f, SpriteEffects.None, 0.0f);

            // drum controller assignment - drum assigned button, e.g. X - Player 1
            vecDrumInfoLine.X = fBeginX;
            vecDrumInfoLine.Y += 50;
            if (m_iSelectedMenuItem == MENU_DRUM_BUTTON && m_drumModState == DrumSettingsState.MODIFY_SINGLE_DRUM)
            {
                itemColor = Color.Green;
                fontScale = 0.9f + pulsate * 0.07f;
            }
            else
            {
                itemColor = Color.Black;
                fontScale = 0.9f;
            }

            strInfo = "Button: ";
            spriteBatch.DrawString(font, strInfo, vecDrumInfoLine,
                                    itemColor, 0, Vector2.Zero, fontScale, SpriteEffects.None, 0.0f);
            vecDrumInfoLine.X += 130;
            // The button row uses the same lookup as the model labels, so a drum whose button is
            // on an inactive controller shows no icon.
            buttonTexture=GetButtonTexture(drum.DrumType.ToString(), out iControllerIndex);

            if (buttonTexture != null)
            {
                spriteBatch.Draw(buttonTexture, vecDrumInfoLine, null, new Color(255, 255, 255, alpha),
                                            0.0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0);
                vecDrumInfoLine.X += 110;
                spriteBatch.DrawString(font, "Controller " + iControllerIndex.ToString(), vecDrumInfoLine, itemColor, 
                    0, Vector2.Zero, 0.9f, SpriteEffects.None, 0.0f);
            }
            
            spriteBatch.End();

        }
    }
}
