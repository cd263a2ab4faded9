// Stand-in for the Google Play Games Services wrapper (GPGSUtil): the sign-in service is not rebuilt.
// The player is never signed in; a sign-in attempt reports failure.
using UnityEngine.Events;

public static class GPGSUtil
{
	public static void Activate()
	{
	}

	public static bool IsSignIn()
	{
		return false;
	}

	public static void SignIn(UnityAction<bool> _callback)
	{
		if (_callback != null)
		{
			_callback(false);
		}
	}

	public static void SignOut()
	{
	}

	public static void CheckAuthenticateState(UnityAction<bool> _callback)
	{
		if (_callback != null)
		{
			_callback(false);
		}
	}

	public static void AchievemtnTutorial()
	{
	}
}
