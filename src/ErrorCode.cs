/*
 * Formats an error code as a display label and logs it with the option text.
 */
using UnityEngine;

public class ErrorCode {
	public static string GetDispMessage(int _codeId,string _option){
		string mes = "Error:"+_codeId+string.Empty;

		//メッセージはログに残す
		Debug.LogWarning(mes+_option);

		return mes;
	}
}
