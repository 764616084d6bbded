using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Draterio.Xna.Framework;
using FastBall2_XBox360;
using FastBall2_XBox360.Stubs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FastBall2.Tests
{
    /// <summary>
    /// The one FastBall2 of the test process, run on a thread of its own (MonoGame allows one Game
    /// per process), driven by steps that a GameComponent runs on the game's thread each frame.
    /// </summary>
    public class GameFixture : IDisposable
    {
        /// <summary>
        /// A folder per process id keeps concurrent test runs apart, and Dispose deletes it.
        /// </summary>
        public static readonly string UserDataFolder = Path.Combine(Path.GetTempPath(), "FastBall2.Tests." + Environment.ProcessId);

        /// <summary>
        /// Where player one's settings are saved.
        /// </summary>
        public static readonly string SaveFile = Path.Combine(UserDataFolder, "EasyStorage", "PlayerOne", "FastBall2Container", "Settings.sav");

        private readonly BlockingCollection<Step> MySteps = new BlockingCollection<Step>();
        private readonly Thread MyThread;
        private readonly TaskCompletionSource<bool> MyStarted = new TaskCompletionSource<bool>();
        private VirtualGamePad MyPad;

        public FastBall2_XBox360.FastBall2 Game { get; private set; }

        public GameFixture()
        {
            // Set before the game is created, so its user data, SaveFile included, lands under
            // UserDataFolder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", UserDataFolder);
            MyThread = new Thread(() =>
            {
                try
                {
                    Game = new FastBall2_XBox360.FastBall2();
                    Game.Components.Add(new Driver(Game, this));
                    Game.Run();
                }
                catch (Exception e)
                {
                    // Lets the constructor fail at once with the game's error instead of waiting
                    // out the 60 s.
                    MyStarted.TrySetException(e);
                }
            });
            MyThread.Start();
            // Completed by the Driver's first Update, after the virtual pad is attached.
            if (!MyStarted.Task.Wait(TimeSpan.FromSeconds(60)))
            {
                throw new TimeoutException("The game did not start.");
            }
            // the virtual game pad connects once the run loop has polled SDL's events
            Until(() => GamePad.GetState(PlayerIndex.One).IsConnected);
        }

        /// <summary>
        /// Runs the function on the game's thread, between two frames, and returns its result.
        /// </summary>
        public T On<T>(Func<T> function)
        {
            T result = default(T);
            // The condition returns true, so the function runs once, unless the step times out
            // first.
            Until(() => { result = function(); return true; });
            return result;
        }

        public void On(System.Action action)
        {
            Until(() => { action(); return true; });
        }

        /// <summary>
        /// Waits until the condition, checked on the game's thread each frame, holds.
        /// </summary>
        public void Until(Func<bool> condition, double seconds = 20)
        {
            Step step = new Step(condition);
            MySteps.Add(step);
            // On a timeout, Cancelled makes the Driver finish the step without running it.
            // Otherwise the steps queued behind it would wait forever.
            if (!step.Done.Task.Wait(TimeSpan.FromSeconds(seconds)))
            {
                step.Cancelled = true;
                throw new TimeoutException("The game never reached the awaited state.");
            }
            step.Done.Task.GetAwaiter().GetResult();
        }

        public void Frames(int count)
        {
            // The count drops at each frame's check. Frames(3) returns on the third frame after
            // the step is taken, and Frames(1) on the first.
            Until(() => --count <= 0);
        }

        /// <summary>
        /// Holds the buttons (and the left stick) down for a few frames, then lets go.
        /// </summary>
        public void Press(Buttons buttons, Vector2 leftStick = default(Vector2))
        {
            Hold(buttons, leftStick);
            Frames(3);
            Hold(0, Vector2.Zero);
        }

        /// <summary>
        /// Holds the buttons (and the left stick) down, the others up, from the frame the game sees them.
        /// </summary>
        public void Hold(Buttons buttons, Vector2 leftStick = default(Vector2))
        {
            // Set runs on the game thread. The wait then compares only PadButtons and the left
            // stick with what MonoGame reports.
            On(() => MyPad.Set(buttons, leftStick));
            Until(() =>
            {
                GamePadState state = GamePad.GetState(PlayerIndex.One);
                return state.ThumbSticks.Left == leftStick && Array.TrueForAll(PadButtons, button => state.IsButtonDown(button) == ((buttons & button) != 0));
            });
            Frames(1);
        }

        /// <summary>
        /// Presses A on the menu's start screen and lets go a few frames after the main menu is in,
        /// as a player's press lasts: the menu manager sees A held before the release it ignores.
        /// </summary>
        public void PressStart()
        {
            Hold(Buttons.A);
            // Reads the scene's private IsWaitingForSaveDevice by name, so renaming that field
            // makes SceneField throw.
            Until(() => Director.CurrentScene is MenuScene && !SceneField<bool>("IsWaitingForSaveDevice"));
            Frames(3);
            Hold(0);
        }

        /// <summary>
        /// The buttons Hold checks. BigButton, the stick clicks and the shoulders are never
        /// compared.
        /// </summary>
        private static readonly Buttons[] PadButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.Start,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        /// <summary>
        /// Reads a private field of one of the game's objects.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            // GetField finds neither a renamed field nor a private field of a base class. It then
            // returns null, and GetValue throws NullReferenceException. A wrong T throws
            // InvalidCastException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Reads a private field of the current scene.
        /// </summary>
        public static T SceneField<T>(string name)
        {
            return Field<T>(Director.CurrentScene, name);
        }

        public void Dispose()
        {
            if (Game != null)
            {
                // Exit runs as a step on the game thread. Join gives up after 20 s rather than
                // hang the run.
                MySteps.Add(new Step(() => { Game.Exit(); return true; }));
                MyThread.Join(TimeSpan.FromSeconds(20));
            }
            if (Directory.Exists(UserDataFolder))
            {
                // Removes every save the tests wrote.
                Directory.Delete(UserDataFolder, true);
            }
        }

        private class Step
        {
            public readonly Func<bool> Condition;
            /// <summary>
            /// Continuations of Done run off the game thread, not inline inside TrySetResult during
            /// Update.
            /// </summary>
            public readonly TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            /// <summary>
            /// Set by the test thread and read by the game thread.
            /// </summary>
            public volatile bool Cancelled;

            public Step(Func<bool> condition)
            {
                Condition = condition;
            }
        }

        private class Driver : GameComponent
        {
            private readonly GameFixture MyFixture;
            private Step MyCurrent;

            public Driver(Microsoft.Xna.Framework.Game game, GameFixture fixture)
                : base(game)
            {
                MyFixture = fixture;
            }

            public override void Update(GameTime gameTime)
            {
                // The pad is made on the first Update, once SDL runs, and only then is the start
                // signalled.
                if (MyFixture.MyPad == null)
                {
                    MyFixture.MyPad = new VirtualGamePad();
                    MyFixture.MyStarted.TrySetResult(true);
                }
                // Steps run in queue order. One whose condition is false stays current and is
                // checked again next frame, holding back the rest, while several true steps can
                // finish in one frame.
                while (MyCurrent != null || MyFixture.MySteps.TryTake(out MyCurrent))
                {
                    try
                    {
                        if (!MyCurrent.Cancelled && !MyCurrent.Condition())
                        {
                            return;
                        }
                        MyCurrent.Done.TrySetResult(true);
                    }
                    catch (Exception e)
                    {
                        // An exception completes the step with that exception, and the next step
                        // goes on.
                        MyCurrent.Done.TrySetException(e);
                    }
                    MyCurrent = null;
                }
            }
        }
    }

    /// <summary>
    /// Every class marked [Collection("Game")] shares one GameFixture, created once and disposed
    /// after the last of them.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
