namespace QuateRo;

class Program
{


	static void Main(string[] args)
	{
		// Creates the game and runs it.
		new Game().Run();
	}
}
