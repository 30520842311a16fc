using Box2D.NetStandard.Dynamics.Bodies;
using SFML.Graphics;
using SFML.Window;
using System;
using System.Numerics;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuateRo.Tests
{
    /// <summary>
    /// One Game for the whole run, its frames stepped as Game.Run steps them and its keys sent to
    /// the handlers the window's events reach. Each test class derives from it, so every test ends
    /// with no key held, on the main menu, the music paused and the rope hanging straight.
    /// </summary>
    public abstract class Play : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        internal static readonly Game Game = new();
        internal static readonly RenderWindow Window = Get<RenderWindow>(Game, "window");
        static readonly Keyboard.Key[] keys = Enum.GetValues<Keyboard.Key>();

        static readonly IntRect hangingHandle;

        static Play()
        {
            Call(Game, "Initialize");
            hangingHandle = Rope.ropeHandleCollider;
        }

        internal static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method, Any).Invoke(target, args);
        internal static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, Any).GetValue(target);
        internal static Body Body => Game.player.playerBody;
        internal static Vector2 Pixels => Body.Position * Game.worldScale;
        internal static int SpriteRow => Game.player.animatedSprite.TextureRect.Top / Game.player.animatedSprite.TextureRect.Height;
        internal static StiffRope Rope => Map.stiffRopes[0];
        internal static Button Button(string name) => Get<Button>(Game, name);

        internal static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Call(Game, "Update", 1 / 60f);
                Call(Game, "Draw");
            }
        }

        internal static void Press(Keyboard.Key key) => Get<EventHandler<KeyEventArgs>>(Window, "KeyPressed")(Window, new KeyEventArgs(key));
        internal static void Release(Keyboard.Key key) => Get<EventHandler<KeyEventArgs>>(Window, "KeyReleased")(Window, new KeyEventArgs(key));

        /// <summary>Holds the key for that many frames, then lets it go.</summary>
        internal static void Tap(Keyboard.Key key, int frames = 1)
        {
            Press(key);
            Frames(frames);
            Release(key);
        }

        internal static void PlaceAt(float x, float y)
        {
            Body.SetTransform(new Vector2(x, y) / Game.worldScale, 0);
            Body.SetLinearVelocity(Vector2.Zero);
        }

        /// <summary>Play with the climber dropped at (x, y) and come to rest on what is below.</summary>
        internal static void StartPlaying(float x, float y = 550)
        {
            Game.m_currentGameState = GameState.Playing;
            PlaceAt(x, y);
            Frames(60);
        }

        /// <summary>
        /// On the screen on show, selects EXIT with Down and presses Enter with a spare window in
        /// Game's place, then selects back up. Tells whether the spare window was closed.
        /// </summary>
        internal static bool ExitClosesWindow()
        {
            var field = typeof(Game).GetField("window", Any);
            var spare = new RenderWindow(new VideoMode(100, 100), "spare");
            Frames(1);
            Press(Keyboard.Key.Down);
            Frames(1);
            field.SetValue(Game, spare);
            Press(Keyboard.Key.Enter);
            field.SetValue(Game, Window);
            Release(Keyboard.Key.Enter);
            Frames(1);
            Press(Keyboard.Key.Up);
            return !spare.IsOpen;
        }

        public void Dispose()
        {
            foreach (var key in keys)
                Release(key);
            // As the key that leaves a screen does, this one keeps the buttons from answering again
            // before their screen is drawn.
            Tap(Keyboard.Key.A, 0);
            Game.m_currentGameState = GameState.MainMenu;
            AssetManager.Music["music"].Pause();
            Rope.rotation = 0;
            Rope.ropeHandleCollider = hangingHandle;
        }
    }
}
