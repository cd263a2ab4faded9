/// <summary>
/// ダウンロードする時期（マニフェストの "t"）。
/// </summary>
public enum DownLoadType
{
	BeforeTutorial = 0,	// チュートリアル前
	DownloadPage = 1	// ダウンロード画面
}
