/*
 * Draws three fixed lines of credit text at x 900, stacked 50 pixels apart from y 600, all built
 * once by the constructor so that Draw can render them every frame.
 */
using SFML.Graphics;
using SFML.System;


namespace QuateRo;

internal class Impressum
{
    Text studiengang;
    Text zweck;
    Text autor;
    public void Draw(RenderWindow window)
    {
        window.Draw(studiengang);
        window.Draw(zweck);
        window.Draw(autor);
    }
    private void Initialize()
    {
        // The font must already be in AssetManager.Fonts when an instance is created, because the
        // constructor runs this lookup.
        studiengang = new Text("MultiMediaTechnology / FHS", AssetManager.Fonts["AGENCYR"],30);
        studiengang.Position = new Vector2f(900, 600);

        zweck = new Text("MultiMediaProjekt 1", AssetManager.Fonts["AGENCYR"], 30);
        zweck.Position = new Vector2f(900, 650);

        autor = new Text("Alex Mustermann", AssetManager.Fonts["AGENCYR"], 30);
        autor.Position = new Vector2f(900, 700);
            
    }
    public Impressum()
    {
        Initialize();
    }

}
