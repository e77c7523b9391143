// Stand-in for the Google Play Games plugin (GooglePlayGames): activation only; sign-in is UnityEngine.Social's local user.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; private set; }

		public static PlayGamesPlatform Activate()
		{
			if (Instance == null) Instance = new PlayGamesPlatform();
			return Instance;
		}
	}
}
