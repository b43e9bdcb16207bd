using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace DrumSession.Tests
{
    /// <summary>
    /// A game controller for the tests: SDL's virtual game controller, in the SDL2 that MonoGame
    /// loads, which MonoGame sees as a connected pad while the game loop runs.
    /// </summary>
    static class CVirtualPad
    {
        const string SDL = "libSDL2-2.0.so.0";
        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        static IntPtr m_Joystick = IntPtr.Zero;

        /// <summary>
        /// Plugs the controller in; MonoGame picks it up at its next event poll.
        /// </summary>
        public static void Attach()
        {
            int iDeviceIndex = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, 15, 0);
            m_Joystick = SDL_JoystickOpen(iDeviceIndex);
            if (m_Joystick == IntPtr.Zero)
            {
                throw new InvalidOperationException("SDL virtual controller could not be opened");
            }
        }

        /// <summary>
        /// Holds (true) or releases (false) a button; SDL's game controller button numbers.
        /// </summary>
        public static void Set(Buttons button, bool bDown)
        {
            SDL_JoystickSetVirtualButton(m_Joystick, ButtonIndex(button), (byte)(bDown ? 1 : 0));
        }

        static int ButtonIndex(Buttons button)
        {
            switch (button)
            {
                case Buttons.A: return 0;
                case Buttons.B: return 1;
                case Buttons.X: return 2;
                case Buttons.Y: return 3;
                case Buttons.Back: return 4;
                case Buttons.Start: return 6;
                case Buttons.LeftStick: return 7;
                case Buttons.RightStick: return 8;
                case Buttons.LeftShoulder: return 9;
                case Buttons.RightShoulder: return 10;
                case Buttons.DPadUp: return 11;
                case Buttons.DPadDown: return 12;
                case Buttons.DPadLeft: return 13;
                case Buttons.DPadRight: return 14;
            }
            throw new ArgumentException("No virtual button for " + button);
        }
    }
}
