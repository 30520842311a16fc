using SFML.Graphics;
using SFML.System;
using SFML.Window;
using System;

namespace QuateRo
{
    /// <summary>
    /// A menu button: its sprite and label centred on the position, the label in selectedColor
    /// while selected. Up and Down flip the selection; Enter raises _onClick while selected.
    /// </summary>
    internal class Button
    {
        public bool _isSelected;
        public event Action _onClick;

        private readonly Sprite sprite;
        private readonly Text label;
        private readonly Color selectedColor;
        private readonly Color color;
        /// <summary>
        /// Only a button drawn since the key before answers, so only the screen on show reacts.
        /// </summary>
        private bool drawnSinceLastKey;

        public Button(string label, Vector2f position, float scale, Color selectedColor, Color color, uint characterSize, Font font, RenderWindow window, Sprite sprite, bool isSelected)
        {
            this.sprite = sprite;
            sprite.Scale = new Vector2f(scale, scale);
            sprite.Origin = new Vector2f(sprite.TextureRect.Width / 2f, sprite.TextureRect.Height / 2f);
            sprite.Position = position;

            this.label = new Text(label, font, characterSize);
            FloatRect bounds = this.label.GetLocalBounds();
            this.label.Origin = new Vector2f(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            this.label.Position = position;

            this.selectedColor = selectedColor;
            this.color = color;
            _isSelected = isSelected;
            window.KeyPressed += OnKeyPressed;
        }

        public void Draw(RenderWindow window)
        {
            label.FillColor = _isSelected ? selectedColor : color;
            window.Draw(sprite);
            window.Draw(label);
            drawnSinceLastKey = true;
        }

        internal void OnKeyPressed(object sender, KeyEventArgs e)
        {
            if (!drawnSinceLastKey)
                return;
            drawnSinceLastKey = false;
            if (e.Code == Keyboard.Key.Up || e.Code == Keyboard.Key.Down)
                _isSelected = !_isSelected;
            else if (e.Code == Keyboard.Key.Enter && _isSelected)
                _onClick?.Invoke();
        }
    }
}
