using SFML.Graphics;
using SFML.Window;
using System.Collections.Generic;

namespace QuateRo
{
    /// <summary>
    /// Keeps the keys held now and the keys released since the last Update.
    /// </summary>
    class InputManager
    {
        public static InputManager Instance { get; } = new();

        private readonly HashSet<Keyboard.Key> keysHeld = new();
        private readonly HashSet<Keyboard.Key> keysReleased = new();

        public void Initialize(RenderWindow window)
        {
            window.KeyPressed += OnKeyPressed;
            window.KeyReleased += OnKeyReleased;
        }

        public bool GetKeyPressed(Keyboard.Key key)
        {
            return keysHeld.Contains(key);
        }

        public bool GetKeyUp(Keyboard.Key key)
        {
            return keysReleased.Contains(key);
        }

        /// <summary>
        /// Forgets the releases, so GetKeyUp answers each one in one frame only.
        /// </summary>
        public void Update()
        {
            keysReleased.Clear();
        }

        internal void OnKeyPressed(object sender, KeyEventArgs e)
        {
            keysHeld.Add(e.Code);
        }

        internal void OnKeyReleased(object sender, KeyEventArgs e)
        {
            keysHeld.Remove(e.Code);
            keysReleased.Add(e.Code);
        }
    }
}
