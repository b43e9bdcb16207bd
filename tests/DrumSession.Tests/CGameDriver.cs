using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DrumSession.Tests
{
    /// <summary>
    /// Runs DrumSessionGame as the program does, with a component of the test's that plays a
    /// script inside the game loop and then exits. A script yields null to wait a frame, an int
    /// to wait that many frames, a Func&lt;bool&gt; to wait until it holds, or a nested script.
    /// A frame is one drawn frame: the input is read once for it, however many updates it has.
    /// </summary>
    class CGameDriver : DrawableGameComponent
    {
        const double TIMEOUT_SECONDS = 90;

        Stack<IEnumerator> m_Scripts = new Stack<IEnumerator>();
        Func<bool> m_WaitCondition;
        int m_iWaitFrames;
        DateTime m_Deadline = DateTime.Now.AddSeconds(TIMEOUT_SECONDS);
        bool m_bFinished;
        bool m_bExitExpected;
        int m_iFrames;
        int m_iHandledFrame = -1;
        string m_strArgument;

        CGameDriver(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// The game's screen manager.
        /// </summary>
        public ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().First(); }
        }

        /// <summary>
        /// The topmost screen.
        /// </summary>
        public GameScreen Top
        {
            get { return Screens.GetScreens().Last(); }
        }

        /// <summary>
        /// The argument given to Run, for scripts that take one.
        /// </summary>
        public string Argument
        {
            get { return m_strArgument; }
        }

        /// <summary>
        /// Runs the script in a game of its own, in a new process (MonoGame runs one game per
        /// process), with the player's storage in a new empty folder; fails with what the
        /// process wrote when the script fails.
        /// </summary>
        public static void Run(Func<CGameDriver, IEnumerable> script, string argument = "")
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "DrumSession.Tests"));
            startInfo.ArgumentList.Add(script.Method.DeclaringType.FullName);
            startInfo.ArgumentList.Add(script.Method.Name);
            startInfo.ArgumentList.Add(argument);
            startInfo.Environment["XDG_DATA_HOME"] = Path.Combine(Path.GetTempPath(), "DrumSessionTests", Guid.NewGuid().ToString());
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            using (Process process = Process.Start(startInfo))
            {
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                Task<string> error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit((int)(TIMEOUT_SECONDS * 1000) + 30000))
                {
                    process.Kill();
                }
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, script.Method.Name + " failed:\n" + output.Result + error.Result);
            }
        }

        /// <summary>
        /// The test process's entry point for a game run: the script's type, method and
        /// argument. DrumSessionGame runs as Program.Main runs it, with the driver added.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                MethodInfo method = typeof(CGameDriver).Assembly.GetType(args[0]).GetMethod(args[1],
                    BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                // The game is not disposed: that would shut the sound down under a drum loop
                // still playing on its own thread, and the process ends next anyway.
                DrumSessionGame game = new DrumSessionGame();
                CGameDriver driver = new CGameDriver(game);
                driver.m_strArgument = args[2];
                driver.m_Scripts.Push(((IEnumerable)method.Invoke(null, new object[] { driver })).GetEnumerator());
                driver.m_Scripts.Push(Connect());
                game.Components.Add(driver);
                game.Run();
                if (!driver.m_bFinished && !driver.m_bExitExpected)
                {
                    throw new InvalidOperationException("The game ended before the script did");
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return 1;
            }
        }

        static IEnumerator Connect()
        {
            CVirtualPad.Attach();
            yield return (Func<bool>)(() => GamePad.GetState(PlayerIndex.One).IsConnected);
        }

        /// <summary>
        /// A press of a button for one frame, then two frames released. The game may update
        /// several times in a frame; a longer hold could count as the menus' held scrolling.
        /// </summary>
        public IEnumerable Press(Buttons button)
        {
            CVirtualPad.Set(button, true);
            yield return null;
            CVirtualPad.Set(button, false);
            yield return 2;
        }

        /// <summary>
        /// Yielded by a script whose next step makes the game exit.
        /// </summary>
        public IEnumerable ExpectExit()
        {
            m_bExitExpected = true;
            yield break;
        }

        /// <summary>
        /// A private or protected field of one of the game's objects.
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// The cues that the sound engine is playing now.
        /// </summary>
        public static List<Cue> PlayingCues()
        {
            List<Cue> cues = Field<List<Cue>>(DrumSession.Sounds.Sound.audioEngine, "ActiveCues");
            lock (Field<object>(DrumSession.Sounds.Sound.audioEngine, "UpdateLock"))
            {
                return cues.Where(cue => cue.IsPlaying).ToList();
            }
        }

        /// <summary>
        /// Waits until the topmost screen is of that type and fully on.
        /// </summary>
        public Func<bool> OnTop<T>() where T : GameScreen
        {
            return () => Top is T && Top.ScreenState == ScreenState.Active;
        }

        public override void Draw(GameTime gameTime)
        {
            m_iFrames++;
        }

        public override void Update(GameTime gameTime)
        {
            if (m_iHandledFrame == m_iFrames)
            {
                return;
            }
            m_iHandledFrame = m_iFrames;

            if (DateTime.Now > m_Deadline)
            {
                throw new TimeoutException("The script did not finish in time; waiting with " + Top.GetType().Name + " on top");
            }

            if (m_iWaitFrames > 0)
            {
                m_iWaitFrames--;
                return;
            }

            if (m_WaitCondition != null)
            {
                if (!m_WaitCondition())
                {
                    return;
                }
                m_WaitCondition = null;
            }

            while (m_Scripts.Count > 0)
            {
                IEnumerator script = m_Scripts.Peek();
                if (!script.MoveNext())
                {
                    m_Scripts.Pop();
                    continue;
                }

                object step = script.Current;
                if (step is IEnumerable)
                {
                    m_Scripts.Push(((IEnumerable)step).GetEnumerator());
                    continue;
                }
                if (step is int)
                {
                    m_iWaitFrames = (int)step;
                }
                else if (step is Func<bool>)
                {
                    m_WaitCondition = (Func<bool>)step;
                }
                return;
            }

            m_bFinished = true;
            Game.Exit();
        }
    }
}
