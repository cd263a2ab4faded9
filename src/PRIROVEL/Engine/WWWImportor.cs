using UnityEngine;
using System.Collections;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// キャッシュファイル（file:// の URL）からアセットバンドルをインポートする。
	/// </summary>
	public class WWWImportor
	{
		private string url = string.Empty;
		private string bundleName = string.Empty;
		private BundleLoader owner;

		public float Timeout;
		public int Retry;
		public float RetryWait;

		public bool IsFailed;
		public bool IsTimeout;
		// 同名のバンドルが既にインポートされていた。
		public bool IsCacheHit;
		public AssetBundle AssetBundle;

		public WWWImportor( string _url, string _bundleName, BundleLoader _owner )
		{
			this.url = _url;
			this.bundleName = _bundleName;
			this.owner = _owner;
		}

		/// <summary>
		/// インポートする。失敗時は RetryWait 秒待って Retry 回まで試す。
		/// </summary>
		public IEnumerator Import()
		{
			string path = this.url.StartsWith( "file://" ) ? this.url.Substring( "file://".Length ) : this.url;
			int count = 0;

			// One attempt always runs; Retry counts attempts, not extra tries, so Retry 3 gives at
			// most 3 and Retry 0 gives 1.
			do
			{
				if( count > 0 )
				{
					yield return new WaitForSeconds( this.RetryWait );
				}

				this.IsFailed = false;
				this.IsTimeout = false;
				this.IsCacheHit = false;
				this.AssetBundle = null;

				// 待っている間に他の要求がインポートを済ませた。
				if( this.owner != null && this.owner.ContainBundle( this.bundleName ) )
				{
					this.IsCacheHit = true;
					yield break;
				}

				float startTime = Time.realtimeSinceStartup;
				if( System.IO.File.Exists( path ) )
				{
					this.AssetBundle = AssetBundle.CreateFromFile( path );
				}

				// A load that took Timeout seconds or longer counts as a timeout even if it
				// produced a bundle.
				if( this.Timeout > 0 && Time.realtimeSinceStartup - startTime >= this.Timeout )
				{
					this.IsTimeout = true;
				}
				else if( this.AssetBundle == null )
				{
					this.IsFailed = true;
				}
				else
				{
					yield break;
				}

				count++;
			}
			while( count < this.Retry );
		}
	}
}
