// Stand-in for the Applilink ad SDK (UnityApplilink): no ad service is rebuilt, so no ad is ever served.
public static class UnityApplilink
{
	/// <summary>An ad of the recommend type, as the SDK hands it out.</summary>
	public class Recommend
	{
		public string Id;
	}

	public static string UserId = string.Empty;

	public static void SetUserId(string _userId)
	{
		UserId = _userId;
	}

	/// <summary>No ad is available: always null.</summary>
	public static T GetAd<T>(string _adId) where T : class
	{
		return null;
	}

	public static void Open(Recommend _ad)
	{
	}
}
