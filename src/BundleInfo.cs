/// <summary>
/// アセットバンドル1件の情報。マニフェストの1行。
/// </summary>
public class BundleInfo
{
	// バンドル名。
	public string Name = string.Empty;
	// ダウンロード元のパス。
	public string DownloadPath = string.Empty;
	// バンドルのサイズ。
	public long Size;
	// ダウンロードする時期。
	public DownLoadType Type = DownLoadType.DownloadPage;
	// 中のアセット名とその型。
	public string AssetName = string.Empty;
	public string ClassName = string.Empty;
	// マルチプル（まとめて読む）アセットか。
	public bool HasSubAssets;
	// DWTex 圧縮されているか。
	public bool Compress;
	// 共通アセットの読み込み優先度（0は共通アセットではない）。
	public int CommonPriority;
}
