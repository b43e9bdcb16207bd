using System;
using System.Collections.Generic;
using System.Threading;
using DrumSession.Helpers;
using DrumSession.Sounds;

namespace DrumSession.DrumSet
{
    /// <summary>
    /// Specialized class to <a>play/stop</a> a collection CDrumSteps (isn't 
    /// specific to jazz rhytm).
    /// </summary>
    class CDrumAudioPlayer
    {
        #region Variables

        bool m_bRepeat; // Continue to play continously
        bool m_bRunning; // Is the beat currently playing?
        bool m_bStopRequested; // Has requested shut it down?
        Thread m_Thread; // Used for PlayBack
        List<CDrumStep> m_Steps = new List<CDrumStep>();
        float m_fPlayBackSpeedFactor = 1.0f;

        #endregion

        #region Properties

        /// <summary>
        /// Add/Remove drum steps for the playback on this.
        /// </summary>
        public List<CDrumStep> Steps
        {
            get
            {
                return m_Steps;
            }
        }

        public float PlayBackSpeedFactor
        {
            get { return m_fPlayBackSpeedFactor; }
            set { m_fPlayBackSpeedFactor = value; }
        }

        /// <summary>
        /// Boolean value to continue this audio drum beat.
        /// </summary>
        public bool RepeatPlayback
        {
            get
            {
                return m_bRepeat;
            }
            set
            {
                m_bRepeat = value;
            }
        }

        /// <summary>
        /// Is this currently playing.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return m_bRunning;
            }
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Play drum beat.
        /// </summary>
        public void Play()
        {
            // The running flag is set before the thread starts, so a second call cannot start
            // another thread.
            if (!m_bRunning)
            {
                m_bRunning = true;
                m_Thread = new Thread(this.PlayBack);
                // Background thread, so it does not keep the process alive on exit.
                m_Thread.IsBackground = true;
                m_Thread.Start();
            }
        }

        /// <summary>
        /// Stop currently playing drum beat.
        /// </summary>
        public void Stop()
        {
            if (m_bRunning)
            {
                // This is only a request, read before each step and every 50 ms during silence.
                // When not running nothing is set, so a stale request cannot cut short the next
                // Play.
                m_bStopRequested = true;
            }
        }

        /// <summary>
        /// Stops current drum beats and empties steps collection.
        /// </summary>
        public void Reset()
        {
            if (null != m_Thread)
            {
                Stop();
                // Waits for the playback thread to end, so the steps are never cleared while it
                // walks them.
                m_Thread.Join();
            }

            m_Steps.Clear();
        }


        #endregion


        #region Private methods

        /// <summary>
        /// Thread method to play drum steps.
        /// </summary>
        private void PlayBack()
        {
            int i = 0;
            do
            {
                foreach (CDrumStep drumStep in m_Steps)
                {
                    // Request to get out
                    if (m_bStopRequested)
                    {
                        // This break only leaves the foreach; the outer loop checks the same flag.
                        break;
                    }

                    if (CDrumStep.StepAction.STEP_DELAY == drumStep.Action)
                    {
                        // Silence sleeps in 50 ms slices, so the delay rounds up to a multiple of
                        // 50. For example, a DelayTime of 120 waits 150 ms, and 0 still waits 50.
                        i = 0;
                        do
                        {
                            Thread.Sleep(50);
                            i += 50;
                            if (i >= drumStep.DelayTime)
                            {
                                break;
                            }
                        } while (!m_bStopRequested);
                    }
                    else
                    {
                        // Drum steps play immediately with no wait, so all timing comes from
                        // silence steps.
                        CDrum drum = CDrumSetSettings.AllDrums[drumStep.DrumName];
                        Sound.Play(drum.SoundCue, drum.Pitch, drum.Volume, drum.Reverb);
                    }
                }
            } while (!m_bStopRequested && m_bRepeat);

            // The request is cleared before running drops to false, so the next Play starts
            // without a pending stop.
            m_bStopRequested = false;
            m_bRunning = false;
        }   

        #endregion
    }
}
