// Stand-in for the local push notification plugin (PushNotification): the device's notification service
// is not rebuilt. Registered notifications are kept in memory by id (seconds from now, texts).
using System.Collections.Generic;
using PRIROVEL.Engine;

public class PushNotification : SingletonBehaviour<PushNotification>
{
	public class LocalPush
	{
		public int Id;
		public int Seconds;
		public string Ticker;
		public string Title;
		public string Message;
	}

	public Dictionary<int, LocalPush> Registered = new Dictionary<int, LocalPush>();

	public void LocalPushRegist(int _id, int _seconds, string _ticker, string _title, string _message)
	{
		LocalPush push = new LocalPush();
		push.Id = _id;
		push.Seconds = _seconds;
		push.Ticker = _ticker;
		push.Title = _title;
		push.Message = _message;
		this.Registered[_id] = push;
	}

	public void LocalPushRemove(int _id)
	{
		this.Registered.Remove(_id);
	}
}
