using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XNA_First_Game.Tests
{
    /// <summary>
    /// One real Game1, as Program starts it, run a frame at a time: Game1 keeps its state in
    /// private fields, read and set here by reflection, and keys are given through MonoGame's
    /// keyboard state. Every frame is one Update and one Draw, and the last drawn frame is kept.
    /// </summary>
    sealed class Play
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly FieldInfo heldKeys = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly BlockingCollection<Action> gameThreadWork = new BlockingCollection<Action>();

        static Play()
        {
            // GL and MonoGame's graphics belong to the thread that first used them, so every
            // game of the run lives on this one thread.
            new Thread(() => { foreach (var work in gameThreadWork.GetConsumingEnumerable()) work(); }) { IsBackground = true }.Start();
            // The virtual game pad below goes to the very SDL library that MonoGame loaded.
            var sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            NativeLibrary.SetDllImportResolver(typeof(Play).Assembly, (name, assembly, path) => sdl);
        }

        /// <summary>Runs a test's body on the game thread and gives back what it threw.</summary>
        public static void OnGameThread(Action body)
        {
            ExceptionDispatchInfo thrown = null;
            using (var done = new ManualResetEventSlim())
            {
                gameThreadWork.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { thrown = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            thrown?.Throw();
        }

        // MonoGame starts its sound system once a process and disposing a game shuts it, so the
        // games are never disposed, nor left to the finalizer that would dispose them.
        static readonly List<Game1> keptGames = new List<Game1>();
        public readonly Game1 Game = new Game1 { IsFixedTimeStep = false, InactiveSleepTime = TimeSpan.Zero };
        readonly Color[] frame = new Color[800 * 600];

        /// <summary>
        /// Starts the game and runs two frames with no key: the first is drawn while the window
        /// still has its former size, the second at 800x600.
        /// </summary>
        public Play()
        {
            keptGames.Add(Game);
            Game.Components.Add(new FrameGrab(this));
            Game.RunOneFrame();
            Game.RunOneFrame();
        }

        /// <summary>A game whose ball Space has launched, one frame ago.</summary>
        public static Play Launched()
        {
            var play = new Play();
            play.Frames(1, Keys.Space);
            return play;
        }

        public void Frames(int count, params Keys[] keys)
        {
            var held = (List<Keys>)heldKeys.GetValue(null);
            held.Clear();
            held.AddRange(keys);
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
            held.Clear();
        }

        // SDL's virtual joystick (type 1 is a game controller; its button 4 is Back).
        [DllImport("SDL2")]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("SDL2")]
        static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("SDL2")]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("SDL2")]
        static extern void SDL_JoystickUpdate();

        static int virtualPad = -1;

        /// <summary>Presses or releases Back on a virtual game pad, plugged in the first time.</summary>
        public static void GamePadBack(bool pressed)
        {
            if (virtualPad < 0)
            {
                virtualPad = SDL_JoystickAttachVirtual(1, 6, 15, 0);
                typeof(GamePad).GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { virtualPad });
            }
            SDL_JoystickSetVirtualButton(SDL_JoystickOpen(virtualPad), 4, (byte)(pressed ? 1 : 0));
            SDL_JoystickUpdate();
        }

        /// <summary>Whether the game has asked its platform to end the run loop.</summary>
        public bool Exiting
        {
            get
            {
                var platform = typeof(Game).GetField("Platform", Private).GetValue(Game);
                return (int)platform.GetType().GetField("_isExiting", Private).GetValue(platform) > 0;
            }
        }

        public T Get<T>(string field) => (T)typeof(Game1).GetField(field, Private).GetValue(Game);

        public void Set(string field, object value) => typeof(Game1).GetField(field, Private).SetValue(Game, value);

        public List<TextureObject> Blocks => Get<List<TextureObject>>("blockList");

        public Color Pixel(int x, int y) => frame[y * 800 + x];

        /// <summary>Drawn by Game1's base.Draw, after its sprites: keeps the frame before it is shown.</summary>
        sealed class FrameGrab : DrawableGameComponent
        {
            readonly Play play;

            public FrameGrab(Play play) : base(play.Game) { this.play = play; }

            public override void Draw(GameTime gameTime) => GraphicsDevice.GetBackBufferData(play.frame);
        }
    }
}
