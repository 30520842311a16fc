// Stand-in for SFML.Net 2.5, which NuGet here does not serve: the members the game calls, bound
// with DllImport to Debian's CSFML 2.5 (libcsfml-*.so.2.5), so the game draws in a real window,
// reads real key events and plays real sound. Sprite, Text and RectangleShape keep their state in
// managed fields and set it on one shared native object when drawn, so a Sprite made every frame
// leaks nothing native.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using SFML.Audio;
using SFML.Graphics;
using SFML.System;
using SFML.Window;

namespace SFML
{
    internal static class CSFML
    {
        const string Graphics = "libcsfml-graphics.so.2.5", Audio = "libcsfml-audio.so.2.5";

        internal static byte[] Utf32(string text) => Encoding.UTF32.GetBytes(text + "\0");
        /// <summary>
        /// A failed load throws IOException here; SFML.Net throws its own LoadingFailedException
        /// instead.
        /// </summary>
        internal static IntPtr Loaded(IntPtr handle, string file) => handle != IntPtr.Zero ? handle : throw new IOException("Failed to load " + file);

        [DllImport(Graphics)] internal static extern IntPtr sfRenderWindow_createUnicode(VideoMode mode, byte[] title, uint style, IntPtr settings);
        [DllImport(Graphics)] internal static extern bool sfRenderWindow_isOpen(IntPtr window);
        [DllImport(Graphics)] internal static extern void sfRenderWindow_close(IntPtr window);
        [DllImport(Graphics)] internal static extern bool sfRenderWindow_pollEvent(IntPtr window, out Event e);
        [DllImport(Graphics)] internal static extern Vector2u sfRenderWindow_getSize(IntPtr window);
        [DllImport(Graphics)] internal static extern void sfRenderWindow_setMouseCursorVisible(IntPtr window, bool show);
        [DllImport(Graphics)] internal static extern void sfRenderWindow_setFramerateLimit(IntPtr window, uint limit);
        [DllImport(Graphics)] internal static extern void sfRenderWindow_clear(IntPtr window, Color color);
        [DllImport(Graphics)] internal static extern void sfRenderWindow_setView(IntPtr window, IntPtr view);
        [DllImport(Graphics)] internal static extern void sfRenderWindow_display(IntPtr window);
        [DllImport(Graphics)] internal static extern void sfRenderWindow_drawSprite(IntPtr window, IntPtr sprite, IntPtr states);
        [DllImport(Graphics)] internal static extern void sfRenderWindow_drawText(IntPtr window, IntPtr text, IntPtr states);
        [DllImport(Graphics)] internal static extern void sfRenderWindow_drawRectangleShape(IntPtr window, IntPtr shape, IntPtr states);
        [DllImport(Graphics)] internal static extern IntPtr sfView_create();
        [DllImport(Graphics)] internal static extern void sfView_setCenter(IntPtr view, Vector2f center);
        [DllImport(Graphics)] internal static extern void sfView_setSize(IntPtr view, Vector2f size);
        [DllImport(Graphics)] internal static extern IntPtr sfTexture_createFromFile(string file, IntPtr area);
        [DllImport(Graphics)] internal static extern Vector2u sfTexture_getSize(IntPtr texture);
        [DllImport(Graphics)] internal static extern IntPtr sfFont_createFromFile(string file);
        [DllImport(Graphics)] internal static extern IntPtr sfSprite_create();
        [DllImport(Graphics)] internal static extern void sfSprite_setTexture(IntPtr sprite, IntPtr texture, bool resetRect);
        [DllImport(Graphics)] internal static extern void sfSprite_setTextureRect(IntPtr sprite, IntRect rect);
        [DllImport(Graphics)] internal static extern FloatRect sfSprite_getGlobalBounds(IntPtr sprite);
        [DllImport(Graphics)] internal static extern void sfSprite_setPosition(IntPtr sprite, Vector2f position);
        [DllImport(Graphics)] internal static extern void sfSprite_setRotation(IntPtr sprite, float angle);
        [DllImport(Graphics)] internal static extern void sfSprite_setScale(IntPtr sprite, Vector2f scale);
        [DllImport(Graphics)] internal static extern void sfSprite_setOrigin(IntPtr sprite, Vector2f origin);
        [DllImport(Graphics)] internal static extern IntPtr sfText_create();
        [DllImport(Graphics)] internal static extern void sfText_setUnicodeString(IntPtr text, byte[] value);
        [DllImport(Graphics)] internal static extern void sfText_setFont(IntPtr text, IntPtr font);
        [DllImport(Graphics)] internal static extern void sfText_setCharacterSize(IntPtr text, uint size);
        [DllImport(Graphics)] internal static extern void sfText_setFillColor(IntPtr text, Color color);
        [DllImport(Graphics)] internal static extern FloatRect sfText_getLocalBounds(IntPtr text);
        [DllImport(Graphics)] internal static extern void sfText_setPosition(IntPtr text, Vector2f position);
        [DllImport(Graphics)] internal static extern void sfText_setRotation(IntPtr text, float angle);
        [DllImport(Graphics)] internal static extern void sfText_setScale(IntPtr text, Vector2f scale);
        [DllImport(Graphics)] internal static extern void sfText_setOrigin(IntPtr text, Vector2f origin);
        [DllImport(Graphics)] internal static extern IntPtr sfRectangleShape_create();
        [DllImport(Graphics)] internal static extern void sfRectangleShape_setSize(IntPtr shape, Vector2f size);
        [DllImport(Graphics)] internal static extern void sfRectangleShape_setFillColor(IntPtr shape, Color color);
        [DllImport(Graphics)] internal static extern void sfRectangleShape_setPosition(IntPtr shape, Vector2f position);
        [DllImport(Graphics)] internal static extern void sfRectangleShape_setRotation(IntPtr shape, float angle);
        [DllImport(Graphics)] internal static extern void sfRectangleShape_setScale(IntPtr shape, Vector2f scale);
        [DllImport(Graphics)] internal static extern void sfRectangleShape_setOrigin(IntPtr shape, Vector2f origin);
        [DllImport(Audio)] internal static extern IntPtr sfMusic_createFromFile(string file);
        [DllImport(Audio)] internal static extern void sfMusic_play(IntPtr music);
        [DllImport(Audio)] internal static extern void sfMusic_pause(IntPtr music);
        [DllImport(Audio)] internal static extern void sfMusic_setLoop(IntPtr music, bool loop);
        [DllImport(Audio)] internal static extern bool sfMusic_getLoop(IntPtr music);
        [DllImport(Audio)] internal static extern SoundStatus sfMusic_getStatus(IntPtr music);
        [DllImport(Audio)] internal static extern long sfMusic_getPlayingOffset(IntPtr music);
        [DllImport(Audio)] internal static extern IntPtr sfSoundBuffer_createFromFile(string file);
        [DllImport(Audio)] internal static extern IntPtr sfSound_create();
        [DllImport(Audio)] internal static extern void sfSound_setBuffer(IntPtr sound, IntPtr buffer);
        [DllImport(Audio)] internal static extern void sfSound_play(IntPtr sound);
        [DllImport(Audio)] internal static extern SoundStatus sfSound_getStatus(IntPtr sound);
    }

    /// <summary>CSFML's sfEvent union: its type, and the key code where it is a key event.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct Event
    {
        public int Type;
        public Keyboard.Key Code;
    }
}

namespace SFML.System
{
    public struct Vector2f
    {
        public float X;
        public float Y;
        public Vector2f(float x, float y) { X = x; Y = y; }
        public static Vector2f operator +(Vector2f a, Vector2f b) => new(a.X + b.X, a.Y + b.Y);
        public static Vector2f operator -(Vector2f a, Vector2f b) => new(a.X - b.X, a.Y - b.Y);
        public static explicit operator Vector2i(Vector2f v) => new((int)v.X, (int)v.Y);
    }

    public struct Vector2i
    {
        public int X;
        public int Y;
        public Vector2i(int x, int y) { X = x; Y = y; }
    }

    public struct Vector2u
    {
        public uint X;
        public uint Y;
        public static explicit operator Vector2f(Vector2u v) => new(v.X, v.Y);
    }

    public struct Time
    {
        /// <summary>
        /// Time keeps float seconds and offers only AsSeconds; SFML.Net's Time holds whole
        /// microseconds and also offers AsMilliseconds and AsMicroseconds.
        /// </summary>
        private readonly float seconds;
        internal Time(float seconds) { this.seconds = seconds; }
        public float AsSeconds() => seconds;
    }

    /// <summary>
    /// Only Restart exists here; SFML.Net's Clock also has ElapsedTime, which reads the time
    /// without restarting.
    /// </summary>
    public class Clock
    {
        private readonly Stopwatch watch = Stopwatch.StartNew();
        public Time Restart()
        {
            var elapsed = new Time((float)watch.Elapsed.TotalSeconds);
            watch.Restart();
            return elapsed;
        }
    }
}

namespace SFML.Window
{
    public struct VideoMode
    {
        public uint Width;
        public uint Height;
        public uint BitsPerPixel;
        public VideoMode(uint width, uint height) { Width = width; Height = height; BitsPerPixel = 32; }
    }

    /// <summary>
    /// Only the keys listed are named here; SFML.Net's Key names every key, while a code not listed
    /// still arrives here as an unnamed Key value.
    /// </summary>
    public static class Keyboard
    {
        /// <summary>CSFML's sfKeyCode numbers.</summary>
        public enum Key { A = 0, D = 3, W = 22, Num1 = 27, Num2 = 28, Escape = 36, Space = 57, Enter = 58, Up = 73, Down = 74 }
    }

    /// <summary>
    /// Only the key code is carried here; SFML.Net's KeyEventArgs also reports Alt, Control, Shift
    /// and System.
    /// </summary>
    public class KeyEventArgs : EventArgs
    {
        public Keyboard.Key Code;
        public KeyEventArgs(Keyboard.Key code) { Code = code; }
    }
}

namespace SFML.Graphics
{
    public struct Color
    {
        public byte R, G, B, A;
        public Color(byte r, byte g, byte b, byte a = 255) { R = r; G = g; B = b; A = a; }
        public static readonly Color Red = new(255, 0, 0);
        public static readonly Color White = new(255, 255, 255);
        public static readonly Color Black = new(0, 0, 0);
    }

    /// <summary>
    /// Intersects here assumes Width and Height are not negative; SFML.Net's IntRect also handles
    /// negative sizes by normalizing both rectangles first.
    /// </summary>
    public struct IntRect
    {
        public int Left, Top, Width, Height;
        public IntRect(int left, int top, int width, int height) { Left = left; Top = top; Width = width; Height = height; }
        public IntRect(Vector2i position, Vector2i size) : this(position.X, position.Y, size.X, size.Y) { }

        /// <summary>True where the two share an area; rectangles that only touch do not intersect.</summary>
        public bool Intersects(IntRect other) =>
            Math.Max(Left, other.Left) < Math.Min(Left + Width, other.Left + other.Width) &&
            Math.Max(Top, other.Top) < Math.Min(Top + Height, other.Top + other.Height);
    }

    public struct FloatRect
    {
        public float Left, Top, Width, Height;
    }

    public class Transformable
    {
        public Vector2f Position { get; set; }
        public float Rotation { get; set; }
        public Vector2f Scale { get; set; } = new(1, 1);
        public Vector2f Origin { get; set; }

        internal IntPtr ApplyTransform(IntPtr native, Action<IntPtr, Vector2f> position, Action<IntPtr, float> rotation, Action<IntPtr, Vector2f> scale, Action<IntPtr, Vector2f> origin)
        {
            position(native, Position);
            rotation(native, Rotation);
            scale(native, Scale);
            origin(native, Origin);
            return native;
        }
    }

    public class View
    {
        public Vector2f Center { get; set; }
        /// <summary>
        /// Size is set only through the constructor here; SFML.Net's View has a public settable
        /// Size, plus Rotation and Viewport.
        /// </summary>
        internal Vector2f Size;
        public View(Vector2f center, Vector2f size) { Center = center; Size = size; }
    }

    public class Texture
    {
        internal readonly IntPtr CPointer;
        public Texture(string filename) { CPointer = CSFML.Loaded(CSFML.sfTexture_createFromFile(filename, IntPtr.Zero), filename); }
    }

    public class Font
    {
        internal readonly IntPtr CPointer;
        public Font(string filename) { CPointer = CSFML.Loaded(CSFML.sfFont_createFromFile(filename), filename); }
    }

    public class Sprite : Transformable
    {
        private static readonly IntPtr native = CSFML.sfSprite_create();
        /// <summary>
        /// The texture is fixed once the sprite is built; SFML.Net's Sprite lets Texture be set
        /// later.
        /// </summary>
        private readonly Texture texture;
        public IntRect TextureRect { get; set; }

        public Sprite(Texture texture)
        {
            this.texture = texture;
            var size = CSFML.sfTexture_getSize(texture.CPointer);
            TextureRect = new IntRect(0, 0, (int)size.X, (int)size.Y);
        }

        public FloatRect GetGlobalBounds() => CSFML.sfSprite_getGlobalBounds(Native());

        internal IntPtr Native()
        {
            CSFML.sfSprite_setTexture(native, texture.CPointer, false);
            CSFML.sfSprite_setTextureRect(native, TextureRect);
            return ApplyTransform(native, CSFML.sfSprite_setPosition, CSFML.sfSprite_setRotation, CSFML.sfSprite_setScale, CSFML.sfSprite_setOrigin);
        }
    }

    public class Text : Transformable
    {
        private static readonly IntPtr native = CSFML.sfText_create();
        /// <summary>
        /// String, font and character size are fixed once the text is built; SFML.Net's Text lets
        /// DisplayedString, Font and CharacterSize be set later.
        /// </summary>
        private readonly byte[] text;
        private readonly Font font;
        private readonly uint characterSize;
        public Color FillColor { get; set; } = Color.White;

        public Text(string str, Font font, uint characterSize)
        {
            text = CSFML.Utf32(str);
            this.font = font;
            this.characterSize = characterSize;
        }

        public FloatRect GetLocalBounds() => CSFML.sfText_getLocalBounds(Native());

        internal IntPtr Native()
        {
            CSFML.sfText_setFont(native, font.CPointer);
            CSFML.sfText_setCharacterSize(native, characterSize);
            CSFML.sfText_setUnicodeString(native, text);
            CSFML.sfText_setFillColor(native, FillColor);
            return ApplyTransform(native, CSFML.sfText_setPosition, CSFML.sfText_setRotation, CSFML.sfText_setScale, CSFML.sfText_setOrigin);
        }
    }

    public class RectangleShape : Transformable
    {
        private static readonly IntPtr native = CSFML.sfRectangleShape_create();
        public Vector2f Size { get; set; }
        public Color FillColor { get; set; } = Color.White;

        internal IntPtr Native()
        {
            CSFML.sfRectangleShape_setSize(native, Size);
            CSFML.sfRectangleShape_setFillColor(native, FillColor);
            return ApplyTransform(native, CSFML.sfRectangleShape_setPosition, CSFML.sfRectangleShape_setRotation, CSFML.sfRectangleShape_setScale, CSFML.sfRectangleShape_setOrigin);
        }
    }

    public class RenderWindow
    {
        private readonly IntPtr cPointer;
        private readonly IntPtr view = CSFML.sfView_create();
        public event EventHandler Closed;
        public event EventHandler<KeyEventArgs> KeyPressed;
        public event EventHandler<KeyEventArgs> KeyReleased;

        /// <summary>Opens the window with a title bar, a close button and a resizable border.</summary>
        public RenderWindow(VideoMode mode, string title)
        {
            cPointer = CSFML.sfRenderWindow_createUnicode(mode, CSFML.Utf32(title), 7, IntPtr.Zero);
        }

        public bool IsOpen => CSFML.sfRenderWindow_isOpen(cPointer);
        public Vector2u Size => CSFML.sfRenderWindow_getSize(cPointer);
        public void Close() => CSFML.sfRenderWindow_close(cPointer);
        public void SetMouseCursorVisible(bool show) => CSFML.sfRenderWindow_setMouseCursorVisible(cPointer, show);
        public void SetFramerateLimit(uint limit) => CSFML.sfRenderWindow_setFramerateLimit(cPointer, limit);
        public void Clear(Color color) => CSFML.sfRenderWindow_clear(cPointer, color);
        public void Display() => CSFML.sfRenderWindow_display(cPointer);
        public void Draw(Sprite sprite) => CSFML.sfRenderWindow_drawSprite(cPointer, sprite.Native(), IntPtr.Zero);
        public void Draw(Text text) => CSFML.sfRenderWindow_drawText(cPointer, text.Native(), IntPtr.Zero);
        public void Draw(RectangleShape shape) => CSFML.sfRenderWindow_drawRectangleShape(cPointer, shape.Native(), IntPtr.Zero);

        public void SetView(View view)
        {
            CSFML.sfView_setCenter(this.view, view.Center);
            CSFML.sfView_setSize(this.view, view.Size);
            CSFML.sfRenderWindow_setView(cPointer, this.view);
        }

        /// <summary>Raises Closed, KeyPressed and KeyReleased for every event waiting.</summary>
        public void DispatchEvents()
        {
            while (CSFML.sfRenderWindow_pollEvent(cPointer, out var e))
            {
                // Any other event is taken from the queue and dropped; SFML.Net's RenderWindow
                // also raises events such as Resized, MouseMoved and TextEntered.
                if (e.Type == 0)
                    Closed?.Invoke(this, EventArgs.Empty);
                else if (e.Type == 5)
                    KeyPressed?.Invoke(this, new KeyEventArgs(e.Code));
                else if (e.Type == 6)
                    KeyReleased?.Invoke(this, new KeyEventArgs(e.Code));
            }
        }
    }
}

namespace SFML.Audio
{
    public enum SoundStatus { Stopped, Paused, Playing }

    public class Music
    {
        private readonly IntPtr cPointer;
        public Music(string filename) { cPointer = CSFML.Loaded(CSFML.sfMusic_createFromFile(filename), filename); }
        public void Play() => CSFML.sfMusic_play(cPointer);
        public void Pause() => CSFML.sfMusic_pause(cPointer);
        public bool Loop { get => CSFML.sfMusic_getLoop(cPointer); set => CSFML.sfMusic_setLoop(cPointer, value); }
        public SoundStatus Status => CSFML.sfMusic_getStatus(cPointer);
        public Time PlayingOffset => new(CSFML.sfMusic_getPlayingOffset(cPointer) / 1e6f);
    }

    public class SoundBuffer
    {
        internal readonly IntPtr CPointer;
        public SoundBuffer(string filename) { CPointer = CSFML.Loaded(CSFML.sfSoundBuffer_createFromFile(filename), filename); }
    }

    public class Sound
    {
        private readonly IntPtr cPointer = CSFML.sfSound_create();
        private readonly SoundBuffer buffer;
        public Sound(SoundBuffer buffer)
        {
            this.buffer = buffer;
            CSFML.sfSound_setBuffer(cPointer, buffer.CPointer);
        }
        public void Play() => CSFML.sfSound_play(cPointer);
        public SoundStatus Status => CSFML.sfSound_getStatus(cPointer);
    }
}
