/*
 * Spawns and retires the characters that appear on a field map area: item, battle and
 * special-event characters from event caches, general line or audience characters from master
 * data, and at most one friend helper. Create fixes the area, the parents and the list of general
 * events. After that, each Update runs one check from a fixed rotation, so adding and removing
 * work is spread over frames. Removal checks only flag objects with DeleteRequest; updateDelete
 * later unregisters them from the touch, minimap and arrow agents, calls Final and drops them from
 * objectList. Clear and OnDestroy tear down every live object at once.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using PRIROVEL.Engine;

public class FieldMapEventObjectAgent : PRIROVEL.Engine.SingletonBehaviour<FieldMapEventObjectAgent>
{
	/// <summary>
	/// Shared signature of every entry and removal check, so they can sit in updateList and be run
	/// in turn.
	/// </summary>
	private delegate void CheckDelegate();
	
	/// <summary>
	/// Area the map currently shows; Create sets it, and every check compares master and cache data
	/// against it.
	/// </summary>
	int    			areaNo;
	/// <summary>
	/// Every live event object on the map. Entry checks append to it, updateDelete and Clear remove
	/// from it, and the Find helpers scan it to avoid spawning duplicates.
	/// </summary>
	List<EventObject>			objectList;
	
	/// <summary>
	/// Copied into each object as it is created. Vector3 is a struct, so changing IconOffset later
	/// affects only objects created afterwards.
	/// </summary>
	Vector3                              	iconOffset = new Vector3(0,0,0);
	public	Vector3 IconOffset
	{
		get { return this.iconOffset; }
		set { this.iconOffset = value; }
	}
	
	/// <summary>
	/// Check to run on the next Update. It is null until Create and is set back to null by Clear,
	/// which stops the rotation.
	/// </summary>
	CheckDelegate checkFunc;
	/// <summary>
	/// General map events for the current area and fame points, sorted by AppearPriority in
	/// descending order in Create.
	/// </summary>
	List<MapeventGeneralDetail> mapEventGeneralList;
	GameObject parent;
	GameObject canvasRoot;
	/// <summary>
	/// Position of checkFunc within updateList; it is kept across Create calls and only
	/// getUpdateFunc moves it.
	/// </summary>
	int funcIndex;
	
	/// <summary>
	/// Snapshot of special details taken once in initialize; an entry is null when SpecialEntity
	/// has no match for its number.
	/// </summary>
	List<SpecialDetail>	activeSpecialDetailList;

	List<FieldMapEventObjectAgent.CheckDelegate> updateList;
	/// <summary>
	/// Advances funcIndex one step round the list and returns that check. Once the tutorial reaches
	/// END, the cycle visits all ten checks, 0 through 9. Before that, index 0 becomes 2 and index
	/// 8 wraps to 2, so the cycle is 2 to 7: item, battle and event-chara checks only, with no
	/// general line entry and no helper checks. From a fresh funcIndex of 0, the first call returns
	/// index 1, the line removal check.
	/// </summary>
	FieldMapEventObjectAgent.CheckDelegate getUpdateFunc()
	{
		FieldMapEventObjectAgent.CheckDelegate funcObj = null;
		funcIndex = ( funcIndex + 1 ) % updateList.Count;
		
		if( !SingletonBehaviour<Tutorial>.Instance.IsTutorialStep( TutorialStep.END ) )
		{
			if( funcIndex == 0 ) funcIndex += 2;
			if( funcIndex == 8 ) funcIndex = 2;
		}
		
		funcObj = updateList[ funcIndex ];
		return funcObj;
	}
	
	
	protected override void initialize ()
	{
		base.initialize ();
		objectList = new List<EventObject>();
		
		// The order here matters: getUpdateFunc picks checks by position, and its tutorial rule
		// skips by index, so moving an entry changes which checks run then. Outside the tutorial,
		// each check runs once every ten frames.
		updateList = new List<FieldMapEventObjectAgent.CheckDelegate>();
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.EntryCheckLine ) );
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.RemoveCheckLine ) );
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.EntryCheckItem ) );
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.RemoveCheckItem ) );
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.EntryCheckBattle ) );
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.RemoveCheckBattle ) );
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.EntryCheckEventChara ) );
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.RemoveCheckEventChara ) );
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.EntryCheckHelper ) );
		updateList.Add( new FieldMapEventObjectAgent.CheckDelegate( this.RemoveCheckHelper ) );
		
		// One SpecialDetail per active special quest class, looked up by EventSpecialNo.
		// EntryCheckEventChara reads only this list, so specials that reach the cache later are
		// not seen by it, while RemoveCheckEventChara reads the live cache.
		activeSpecialDetailList = new List<SpecialDetail>();
		List<SpQuestClass>	classList = SpQuestCache.SpQuestClassList;
		SpecialEntity	specialEntity = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>();
		for( int i = 0; i < classList.Count; i++ )
		{
			SpQuestClass	classObj = classList[ i ];
			SpecialDetail	detailObj = specialEntity.Find( classObj.EventSpecialNo );
			this.activeSpecialDetailList.Add( detailObj );
		}
		
		// No check runs until Create picks the first one.
		this.checkFunc = null;
	}
	
	protected override void OnDestroy ()
	{
		// Clear nulls checkFunc, so once the rotation list is emptied, updateCheck never asks
		// getUpdateFunc for another entry.
		updateList.Clear();
		Clear();
		base.OnDestroy ();
	}
	/// <summary>
	/// Removes every object without waiting for deletion requests: each one is unregistered from
	/// whichever of the arrow, minimap and touch agents still exist, then finalized. It also halts
	/// the rotation until the next Create.
	/// </summary>
	public void Clear()
	{
		checkFunc = null;
		for( int i = 0; i < objectList.Count; i++ )
		{
			EventObject eventObj = (EventObject)objectList[i];
			// Each agent is checked for null so that Clear still finishes when one of them is
			// already gone.
			if (SingletonBehaviour<ArrowAgent>.Instance != null)
        		SingletonBehaviour<ArrowAgent>.Instance.Remove( eventObj.RootObject );
        	if (SingletonBehaviour<MiniMap>.Instance != null)
				SingletonBehaviour<MiniMap>.Instance.RemoveObject( eventObj.RootObject );
			if (SingletonBehaviour<MapTouchAgent>.Instance != null)
				SingletonBehaviour<MapTouchAgent>.Instance.RemoveTouchObject( eventObj );
			eventObj.Final();
		}
		objectList.Clear();
	}
	
	/// <summary>
	/// Builds the general events that may appear. The master query keeps rows for this area whose
	/// fame window contains _titlePoint, inclusive at both ends: with startFamePoint 10 and
	/// endFamePoint 20, fame 10 and 20 pass and 21 does not. The query reads the areaNo field
	/// rather than _areaNo; Create assigns the field first, so both hold the same value.
	/// </summary>
	List<MapeventGeneralDetail> getMapeventGeneralDetailList( int _areaNo, int _titlePoint )
	{
		List<MapeventGeneralDetail>	retList = new List<MapeventGeneralDetail>();
		
		MapeventGeneralEntity	entity = SingletonBehaviour<Master>.Instance.FindEntity<MapeventGeneralEntity>();
		
		//　検索
		List<MapeventGeneralDetail> detailList = entity.FindCollection( "appearAreaNo == " + areaNo + ",startFamePoint <= " + _titlePoint + ",endFamePoint >= " + _titlePoint );
		
		// リストにあてはめいていく
		foreach( MapeventGeneralDetail detailObj in detailList )
		{
			// A required quest must exist in QuestCache and have been played and cleared at least
			// once; otherwise the row is dropped.
			if( detailObj.ClearQuestNo > 0 ) {
				QuestClass qClass = QuestCache.Find( detailObj.ClearQuestNo);
				if(qClass == null)
					continue;
				int playCnt = qClass.Play_Cnt;
				int clearCnt = qClass.Clear_Cnt;
				if(playCnt <= 0)continue;
				if(clearCnt <= 0)continue;
			}
			
			// A row tied to a not-yet-cleared quest is dropped once that quest has any clear. If
			// the quest is not in QuestCache, the row is kept.
			if( detailObj.NonclearQuestNo > 0 ) {
				QuestClass qClass = QuestCache.Find( detailObj.NonclearQuestNo);
				if(qClass != null) {
					int clearCnt = qClass.Clear_Cnt;
					if(clearCnt > 0)continue;
				}
			}
				
			retList.Add( detailObj );
		}
		
		return retList;
	}
	
	/// <summary>
	/// Records the area and the parents used for every new object, loads the general events and
	/// starts the rotation. It does not remove objects already in objectList.
	/// </summary>
	public void Create( int _areaNo, GameObject _parent, GameObject _canvasRoot )
	{
		areaNo  = _areaNo;
		parent = _parent;
		canvasRoot = _canvasRoot;
		
		AreaInfo	areaInfo = PlayerParameterCache.FindAreaInfo( _areaNo );
		// The area's fame points decide which general events are eligible.
		int			titlePoint = areaInfo.FamePnt;
		
		mapEventGeneralList = this.getMapeventGeneralDetailList( areaNo, titlePoint );
		
		// Sorts by AppearPriority, highest first: priorities 3, 10 and 5 become 10, 5, 3, so
		// EntryCheckLine tries higher-priority rows first. List.Sort is unstable, so equal
		// priorities have no fixed order.
		mapEventGeneralList.Sort( (a, b) => {
			return ( b.AppearPriority - a.AppearPriority );
		});
		
		checkFunc = getUpdateFunc();
	}
	
	/// <summary>
	/// Returns the entry matching _uniqueKey, or a fresh cleared EventCharaInfo when the list is
	/// null or holds no match; callers treat a zero-length UniquKey as not found. With several
	/// matches the last one wins, since the loop does not break.
	/// </summary>
	EventCharaInfo findEventCharaInfo( string _uniqueKey, List<EventCharaInfo> _searchList )
	{
		EventCharaInfo retClass;
		retClass = new EventCharaInfo();
		retClass.Clear();
		
		if( _searchList == null )
			return retClass;
		
		foreach( EventCharaInfo itemClass in _searchList )
		{
			if( itemClass.UniquKey != _uniqueKey )
				continue;
			
			retClass = itemClass;
			
		}
		return retClass;
	}
	
	/// <summary>
	/// True when a live object already shows the same character as card _itemNo. It compares
	/// CharaNo, so a different card of the same character also counts. It returns false when
	/// _itemNo has no card, and objects without a DispCardDetail never match.
	/// </summary>
	bool FindObjectForItemNo( int _itemNo )
	{
		bool isFind = false;
		CardEntity	cardEnt = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>();
		CardDetail	detailObj = cardEnt.Find( _itemNo );
		for( int i = 0; i < objectList.Count; i++ )
		{
			EventObject		eventObj = objectList[i];
			CardDetail	cardObj = eventObj.DispCardDetail;
			if( cardObj == null || detailObj == null )
				continue;
			if( cardObj.CharaNo != detailObj.CharaNo )
				continue;
			isFind = true;
			break;
		}
		return isFind;
	}
	
	
	/// <summary>
	/// True when an object of the given type already carries this key; the same key under another
	/// type does not match.
	/// </summary>
	bool FindObjectForUniqueNo( FieldMapEventObjectType _type, string _uniqueKey )
	{
		bool isFind = false;
		
		for( int i = 0; i < objectList.Count; i++ )
		{
			FieldMapEventObjectBase	eventObj = objectList[i];
			
			if( eventObj.EventObjectType != _type )
				continue;
			if( eventObj.UniqueKey != _uniqueKey )
				continue;
			isFind = true;
			break;
		}
		return isFind;
	}
	
	/// <summary>
	/// True as soon as any object of the type is present.
	/// </summary>
	bool FindObjectForEventType( FieldMapEventObjectType _type )
	{
		bool isFind = false;

		for( int i = 0; i < objectList.Count; i++ )
		{
			FieldMapEventObjectBase	eventObj = objectList[i];
			if( eventObj.EventObjectType != _type )
				continue;
			isFind = true;
			break;
		}
		return isFind;
	}

    /// <summary>
    /// Collects every object of the type in list order into a new list, which the caller may change
    /// without touching objectList.
    /// </summary>
    public List<FieldMapEventObjectBase> FindEventObjectsForEventType( FieldMapEventObjectType _type)
    {
        List<FieldMapEventObjectBase> list = new List<FieldMapEventObjectBase>();

        for (int i = 0; i < objectList.Count; i++)
        {
            FieldMapEventObjectBase eventObj = objectList[i];
            if (eventObj.EventObjectType != _type)
                continue;
            list.Add(eventObj);
        }
        return list;
    }
    
    public bool FindItemObject()
    {
        return this.FindObjectForEventType(FieldMapEventObjectType.Item);
    }
	
	/// <summary>
	/// Counts objects of the type, including ones already flagged for deletion but not yet removed.
	/// </summary>
	int FindObjectForObjectType( FieldMapEventObjectType _type )
	{
		int	count = 0;
		
		for( int i = 0; i < objectList.Count; i++ )
		{
			FieldMapEventObjectBase	eventObj = objectList[i];
			
			if( eventObj.EventObjectType != _type )
				continue;
			count++;

		}
		return count;
	}
	
	
	/*
	 * 出現判定
	 */
	void EntryCheckItem()
	{
		// Spawns at most one item character per call: it walks the area's item list and stops
		// after the first entry that passes. An entry is skipped when its character is already
		// shown, when its key is already on the map as an Item, or when server time lies outside
		// its start and end, both inclusive.
		List<EventCharaInfo> itemList = EventCharaCache.ItemList( areaNo );
		
		MapeventItemViewEntity	eventEnt = SingletonBehaviour<Master>.Instance.FindEntity<MapeventItemViewEntity>();
		
		// Leaves when the cache has nothing for this area.
		if( itemList == null ) return;
		
		foreach( EventCharaInfo itemClass in itemList )
		{
			// The view row, found by EventItemViewNo, supplies the card, demo, locations and icon
			// for this entry.
			MapeventItemViewDetail	detailObj = eventEnt.Find( itemClass.EventItemViewNo );
			string uniqeKey = itemClass.UniquKey;
			int	    keyCode = itemClass.KeyCode;
			int 	itemNo     = detailObj.ViewItemNo;
			int		demoNo     = detailObj.PlayDemoNo;
			
			FieldMapEventObjectType eventObjType = FieldMapEventObjectType.Item;
			
			if( FindObjectForItemNo( itemNo) )
				continue;
			if( FindObjectForUniqueNo( eventObjType, uniqeKey ) )
				continue;
			
			
			DateTime startDate = itemClass.StartDate;
			DateTime endDate   = itemClass.EndDate;
			DateTime now = ServerTime.GetDateTime;
			
			if( startDate > now || endDate < now )
				continue;
			
			CardDetail	cardDetailObj = null;
			string dssName = string.Empty;
			// The model name is the card's DssBaseName when a card number is set, otherwise the
			// view row's ViewDssName, and "_m.dss" is then appended. If the card number has no
			// card, the name stays empty and becomes just the suffix.
			if( itemNo > 0 )
			{
				CardEntity	cardEnt = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>();		
				
				cardDetailObj = cardEnt.Find( itemNo );
				if( cardDetailObj != null )
					dssName = cardDetailObj.DssBaseName;
			}
			else {
				dssName	= detailObj.ViewDssName;
			}
			
			dssName += "_m.dss";
			
			// Each character gets its own wait value, drawn between 15 and 30.
			float	waitTime = UnityEngine.Random.Range( 15f, 30f );
			EventCharaItem		eventChara;
			eventChara = new EventCharaItem();
			eventChara.IconOffset= iconOffset;
			
			eventChara.AreaNo     = areaNo;
			eventChara.KeyCode = keyCode;
			eventChara.EventObjectType = FieldMapEventObjectType.Item;
			eventChara.UniqueKey = uniqeKey;
			eventChara.ItemNo = itemNo;
			eventChara.HomeAreaNo = areaNo;
			eventChara.DemoNo     = demoNo;
			eventChara.HomeLocationNo = detailObj.StartLocationBldgNo;
			eventChara.SubLocationNo  = detailObj.EndLocationBldgNo;
			eventChara.ViewIconNo     = detailObj.ViewIconNo;
			eventChara.MoveSpeed = 70.0f;
			eventChara.MoveWaitTime = waitTime;
			eventChara.CanvasRoot = canvasRoot;
			eventChara.DispCardDetail = cardDetailObj;
			// Init and Create run before the object is added to objectList and registered with the
			// touch, minimap and arrow agents.
			eventChara.Init( "CharaRoot", parent );
			eventChara.Create( dssName, Vector3.zero,false );
			objectList.Add( eventChara );

			SingletonBehaviour<MapTouchAgent>.Instance.AddTouchObject(eventChara);
			SingletonBehaviour<MiniMap>.Instance.AddObject(
				eventChara.RootObject,
				MiniMapObjectType.Chara,
				new Color( 0.99f, 0.188f, 0.0f )
			);
			SingletonBehaviour<ArrowAgent>.Instance.Entry(
				eventChara.RootObject,
				string.Empty,
				0.0f,
				new Vector3( 0.0f, 50.0f, 0.0f ),
				new Color( 0.99f, 0.188f, 0.0f ),
				Vector3.one
			);
			// Stops after one spawn, so a call adds at most one item character; the next candidate
			// waits for this check's next turn.
			break;
		}
	}
	
	/// <summary>
	/// Follows the same flow as the item check, using the area's battle list and spawning at most
	/// one quest character per call. Unlike the item check, it sets EpisodeNo and both cameras and
	/// does not assign AreaNo or KeyCode.
	/// </summary>
	void EntryCheckBattle()
	{
		List<EventCharaInfo> battleList = EventCharaCache.BattleList( areaNo );
		
		MapeventBattleEntity	eventEnt = SingletonBehaviour<Master>.Instance.FindEntity<MapeventBattleEntity>();
		
		if( battleList == null ) return;
		
		foreach( EventCharaInfo itemClass in battleList )
		{
			// The battle row is looked up by the entry's EventItemViewNo.
			MapeventBattleDetail	detailObj = eventEnt.Find( itemClass.EventItemViewNo );
			string uniqeKey = itemClass.UniquKey;
			int 	itemNo     = detailObj.ViewItemNo;
			int		demoNo     = detailObj.PlayDemoNo;
			int		episodeNo  = detailObj.StartEpisodeNo;
			
			FieldMapEventObjectType eventObjType = FieldMapEventObjectType.Battle;
			
			if( FindObjectForItemNo( itemNo) )
				continue;
			if( FindObjectForUniqueNo( eventObjType, uniqeKey ) )
				continue;
			
			
			DateTime startDate = itemClass.StartDate;
			DateTime endDate   = itemClass.EndDate;
			DateTime now = ServerTime.GetDateTime;
			
			if( startDate > now || endDate < now )
				continue;
			
			CardDetail	cardDetailObj = null;
			string dssName = string.Empty;
			if( itemNo > 0 )
			{
				CardEntity	cardEnt  = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>();				
				cardDetailObj      = cardEnt.Find( itemNo );
				if( cardDetailObj != null )
					dssName            = cardDetailObj.DssBaseName;
			}
			else {
				dssName	= detailObj.ViewDssName;
			}
			
			dssName += "_m.dss";
			
			float	waitTime = UnityEngine.Random.Range( 15f, 30f );
			EventCharaQuest		eventChara;
			eventChara = new EventCharaQuest();
			eventChara.IconOffset= iconOffset;
			
			eventChara.EventObjectType = FieldMapEventObjectType.Battle;
			eventChara.EpisodeNo  = episodeNo;
			// Both cameras are read from the map camera agent when the character is created.
			eventChara.Camera3D   = SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera;
			eventChara.UiCamera   = SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;
			
			eventChara.UniqueKey = uniqeKey;
			eventChara.ItemNo = itemNo;
			eventChara.HomeAreaNo = areaNo;
			eventChara.DemoNo     = demoNo;
			eventChara.HomeLocationNo = detailObj.StartLocationBldgNo;
			eventChara.SubLocationNo  = detailObj.EndLocationBldgNo;
			eventChara.ViewIconNo     = detailObj.ViewIconNo;
			eventChara.MoveSpeed = 70.0f;
			eventChara.MoveWaitTime = waitTime;
			eventChara.CanvasRoot = canvasRoot;
			eventChara.DispCardDetail = cardDetailObj;
			eventChara.Init( "CharaRoot", parent );
			eventChara.Create( dssName, Vector3.zero,false );
			objectList.Add( eventChara );
			SingletonBehaviour<MapTouchAgent>.Instance.AddTouchObject(eventChara);
			SingletonBehaviour<MiniMap>.Instance.AddObject(
				eventChara.RootObject,
				MiniMapObjectType.Chara,
				new Color( 0.99f, 0.188f, 0.0f )
			);
			SingletonBehaviour<ArrowAgent>.Instance.Entry(
				eventChara.RootObject,
				string.Empty,
				0.0f,
				new Vector3( 0.0f, 50.0f, 0.0f ),
				new Color( 0.99f, 0.188f, 0.0f ),
				Vector3.one
			);
			// At most one battle spawn per call.
			break;
		}
	}
	
	/// <summary>
	/// Spawns at most one special-event character from the initialize snapshot. A detail qualifies
	/// when it is not null, belongs to this area, has ViewType 1, its character and key are not
	/// already on the map, and server time is inside its window.
	/// </summary>
	void EntryCheckEventChara()
	{
		for( int i = 0; i < activeSpecialDetailList.Count; i++ )
		{
			SpecialDetail	detailObj = this.activeSpecialDetailList[ i ];
			if( detailObj == null )
				continue;
			if( detailObj.AppearAreaNo != areaNo )
				continue;
			if( detailObj.ViewType != 1 )
				continue;
			
			// The key is SpecialNo as decimal text, so 120 becomes "120"; RemoveCheckEventChara
			// compares EventSpecialNo against it in the same text form.
			string uniqeKey = detailObj.SpecialNo + string.Empty;
			int 	itemNo     = detailObj.ViewItemNo;
			int		demoNo     = detailObj.PlayDemoNo;
			int		episodeNo  = detailObj.StartEpisodeNo;
			
			FieldMapEventObjectType eventObjType = FieldMapEventObjectType.Event;
			
			if( FindObjectForItemNo( itemNo) )
				continue;
			if( FindObjectForUniqueNo( eventObjType, uniqeKey ) )
				continue;
			
			
			DateTime startDate = detailObj.StartDate;
			DateTime endDate   = detailObj.EndDate;
			DateTime now = ServerTime.GetDateTime;
			
			if( startDate > now || endDate < now )
				continue;
			
			CardDetail	cardDetailObj = null;
			string dssName = string.Empty;
			if( itemNo > 0 )
			{
				CardEntity	cardEnt  = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>();				
				cardDetailObj      = cardEnt.Find( itemNo );
				if( cardDetailObj != null )
					dssName            = cardDetailObj.DssBaseName;
			}
			else {
				dssName	= detailObj.ViewDssName;
			}
			
			dssName += "_m.dss";
			
			float	waitTime = UnityEngine.Random.Range( 15f, 30f );
			EventCharaQuest		eventChara;
			eventChara = new EventCharaQuest();
			eventChara.IconOffset= iconOffset;
			
			eventChara.EventObjectType = FieldMapEventObjectType.Event;
			eventChara.EpisodeNo  = episodeNo;
			eventChara.Camera3D   = SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera;
			eventChara.UiCamera   = SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera;
			
			eventChara.UniqueKey = uniqeKey;
			eventChara.ItemNo = itemNo;
			eventChara.HomeAreaNo = areaNo;
			eventChara.DemoNo     = demoNo;
			eventChara.HomeLocationNo = detailObj.StartLocationBldgNo;
			eventChara.SubLocationNo  = detailObj.EndLocationBldgNo;
			eventChara.ViewIconNo     = detailObj.ViewIconNo;
			// The window end is passed to the object, and the display flag is turned on only for
			// icon 7.
			eventChara.EndEventTime   = endDate;
			eventChara.DisplayEventTime = (eventChara.ViewIconNo == 7);
			eventChara.MoveSpeed = 70.0f;
			eventChara.MoveWaitTime = waitTime;
			eventChara.CanvasRoot = canvasRoot;
			eventChara.DispCardDetail = cardDetailObj;
			eventChara.Init( "CharaRoot", parent );
			eventChara.Create( dssName, Vector3.zero,false );
			objectList.Add( eventChara );
			SingletonBehaviour<MapTouchAgent>.Instance.AddTouchObject(eventChara);
			SingletonBehaviour<MiniMap>.Instance.AddObject(
				eventChara.RootObject,
				MiniMapObjectType.Chara,
				new Color( 0.99f, 0.188f, 0.0f )
			);
			SingletonBehaviour<ArrowAgent>.Instance.Entry(
				eventChara.RootObject,
				string.Empty,
				0.0f,
				new Vector3( 0.0f, 50.0f, 0.0f ),
				new Color( 0.99f, 0.188f, 0.0f ),
				Vector3.one
			);
			break;
		}
	}
	
	/// <summary>
	/// Spawns at most one general character, trying rows in priority order. Rows with no demo
	/// become Audience and rows with a demo become Line. Because the type is part of the duplicate
	/// check, each row's key is looked up under the type it would spawn as.
	/// </summary>
	void EntryCheckLine()
	{
		foreach( MapeventGeneralDetail detailObj in mapEventGeneralList )
		{
			string uniqeKey = detailObj.MapeventGeneralNo + string.Empty;
			int 	itemNo     = detailObj.ViewItemNo;
			int		demoNo     = detailObj.PlayDemoNo;		
			
			if( FindObjectForItemNo( itemNo) )
				continue;
			
			FieldMapEventObjectType eventObjType = FieldMapEventObjectType.Audience;
			if( demoNo <= 0 )
				eventObjType = FieldMapEventObjectType.Audience;
			else
				eventObjType = FieldMapEventObjectType.Line;
				
			if( FindObjectForUniqueNo( eventObjType, uniqeKey ) )
				continue;
			
			
			// Server time must be inside the row's window, both ends inclusive.
			DateTime startDate = detailObj.StartDate;
			DateTime endDate   = detailObj.EndDate;
			DateTime now = ServerTime.GetDateTime;
			
			if( startDate > now || endDate < now )
				continue;
			
			// Audience and Line objects share the same setup below.
			EventObject		eventChara = null;
			if( eventObjType == FieldMapEventObjectType.Audience )
				eventChara = new EventCharaAudience();
			else
				eventChara = new EventCharaLine();
			
			CardDetail	cardDetailObj = null;
			string dssName = string.Empty;
			if( itemNo > 0 )
			{
				CardEntity	cardEnt  = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>();                    
				cardDetailObj      = cardEnt.Find( itemNo );
				if( cardDetailObj != null )
					dssName            = cardDetailObj.DssBaseName;
			}
			else {
				dssName	= detailObj.ViewDssName;
			}
			
			dssName += "_m.dss";
			
			
			float	waitTime = UnityEngine.Random.Range( 15f, 30f );
			eventChara.IconOffset= iconOffset;
			
			eventChara.UniqueKey = uniqeKey;
			eventChara.EventObjectType = eventObjType;
			eventChara.ItemNo = itemNo;
			eventChara.HomeAreaNo = areaNo;
			eventChara.DemoNo     = demoNo;
			eventChara.HomeLocationNo = detailObj.StartLocationBldgNo;
			eventChara.SubLocationNo  = detailObj.EndLocationBldgNo;
			eventChara.ViewIconNo     = detailObj.ViewIconNo;
			eventChara.MoveSpeed = 70.0f;
			eventChara.MoveWaitTime = waitTime;
			eventChara.CanvasRoot = canvasRoot;
			eventChara.DispCardDetail = cardDetailObj;
			eventChara.Init( "CharaRoot", parent );
			eventChara.Create( dssName, Vector3.zero,false );
			objectList.Add( eventChara );
			// Only Line characters become touchable; neither kind is added to the minimap or arrow
			// agents.
			if( eventObjType == FieldMapEventObjectType.Line )
			{
				SingletonBehaviour<MapTouchAgent>.Instance.AddTouchObject(eventChara);
			}
			break;
		}
		
		
	}
	
	/// <summary>
	/// Keeps at most one friend helper on the map: it returns when one is already present, counting
	/// one flagged for deletion.
	/// </summary>
	void EntryCheckHelper()
	{
		int cnt = 1;
		int count = this.FindObjectForObjectType( FieldMapEventObjectType.Friend );
		if( cnt <= count )
			return;
		
		List<HelperClass>	helpers = HelperCache.GetAll();
		// A Fisher–Yates shuffle of a copy of the helper list, so each call scans helpers in a
		// fresh random order. With three helpers, ln goes to 2 and then 1: index 2 is swapped with
		// a random index in 0..2, then index 1 with one in 0..1.
		var rand = new System.Random();
		HelperClass[]			helperAry = helpers.ToArray();
		int	ln = helperAry.Length;
		while (ln > 1) 
		{  
			--ln;  
			int k = rand.Next(ln + 1);  
			HelperClass tmp = helperAry[k];
			helperAry[k] = helperAry[ln];  
			helperAry[ln] = tmp;  
		}
		
		LocationEntity	locationEntity = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>();
		bool	boolRand = false;
		// Range(0, 2) on ints excludes 2, so boolRand is true or false with equal odds. True
		// prefers FriendStatus 3 and false prefers 0.
		boolRand = (UnityEngine.Random.Range( 0, 2 ) == 0)?false:true;
		
		HelperClass	helperClass = null;
		HelperClass fsHelperClass = null;
		for( int i = 0; i < helperAry.Length; i++ )
		{
			HelperClass 	helper = helperAry[ i ];
			// Campaign friends, and helpers whose location is missing or lies in another area, are
			// never chosen.
			if( helper.IsCampaignFriend() )
				continue;
			int	helperLocationNo = helper.LocationNo;
			
			//　位置は表示エリアIDで探さない
			LocationDetail	locationDetail = locationEntity.Find( helperLocationNo );
			if(locationDetail == null)
				continue;
			if( locationDetail.AreaNo != areaNo )
				continue;
			
			// Remembers the latest in-area helper with status 0 or 3 as a fallback for when the
			// preferred status never appears.
			if( helper.FriendStatus == 0 || helper.FriendStatus == 3 )
			{
				fsHelperClass = helper;
			}
				
			if( boolRand == true )
			{
				if( helper.FriendStatus == 3 )
				{
					helperClass = helper;
					break;
				}
			}
			else {
				if( helper.FriendStatus == 0 )
				{
					helperClass = helper;
					break;
				}
			}
			
			// The fallback is taken only when the loop reaches the final shuffled helper without
			// skipping it. Example: with boolRand true and shuffled statuses 0 then 0, no status 3
			// is found, fsHelperClass holds the second helper, and at i == 1 that helper is
			// chosen. If the last helper is a campaign friend or in another area, the continue
			// above skips this step and no helper is chosen.
			if( i == helperAry.Length - 1 )
			{
				if( fsHelperClass != null )
				{
					helperClass = fsHelperClass;
					break;
				}
			}
		}
		
		if( helperClass == null )
			return;
		
		// FriendCode becomes the key that RemoveCheckHelper later looks up in HelperCache.
		string uniqeKey = helperClass.FriendCode;
		
		int itemNo = helperClass.LeaderCard.ItemNo;
		int demoNo = 0;
		
		int locationNo = helperClass.LocationNo;
		
		// A helper whose leader card number is not positive is not shown.
		if( itemNo <= 0 )
			return;
		
		FieldMapEventObjectType eventObjType = FieldMapEventObjectType.Friend;
		
		EventCharaHelper		eventChara;
		eventChara = new EventCharaHelper();
		
		
		CardDetail	cardDetailObj = null;
		CardEntity	cardEnt  = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>();				
		// The model name is the leader card's DssBaseName with "_m.dss" appended.
		string dssName            = cardEnt.Find( itemNo ).DssBaseName;
		
		dssName += "_m.dss";
		
		float	waitTime = UnityEngine.Random.Range( 15f, 30f );
		eventChara.IconOffset= iconOffset;
		
		eventChara.UniqueKey = uniqeKey;
		eventChara.EventObjectType = eventObjType;
		eventChara.ItemNo = itemNo;
		eventChara.HomeAreaNo = areaNo;
		eventChara.DemoNo     = demoNo;
		eventChara.HomeLocationNo = locationNo;
		eventChara.SubLocationNo  = 0;
		eventChara.ViewIconNo     = 6;
		eventChara.MoveSpeed = 70.0f;
		eventChara.MoveWaitTime = waitTime;
		eventChara.CanvasRoot = canvasRoot;
		eventChara.PlayerText = helperClass.Player_Name;
		// DispCardDetail stays null, so FindObjectForItemNo never matches the helper, and other
		// characters of the same chara may still spawn alongside it.
		eventChara.DispCardDetail = cardDetailObj;
		eventChara.Init( "CharaRoot", parent );
		eventChara.Create( dssName, Vector3.zero,false );
		objectList.Add( eventChara );
		
		// Helpers are touchable but get no minimap or arrow entry.
		SingletonBehaviour<MapTouchAgent>.Instance.AddTouchObject(eventChara);
	}
	
	
	/*
	 * 消滅判定
	 */
	void RemoveCheckLine()
	{
		// Flags general characters whose row's window no longer contains server time. Keys were
		// built from MapeventGeneralNo, so int.Parse turns them back into row numbers. If the row
		// is missing from master data, the object is left in place.
		MapeventGeneralEntity	entity = SingletonBehaviour<Master>.Instance.FindEntity<MapeventGeneralEntity>();
		for( int i = 0; i < objectList.Count; i++ )
		{
			EventObject		eventObj = objectList[i];
			
			// Objects already flagged are skipped, so DeleteRequest is not called again.
			if( eventObj.IsDereteRequest() )
				continue;
			if(eventObj.EventObjectType != FieldMapEventObjectType.Audience && 
				eventObj.EventObjectType != FieldMapEventObjectType.Line)
				continue;
			string uniqeKey = eventObj.UniqueKey;
			MapeventGeneralDetail	detailObj = entity.Find( int.Parse( uniqeKey ) );
			if( detailObj == null )
				continue;
			
			DateTime startDate = detailObj.StartDate;
			DateTime endDate   = detailObj.EndDate;
			DateTime now = ServerTime.GetDateTime;
			
			if( startDate <= now && endDate >= now )
				continue;
			
			eventObj.DeleteRequest();
		}
	}
	
	/// <summary>
	/// Flags item characters whose entry has left the area's item list, or whose window no longer
	/// contains server time.
	/// </summary>
	void RemoveCheckItem()
	{
		List<EventCharaInfo> itemList = EventCharaCache.ItemList( areaNo );

		for( int i = 0; i < objectList.Count; i++ )
		{
			EventObject		eventObj = objectList[i];
			
			if( eventObj.IsDereteRequest() )
				continue;
			if( eventObj.EventObjectType != FieldMapEventObjectType.Item )
				continue;
			string uniqeKey = eventObj.UniqueKey;
			
			EventCharaInfo	itemClass  = findEventCharaInfo( uniqeKey, itemList );
			// A zero-length key means findEventCharaInfo found nothing, which includes the case
			// where the list itself is null.
			if( itemClass.UniquKey.Length <= 0 ) {
				eventObj.DeleteRequest();
				continue;
			}
			
			DateTime startDate = itemClass.StartDate;
			DateTime endDate   = itemClass.EndDate;
			DateTime now = ServerTime.GetDateTime;
			
			if( startDate <= now && endDate >= now )
				continue;
			
			eventObj.DeleteRequest();
		}
	}
	
	/// <summary>
	/// Applies the item removal rule to Battle objects, using the area's battle list.
	/// </summary>
	void RemoveCheckBattle()
	{
		List<EventCharaInfo> battleList = EventCharaCache.BattleList( areaNo );

		for( int i = 0; i < objectList.Count; i++ )
		{
			EventObject		eventObj = objectList[i];
			
			if( eventObj.IsDereteRequest() )
				continue;
			if( eventObj.EventObjectType != FieldMapEventObjectType.Battle)
				continue;
			string uniqeKey = eventObj.UniqueKey;
			
			EventCharaInfo	battleClass  = findEventCharaInfo( uniqeKey, battleList );
			if( battleClass.UniquKey.Length <= 0 ) {
				eventObj.DeleteRequest();
				continue;
			}
			
			DateTime startDate = battleClass.StartDate;
			DateTime endDate   = battleClass.EndDate;
			DateTime now = ServerTime.GetDateTime;
			
			if( startDate <= now && endDate >= now )
				continue;
			
			eventObj.DeleteRequest();
		}
	}
	
	/// <summary>
	/// Flags event characters whose special is gone from the live SpQuestCache list or from
	/// SpecialEntity, or whose window has passed or not yet begun.
	/// </summary>
	void RemoveCheckEventChara()
	{
		SpecialEntity	specialEntity = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>();
		List<SpQuestClass>	classList    = SpQuestCache.SpQuestClassList;
		
		for( int i = 0; i < objectList.Count; i++ )
		{
			EventObject		eventObj = objectList[i];
			
			if( eventObj.IsDereteRequest() )
				continue;
			if( eventObj.EventObjectType != FieldMapEventObjectType.Event )
				continue;
			string uniqeKey = eventObj.UniqueKey;
			
			SpQuestClass	specialClass = null;
			// Matches by text, comparing EventSpecialNo in decimal form with the key written by
			// EntryCheckEventChara.
			foreach( SpQuestClass	temp in classList )
			{
				string checkKey = temp.EventSpecialNo + string.Empty;
				if( checkKey != uniqeKey )
					continue;
				specialClass = temp;
				break;
			}
			
			if( specialClass == null )
			{
				eventObj.DeleteRequest();
				continue;
			}
			int	specialNo = specialClass.EventSpecialNo;
			
			SpecialDetail specialDetail	= specialEntity.Find( specialNo );
			if( specialDetail == null )
			{
				eventObj.DeleteRequest();
				continue;
			}
			
			DateTime startDate = specialDetail.StartDate;
			DateTime endDate   = specialDetail.EndDate;
			DateTime now = ServerTime.GetDateTime;
			
			if( startDate <= now && endDate >= now )
				continue;
			
			eventObj.DeleteRequest();
		}
	}
	
	/// <summary>
	/// Flags a friend once HelperCache no longer has its FriendCode; area and time are not
	/// rechecked.
	/// </summary>
	void RemoveCheckHelper()
	{
		int count = this.FindObjectForObjectType( FieldMapEventObjectType.Friend );
		if( count <= 0 )
			return;
		
		for( int i = 0; i < objectList.Count; i++ )
		{
			EventObject 	eventObj = objectList[i];
			if( eventObj.IsDereteRequest() )
				continue;
			if( eventObj.EventObjectType != FieldMapEventObjectType.Friend )
				continue;
			
			HelperClass helper = HelperCache.Find( eventObj.UniqueKey );
			
			if( helper == null )
			{
				eventObj.DeleteRequest();
				continue;
			}
			
			continue;
		}
	}
	
	/// <summary>
	/// Runs the current check and then moves to the next, so exactly one check runs per frame while
	/// checkFunc is set.
	/// </summary>
	void updateCheck( float _deltaTime )
	{
		if( checkFunc == null )
			return;
		
		checkFunc.Invoke();
		
		checkFunc = getUpdateFunc();
	}
	
	/// <summary>
	/// Walks backward so that removing an entry does not skip the one after it. An object is torn
	/// down when it reports IsDelete or its RootObject is null; flagged objects stay in the list,
	/// and still block duplicates, until then.
	/// </summary>
	void updateDelete( float _deltaTime )
	{
		for( int i = objectList.Count -1; i >= 0; i-- )
		{
			EventObject		eventObj = (EventObject)objectList[i];
			if( eventObj.IsDelete == false && eventObj.RootObject != null  )
				continue;
			
        	SingletonBehaviour<ArrowAgent>.Instance.Remove( eventObj.RootObject );
			SingletonBehaviour<MiniMap>.Instance.RemoveObject( eventObj.RootObject );
			SingletonBehaviour<MapTouchAgent>.Instance.RemoveTouchObject( eventObj );
			
			eventObj.Final();
			objectList.Remove( eventObj );
		}
	}
	
	
	
	/// <summary>
	/// Deletion runs before the check, so objects that finished last frame are gone before an entry
	/// check scans objectList. Then every remaining object, including one just spawned, updates
	/// with the map and UI cameras.
	/// </summary>
	void Update()
	{
		float	deltaTime = Time.deltaTime;
		
		updateDelete( deltaTime );
		updateCheck( deltaTime );
		
		for( int i = 0; i < objectList.Count; i++ )
		{
			objectList[i].Update( SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera, SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera, deltaTime );
		}
	}
	
	/// <summary>
	/// Repeats Update's per-object pass for late work, which Unity runs after all Update calls in
	/// the frame.
	/// </summary>
	void LateUpdate()
	{
		float	deltaTime = Time.deltaTime;
		for( int i = 0; i < objectList.Count; i++ )
		{
			objectList[i].LateUpdate( SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera, SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera, deltaTime );
		}
	}
}
