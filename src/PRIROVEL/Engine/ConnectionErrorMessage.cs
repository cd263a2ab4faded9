/*
 * Builds the user-facing text for a communication error. Get picks a message by label, falls back
 * to a generic one, and appends the label's number in parentheses, so the same number serves as
 * the status code.
 */
namespace PRIROVEL.Engine
{
	/// <summary>
	/// 通信エラー時のユーザー向けメッセージ。
	/// ラベルの値はステータスコードとしても使われ、600番台は RequestManager でリトライ対象になる。
	/// </summary>
	public class ConnectionErrorMessage
	{
		public enum Label
		{
			UnConnectionError = 600,
			ConnectionBeginError,
			ConnectionBeginErrorException,
			ConnectionFailedError,
			ConnectionFailedErrorException,
			ResponseBegineError,
			ResponseBegineErrorException,
			ResponseBegineErrorWebException,
			ResponseFailed,
			ResponseFailedException,
			ResponseOutFailed,
			ResponseEmpty
		}

		/// <summary>
		/// ラベルに対応するメッセージを返す。
		/// </summary>
		public static string Get( Label _label )
		{
			string message = "通信エラーが発生しました。\n電波の良い所で再度お試しください。";

			switch( _label )
			{
			case Label.UnConnectionError:
				message = "通信できませんでした。\n電波の良い所で再度お試しください。";
				break;
			case Label.ResponseEmpty:
				message = "サーバーからの応答がありませんでした。\nしばらくしてから再度お試しください。";
				break;
			}

			// Example: ResponseEmpty is 600 + 11 = 611, so its text ends in "(611)"; every label
			// without its own case gets the generic text with its own number.
			return message + "(" + (int)_label + ")";
		}
	}
}
