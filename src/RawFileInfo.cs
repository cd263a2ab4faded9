/// <summary>
/// ローファイル（アセットバンドルにしないファイル）1件の情報。マニフェストの1行。
/// 値として辞書やキューへ入れる。
/// </summary>
public struct RawFileInfo
{
	public string Name;
	public string Extension;
	public string DownloadPath;
	public string SavePath;
	public string FileType;
	public bool Restart;
	public DownLoadType Type;
	public long Size;

	/// <summary>
	/// Resets every field to its empty value. Because this is a struct, calling it on a copy taken
	/// from a dictionary or queue leaves the stored entry unchanged.
	/// </summary>
	public void Clear()
	{
		this.Name = string.Empty;
		this.Extension = string.Empty;
		this.DownloadPath = string.Empty;
		this.SavePath = string.Empty;
		this.FileType = string.Empty;
		this.Restart = false;
		this.Type = DownLoadType.BeforeTutorial;
		this.Size = 0;
	}
}
