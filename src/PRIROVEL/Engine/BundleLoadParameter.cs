using UnityEngine;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// BundleLoader の各段階（リクエスト、ダウンロード、インポート、ロード）を渡っていく要求情報。
	/// </summary>
	public class BundleLoadParameter
	{
		// 利用者へ返すロード情報。
		public LoadParameter parameter;
		// バンドル情報。
		public BundleInfo bundleInfo;
		// ダウンロード先URL。
		public string url = string.Empty;
		// DWTex 圧縮されているか。
		public bool compress;
		// インポートしたバンドルをキャッシュしておくか。
		public bool bundleCache;
		// キャッシュしない場合に、ロードが終わるまで保持するバンドル。
		public AssetBundle tmpBundle;
	}

	/// <summary>
	/// インポート済みのアセットバンドル。
	/// </summary>
	public class ResourceBundle
	{
		public AssetBundle Instance;
	}

	/// <summary>
	/// DWTex の圧縮形式。
	/// </summary>
	public enum DWTex
	{
		DWE_DXT1,
		DWE_DXT5,
		DWE_PVRTC_RGBA2,
		DWE_PVRTC_RGBA4,
		DWE_ETC1
	}
}
