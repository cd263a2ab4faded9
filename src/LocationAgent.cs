/*
 * Holds the list of field map Location objects and keeps refreshing each one's unlock state and
 * shown special number through an endless coroutine started by Create. Locations are registered
 * with Add after initialize has created the list, and Get looks them up by LocationNo. Clear calls
 * Final on each location and empties the list; OnDestroy stops the coroutine before clearing. The
 * coroutine handles one location per frame, so a full pass over n locations takes n + 1 frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップの陣地管理代理クラス.
/// </summary>
public class LocationAgent : SingletonBehaviour<LocationAgent>
{
	/// <summary>
	/// While the tutorial is unfinished at step 200, this location keeps its computed state; every
	/// other location is locked.
	/// </summary>
	private const int SuzuranLocationNo = 20014;

	/// <summary>
	/// ロケーションリスト.
	/// </summary>
	List< Location > locationList;

	/// <summary>
	/// SPクエストの並び順比較.
	/// </summary>
	/// <returns>比較結果.</returns>
	/// <param name="_a">比較対象A.</param>
	/// <param name="_b">比較対象B.</param>
	private static int compareSpecialDetail( SpecialDetail _a, SpecialDetail _b )
	{
		// Orders specials by EndDate ascending. On an equal EndDate, the higher EventType comes
		// first, then the lower SpecialNo. An earlier EndDate for _a gives -1, so the special that
		// ends soonest sorts first. The result is never 0.
		int ret = 0;
		int time = _a.EndDate.CompareTo( _b.EndDate );
		if( time > 0 ){ ret = 1; }
		else if( time == 0 )
		{
			if( _a.EventType < _b.EventType ){ ret = 1; }
			else if( _a.EventType == _b.EventType )
			{
                if (_a.SpecialNo > _b.SpecialNo) { ret = 1; }
                else { ret = -1; }
			}
			else{ ret = -1; }
		}
		else{ ret = -1; }
		return ret;
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	protected override void initialize()
	{
		base.initialize();

		locationList = new List<Location>();
	}

	/// <summary>
	/// 作成処理.
	/// </summary>
	public void Create()
	{
		// Started by name so that OnDestroy can stop it with the same string.
		StartCoroutine( "updateLocationState" );
	}


    /// <summary>
    /// 終了リソース解放展開.
    /// </summary>
    protected override void OnDestroy()
	{
		StopCoroutine( "updateLocationState" );
		Clear();

		base.OnDestroy();
	}

	/// <summary>
	/// 登録.
	/// </summary>
	/// <param name="_location">Location.</param>
	public void Add(Location _location)
	{
		// Before initialize has run, the list is null and the location is not registered.
		if ( locationList == null )
		{
			return;
		}
		locationList.Add(_location);
	}

	/// <summary>
	/// 取得.
	/// </summary>
	/// <returns>The location.</returns>
	/// <param name="_locationNo">Location no.</param>
	public Location Get(int _locationNo)
	{
		Location location = null;
		// Linear search that returns the first match, or null when no location has this number.
		// With duplicate numbers, the one added earliest wins.
		for( int i = 0; i < locationList.Count; i++ )
		{
			if( locationList[i].LocationNo != _locationNo ){ continue; }

			location = locationList[i];
			break;
		}	// for.
		return	location;
	}

	/// <summary>
	/// クリア処理.
	/// </summary>
	public void Clear()
	{
		//解放
		for(int i = 0; i < locationList.Count; i++)
		{
			// Final is called on every registered location before the list is emptied.
			locationList[i].Final();
		}
		locationList.Clear();
	}

	/// <summary>
	/// Updates the location state coroutine.
	/// </summary>
	/// <returns>The location state.</returns>
	private IEnumerator updateLocationState()
	{
		// Special details are gathered once, before the loop, from the quest cache. Quests added
		// to SpQuestCache later are not seen by this run of the coroutine.
		SpecialEntity specialEntity = SingletonBehaviour< Master >.Instance.FindEntity<SpecialEntity>();
		EpisodeEntity episodeEntity = SingletonBehaviour< Master >.Instance.FindEntity<EpisodeEntity>();

		// 次のロケーション.
		int latestLocationNo = FieldMapLocationInfo.GetNextLocationNo(true);

		// SPイベントのキャッシュリスト.
		List<SpecialDetail> specialDetailList = new List<SpecialDetail>();

		List< SpQuestClass > spList = SpQuestCache.SpQuestClassList;
		for( int i = 0; i < spList.Count; ++i )
		{
			SpQuestClass sp	= spList[i];
			SpecialDetail special = specialEntity.Find( sp.EventSpecialNo );
			specialDetailList.Add( special );
		}

		bool loop = true;
		while (loop)
		{
			// locationListループ中に変更されると例外が発生するので、コピーしたリストを使う
			List< Location > tmpLocationList = new List< Location >( locationList );
			for (int i = 0; i < tmpLocationList.Count; ++i)
			{
				Location location = tmpLocationList[i];

				// location番号とlatestLocationを渡す
				location.UnlockState = FieldMapLocationInfo.GetLocationState(location.LocationNo, latestLocationNo);

				// チュートリアルのときもマップ見れるように特例処理、鈴蘭.
				int step		= PlayerParameterCache.GetStep();
				// Unless the tutorial has reached END, each location is forced to Lock. The one
				// exception is step 200, where the SuzuranLocationNo location keeps the state
				// computed above.
				bool isTutorial = SingletonBehaviour< Tutorial >.Instance.IsTutorialStep( TutorialStep.END );
				if( isTutorial == false )
				{
					if( step == 200 )
					{
						if( location.LocationNo != SuzuranLocationNo )
						{ location.UnlockState = LocationUnlockState.Lock; }
					}
					else
					{ location.UnlockState = LocationUnlockState.Lock; }
				}

				// このロケーションに出てるSPを取ってくる.
				List<SpecialDetail> specialList = new List<SpecialDetail>();
				for(int specialId = 0; specialId < specialDetailList.Count; ++specialId)
				{
					SpecialDetail special = specialDetailList[specialId];
					// A special counts for this location only if it starts here, its start episode
					// has kind 2, its ViewType is 2, and the server time lies between StartDate
					// and EndDate inclusive.
					if(	special.StartLocationBldgNo != location.LocationNo )	{ continue; }

					EpisodeDetail episode = episodeEntity.Find(special.StartEpisodeNo);
					if(	episode.EpisodeKind	!= 2 )		{ continue; }

					if (special.ViewType != 2) { continue; }

					//期間外は出さない
					System.DateTime now = ServerTime.GetDateTime;
					if( special.StartDate > now ||
						special.EndDate	< now )
					{ continue; }

					specialList.Add( special );
				}
				// 0 means no special is shown. Otherwise the first entry after sorting, the one
				// ending soonest, is used.
				int specialNo = 0;
				if( specialList.Count > 0 )
				{
					specialList.Sort( compareSpecialDetail );
					specialNo = specialList[0].SpecialNo;
				}

				location.SpecialNo = specialNo;
				specialList.Clear();
				specialList = null;

				// Yielding after each location spreads the work over frames. It also lets
				// locationList change between steps, which is why the loop walks a copy.
				yield return  null;

			}	// for.
			tmpLocationList.Clear();
			tmpLocationList = null;

			yield return  null;
		}	// while.
		specialDetailList.Clear();
		specialDetailList = null;
	}
}
