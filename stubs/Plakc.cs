// Stand-in for the analytics kit (PlakcDIGA), which can't be had here: it sends nothing.
namespace PlakcDIGA
{
	public static class PlakcConsole
	{
		public static void SetProductionMode(bool production)
		{
		}
	}

	public class Plakc
	{
		public static readonly Plakc Instance = new Plakc();

		public void Init(string appKey)
		{
		}
	}
}
