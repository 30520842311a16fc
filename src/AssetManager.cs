using SFML.Audio;
using SFML.Graphics;
using System.Collections.Generic;
using System.IO;

namespace QuateRo
{
    /// <summary>
    /// Holds every loaded asset by name. A name that is already loaded keeps its first asset.
    /// </summary>
    static class AssetManager
    {
        public static Dictionary<string, Texture> Textures = new();
        public static Dictionary<string, Font> Fonts = new();
        public static Dictionary<string, Music> Music = new();
        public static Dictionary<string, Sound> Sounds = new();

        public static void LoadTexture(string name, string path)
        {
            if (!Textures.ContainsKey(name))
                Textures[name] = new Texture(LocalPath(path));
        }

        public static void LoadFont(string name, string path)
        {
            if (!Fonts.ContainsKey(name))
                Fonts[name] = new Font(LocalPath(path));
        }

        public static void LoadMusic(string name, string path)
        {
            if (!Music.ContainsKey(name))
                Music[name] = new Music(LocalPath(path));
        }

        public static void LoadSound(string name, string path)
        {
            if (!Sounds.ContainsKey(name))
                Sounds[name] = new Sound(new SoundBuffer(LocalPath(path)));
        }

        /// <summary>
        /// The code writes paths Windows-style, relative to the working folder.
        /// </summary>
        private static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
