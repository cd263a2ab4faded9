// Stand-in for the ad / conversion-tracking SDK (AdPluginManager): no ad or tracking service is rebuilt.
// Each event the game reports is only kept in memory, so a run can see what would have been sent.
using System.Collections.Generic;

public static class AdPluginManager
{
	/// <summary>Events reported so far, as "Name:arg,arg".</summary>
	public static List<string> SentEvents = new List<string>();

	public static void Register(object _userId)
	{
		SentEvents.Add("Register:" + _userId);
	}

	public static void Signin(object _userId)
	{
		SentEvents.Add("Signin:" + _userId);
	}

	public static void Complete(object _userId)
	{
		SentEvents.Add("Complete:" + _userId);
	}

	public static void Purchase(object _userId, string _currency, string _price)
	{
		SentEvents.Add("Purchase:" + _userId + "," + _currency + "," + _price);
	}
}
