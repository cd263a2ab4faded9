/*
 * Gives each component type T one shared instance; the static fields are separate for each T.
 * Instance finds a T in the scene or creates one on a new GameObject kept across scene loads, then
 * runs initialize once. Awake makes a placed object the instance, and OnDestroy clears it and
 * records when and how it went, so that Instance returns null instead of creating a new one during
 * teardown or until a placed replacement arrives.
 */
using UnityEngine;

namespace PRIROVEL.Engine
{
	/// <summary>
	/// シングルトンなコンポーネントの基底クラス。
	/// 最初に Instance を参照したときに、T を持つ GameObject を作成する。
	/// </summary>
	public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		// インスタンス。
		private static T instance;

		// インスタンスが破棄されたフレーム。そのフレームの後始末の間は作り直さない。
		private static int destroyedFrame = -1;

		// 破棄されたインスタンスがシーンやプレハブに置かれていたもの(Instance が作ったものでない)か。
		// そうなら次のものが置かれるまで作らない(呼び出し側は null を見る)。
		private static bool placedDestroyed = false;

		// Instance が作ったものか。
		private bool isCreated = false;

		// 初期化済みフラグ。
		private bool isInitialized = false;

		/// <summary>
		/// インスタンスを返す。無ければシーン上から探し、それでも無ければ作成する。
		/// インスタンスが破棄されたフレーム(シーンの後始末の途中)では作成せず null を返す。
		/// </summary>
		public static T Instance
		{
			get
			{
				if( instance == null )
				{
					instance = Object.FindObjectOfType< T >();
				}

				// Example: destroyed in frame 100, a lookup in frame 100 returns null and one in
				// frame 101 creates a new object, unless the destroyed one had been placed rather
				// than created.
				if( instance == null && ( destroyedFrame == Time.frameCount || placedDestroyed ) )
				{
					return null;
				}

				if( instance == null )
				{
					GameObject obj = new GameObject( typeof( T ).Name );
					Object.DontDestroyOnLoad( obj );
					instance = obj.AddComponent< T >();
					// The cast fails when T does not derive from this class; then no flag is set
					// and initialize is not called.
					SingletonBehaviour< T > created = instance as SingletonBehaviour< T >;
					if( created != null )
					{
						created.isCreated = true;
					}
				}

				SingletonBehaviour< T > singleton = instance as SingletonBehaviour< T >;
				if( singleton != null && singleton.isInitialized == false )
				{// 作成時に一度だけ初期化する。
					singleton.isInitialized = true;
					singleton.initialize();
				}

				return instance;
			}
		}

		/// <summary>
		/// シーンに置かれていたときも、そのものをインスタンスとして一度だけ初期化する。
		/// </summary>
		protected virtual void Awake()
		{
			// 後から置かれたものが今のインスタンス(破棄中に作られた古いものに代わる)。
			instance = this as T;
			placedDestroyed = false;
			// For an object created by Instance, Awake runs inside AddComponent, so initialize
			// runs here and the getter's later check skips it.
			if( this.isInitialized == false )
			{
				this.isInitialized = true;
				this.initialize();
			}
		}

		/// <summary>
		/// 初期化処理。作成時に一度だけ呼ばれる。
		/// </summary>
		protected virtual void initialize()
		{
		}

		/// <summary>
		/// 破棄時にインスタンスを手放す。
		/// </summary>
		protected virtual void OnDestroy()
		{
			if( instance == this )
			{
				instance = null;
				destroyedFrame = Time.frameCount;
				// Only the current instance updates the statics; another copy being destroyed
				// leaves them alone.
				placedDestroyed = !this.isCreated;
			}
		}
	}
}
