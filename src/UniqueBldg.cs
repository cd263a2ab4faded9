/*
 * Shows one location's building on the field map. The building sprite and its shadow sit in the 3D
 * map, and the name, unlock-state and event badges sit on the UI canvas. Create stores the
 * position and location number and asks FieldMapObjectCreator for five pooled objects;
 * loadEndDelegate then takes them in request order, parents them and fills in sprites and text.
 * Update runs the effect spawns, tap scaling, badge switching and name colour. LateUpdate projects
 * the root into UI space, places the plates there and picks up unlock-state and event changes from
 * LocationAgent. Final returns the pooled objects and unregisters from MiniMap and ArrowAgent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using PRIROVEL.Engine;
using TextUtil = PRIROVEL.Utility.Text;

public class UniqueBldg : FieldMapTouchObject
{
    //---static
    private static int EvoItemStart  = 3000000;
	private static int EvoItemEnd    = 3999999;
    /// <summary>
    /// Location number that shows the Deniro badge whenever it has no special event.
    /// updateSwitchPlate counts it as having an event unless it is locked.
    /// </summary>
    private static int DeniroNo      = 20013;

    // location--------------------
    // locationNo
    private int  locationNo        = 0;
    public int   LocationNo{
        get{ return locationNo;}
    }

    // effect----------------------
    private bool enableEffect   = false;
    /// <summary>
    /// Becomes true only at the end of a load whose detail has a nonempty EffectName;
    /// updateEffectEntry does nothing while it is false.
    /// </summary>
    public  bool EnableEffect{get { return enableEffect;}}
    
    //---------------------
    // cache
    //---------------------
    private GameObject spritePlate            = null;     // bldg picture
    private GameObject namePlate              = null;     // bldg name
    private GameObject shadow                 = null;     // bldg shadow picture
    private GameObject statePlate             = null;     // unlock state
    private GameObject eventPlate             = null;     // event display
    private Animation  stateAnimation         = null;     // statePlate animation
    private Text       eventTime              = null;     // event time

    /// <summary>
    /// Last SpecialNo taken from LocationAgent. updateEventPlate reloads the event badge only when
    /// this differs, and updateSwitchPlate treats values above 0 as an active event.
    /// </summary>
    private int        specialNo              = 0;
    /// <summary>
    /// Set by Final and cleared by Create, so a load callback that arrives after removal is
    /// dropped.
    /// </summary>
    private bool       isRemove               = false;
    /// <summary>
    /// Seconds left until the next effect spawn. It starts at 0, so the first unlocked frame with
    /// the building on screen spawns at once.
    /// </summary>
    private float      entryTime              = 0f;
    /// <summary>
    /// Set by Tap and cleared at the end of every updateTap, so the enlarged scale is held only
    /// while Tap keeps being called each frame.
    /// </summary>
    private bool       isTap                  = false;

    private SpecialDetail specialDetail       = null;

    // switching state plate and event plate
    private float          nowSwitchTime      = 0f;
    /// <summary>
    /// Chooses which badge the next switch shows when both apply: 0 shows the state plate and 1 the
    /// event plate. It flips each time nowSwitchTime runs out.
    /// </summary>
    private int            plateType          = 0;

    //+++++++++++++++++++++
    // const
    //+++++++++++++++++++++
    private Vector3                rootPosition = Vector3.zero;      // relative position to parent
    private Vector3                namePosition = Vector3.zero;      // name 2D position 
    /// <summary>
    /// Last unlock state drawn on the state plate. It starts at Default, and updateStatePlate syncs
    /// it from LocationAgent.
    /// </summary>
    private LocationUnlockState    unlockState  = LocationUnlockState.Default;     // location state
    /// <summary>
    /// MinValue means no end time is known, and the countdown text is then left empty.
    /// </summary>
    private DateTime               eventEndTime = DateTime.MinValue;    // event end time
    private FieldMapObjectType     effectType   = FieldMapObjectType.MapEffect1;  // effect type
    /// <summary>
    /// Size the building grows toward while tapped, as a multiple of baseScale.
    /// </summary>
    private float                  maxScaleRate = 1.2f;                 // tap animation
    /// <summary>
    /// Set from the detail's BldgScale values in loadEndDelegate; updateTap eases back to it.
    /// </summary>
    private Vector3                baseScale    = Vector3.zero;

    /// <summary>
    /// Seconds each badge stays visible while the state and event badges alternate.
    /// </summary>
    private float SwitchTime = 2f;

    //--------------------------
    // init
    //--------------------------
    public override void Init( string _rootName , GameObject _parent )
    {
        base.Init( _rootName , _parent );

        // Billboard touch type is used for this building.
        TouchType = MapTouchType.Billboard;
    }

    //--------------------------
    // final
    //--------------------------
    public override void Final()
    {
        // Each pooled part is handed back to the creator by its instance ID. A part is skipped if
        // it was never loaded or if the creator is gone.
        if( spritePlate     != null && FieldMapObjectCreator.Instance != null ) FieldMapObjectCreator.Instance.UnUseObject( FieldMapObjectType.BldgPlate ,     spritePlate.GetInstanceID() );
        if( namePlate       != null && FieldMapObjectCreator.Instance != null ) FieldMapObjectCreator.Instance.UnUseObject( FieldMapObjectType.BldgName ,      namePlate.GetInstanceID() );
        if( shadow          != null && FieldMapObjectCreator.Instance != null ) FieldMapObjectCreator.Instance.UnUseObject( FieldMapObjectType.BldgShadow ,    shadow.GetInstanceID() );
        if( statePlate      != null && FieldMapObjectCreator.Instance != null ) FieldMapObjectCreator.Instance.UnUseObject( FieldMapObjectType.BldgState ,     statePlate.GetInstanceID() );
        if( eventPlate      != null && FieldMapObjectCreator.Instance != null ) FieldMapObjectCreator.Instance.UnUseObject( FieldMapObjectType.BldgEvent ,     eventPlate.GetInstanceID() );

        // The root may have been registered with MiniMap and ArrowAgent by updateStatePlate, so it
        // is removed from both here.
        SingletonBehaviour<MiniMap>.Instance.RemoveObject(rootObject);
        SingletonBehaviour<ArrowAgent>.Instance.Remove(rootObject);
        // Flags any pending load callback to stop before base.Final runs.
        isRemove        = true;

        base.Final();
    }

    // create bldg
    public void Create( LocationBldgDetail _detail , Vector3 _position )
    {
        // Returns before changing any state if there is no root object or no creator.
        if( rootObject == null )                           return;
        if( FieldMapObjectCreator.Instance == null )   return;

        rootPosition = _position;
        
        // Offset of the name plate from the projected root position; the state and event plates
        // use it as well.
        namePosition = new Vector3( _detail.BldgNameOffsetX , _detail.BldgNameOffsetY , _detail.BldgNameOffsetZ );

        rootObject.transform.position = rootPosition;

        locationNo = _detail.LocationNo;

        // The order matters: loadEndDelegate reads ResultObjects by index 0 to 4 in this same
        // order.
        var list = new List<FieldMapObjectType>();
        list.Add( FieldMapObjectType.BldgPlate );
        list.Add( FieldMapObjectType.BldgName );
        list.Add( FieldMapObjectType.BldgShadow );
        list.Add( FieldMapObjectType.BldgState );
        list.Add( FieldMapObjectType.BldgEvent );

        // The detail is passed as request data so that loadEndDelegate can read it back.
        FieldMapObjectCreator.Instance.Request( list , true , new FieldMapCreateEndDelegate(loadEndDelegate) , _detail );

        enableEffect = false;
        // effectType changes only for a nonempty name, otherwise the previous or default type
        // stays. enableEffect is turned on later, in the callback.
        if( _detail.EffectName.Length > 0 )
        {
            effectType = FieldMapObjectCreator.Instance.GetFieldMapObjectType( _detail.EffectName );
        }

        isRemove = false;
    }

    private void loadEndDelegate(FieldMapCreateRequest _request)
    {
        // Drops the result if the building was removed, the load failed, the root or creator is
        // gone, or the object has been finalized.
        if( isRemove )                   return;
        if( _request.IsFailed )          return;
        if( rootObject == null )         return;     // parent object null
        if( FieldMapObjectCreator.Instance == null ) return;
        if( isFinal )                                return;

        var detail      = _request.Data as LocationBldgDetail;

        var entity      = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>();
        // The location master supplies the display name; without an entry the pooled objects are
        // left unset.
        var locDetail   = entity.Find( detail.LocationNo );
        if( locDetail == null )     return;

        // bldg picture
        spritePlate     = FieldMapObjectCreator.Instance.UseObject( FieldMapObjectType.BldgPlate , 
                                                                    _request.ResultObjects[0] );
        namePlate       = FieldMapObjectCreator.Instance.UseObject( FieldMapObjectType.BldgName , 
                                                                    _request.ResultObjects[1] );
        shadow          = FieldMapObjectCreator.Instance.UseObject( FieldMapObjectType.BldgShadow , 
                                                                    _request.ResultObjects[2] );
        statePlate      = FieldMapObjectCreator.Instance.UseObject( FieldMapObjectType.BldgState , 
                                                                    _request.ResultObjects[3] );
        eventPlate      = FieldMapObjectCreator.Instance.UseObject( FieldMapObjectType.BldgEvent , 
                                                                    _request.ResultObjects[4] );
        
        // picture
        var spPlate                 = spritePlate;
        spritePlate.transform.name  = spPlate.name    = 
            FieldMapObjectCreator.Instance.GetResourceName( FieldMapObjectType.BldgPlate );        
        // The sprite is placed on the Map3D layer and parented at the root's origin with no
        // rotation.
        GameObjectExtensions.Extensions.SetLayerRecursively( spritePlate , "Map3D");
        spritePlate.transform.parent          = rootObject.transform;
        spritePlate.transform.localEulerAngles      = Vector3.zero;
        spritePlate.transform.localPosition         = Vector3.zero;
        
        // The same value becomes baseScale, so the tap animation eases back to this size.
        spritePlate.transform.localScale            = baseScale = new Vector3( detail.BldgScaleX , 
                                                                               detail.BldgScaleY , 
                                                                               detail.BldgScaleZ );
        
        var shdw                  = shadow;
        shadow.transform.name     = shdw.name         =
            FieldMapObjectCreator.Instance.GetResourceName( FieldMapObjectType.BldgShadow );
        // The shadow becomes a sibling of the root rather than a child. Its position is the root's
        // local position plus the detail's offset, so it does not take on the root's own scale.
        shadow.transform.parent   = rootObject.transform.parent;
        shadow.transform.localPosition   = rootObject.transform.localPosition + new Vector3( detail.BldgShadowOffsetX , detail.BldgShadowOffsetY , detail.BldgShadowOffsetZ );
        shadow.transform.localScale      = new Vector3( detail.BldgShadowScaleX , detail.BldgShadowScaleY , detail.BldgShadowScaleZ );
        
        var nmPlate                 = namePlate;
        namePlate.transform.name    = nmPlate.name        = 
            FieldMapObjectCreator.Instance.GetResourceName( FieldMapObjectType.BldgName );
        // The three UI plates are moved under the canvas and keep their world position; LateUpdate
        // sets their real positions each frame.
        namePlate.transform.SetParent( canvasRoot.transform , true );
        // Despite the variable name, this is the name plate's Text, which receives the location
        // name.
        var scale                   = namePlate.GetComponent<Text>();
        if( scale != null )
        {
            scale.text = locDetail.Name;
        }

        var sttPlate               = statePlate;
        statePlate.transform.name  = sttPlate.name   = 
            FieldMapObjectCreator.Instance.GetResourceName( FieldMapObjectType.BldgState );
        statePlate.transform.SetParent( canvasRoot.transform , true );

        var evPlate                 = eventPlate;
        eventPlate.transform.name   = evPlate.name   = 
            FieldMapObjectCreator.Instance.GetResourceName( FieldMapObjectType.BldgEvent );
        eventPlate.transform.SetParent( canvasRoot.transform , true );

        // Countdown text inside the event plate, written by updateEventPlate.
        eventTime                   = GameObjectExtensions.Extensions.FindChild( eventPlate , "Time" ).GetComponent<Text>();

        // ChangeSprite must run after the local scale is set above, because it multiplies the
        // sprite size by that scale.
        ChangeSprite( detail );
        ChangeState( unlockState );
        // The event badge starts blank. updateEventPlate sets the real badge once LocationAgent
        // reports a SpecialNo that differs from the cached one.
        ChangeEvent( null );

        // deniro
        if( locationNo == DeniroNo )
        {
            // The Deniro badge replaces the blank event badge straight away.
            ChangeDeniro();
        }

        // effect
        if( detail.EffectName.Length > 0 )
        {
            enableEffect = true;
        }

        // All parts are switched on here; updateSwitchPlate then hides whichever badges do not
        // apply on the next Update.
        spritePlate.SetActive( true );
        namePlate.SetActive( true );
        shadow.SetActive( true );
        statePlate.SetActive( true );
        eventPlate.SetActive( true );

        var anim    = spritePlate.GetComponent<Animation>();
        if( anim != null )
        {
            // A UseAnimation of 0 stops the clip. Any other value starts treeAnimation at a random
            // time between 0.5 and the clip length, so that buildings do not sway in step.
            if( detail.UseAnimation == 0 )
            {
                anim.Stop();
            }
            else
            {
                anim.Play( "treeAnimation" );
                anim["treeAnimation"].time = UnityEngine.Random.Range(0.5f , anim["treeAnimation"].length );
            }
        }
    }

    // change sprite
    private void ChangeSprite( LocationBldgDetail _detail )
    {
        var root            = spritePlate;
        Sprite sprite       = null;
        var bundleName      = "map_bldg_unique_atlas";
        // load sprite
        var sp              = ResourceManager.Instance.LoadAll( bundleName , _detail.BldgTextureName,
                                                      typeof(Sprite), FieldMap.ResourcesTagName);
        if( sp != null )    sprite = sp as Sprite;
        // If the sprite is missing, the error is logged and the renderer and the stored size are
        // left unchanged.
        if( sprite == null )
        {
            Debug.LogError( "UniqueBild not found texture> LocationBldgNo:" + _detail.LocationBldgNo + " textureName:" + _detail.BldgTextureName);
            return;
        }

        float baseWidth     = sprite.rect.width;
        float baseHeight    = sprite.rect.height;
        // Size in world units. For example, a 200-pixel-wide sprite at scale x 1.5 gives a width
        // of 300.
        rootObjectWidth     = baseWidth * root.transform.localScale.x;
        rootObjectHeight    = baseHeight * root.transform.localScale.y;

        SpriteRenderer renderer     = root.GetComponent<SpriteRenderer>();
        renderer.sprite             = sprite;
    }

    // change state plate
    private void ChangeState( LocationUnlockState _state )
    {
        var root            = statePlate;

        Sprite sprite       = null;
        // texture name
        var textureName     = string.Empty;
        // Only New and Next show an icon. Lock, Default and any other state load the alpha_dot
        // sprite.
        switch( _state )
        {
            case LocationUnlockState.Lock:
                textureName = "alpha_dot";
                break;
                
            case LocationUnlockState.New:
                textureName = "ui_icon_new02";
                break;
                
            case LocationUnlockState.Next:
                textureName = "ui_icon_next02";
                break;
                
            default:
                textureName = "alpha_dot";
                break;

        }
        var bundleName      = "common";
        // load sprite
        var sp              = ResourceManager.Instance.LoadAll( bundleName , textureName,
                                                             typeof(Sprite), FieldMap.ResourcesTagName);
        if( sp != null )    sprite = sp as Sprite;
        // If loading fails, the plate keeps its previous sprite and size.
        if( sprite == null )            return;

        float baseWidth     = sprite.rect.width;
        float baseHeight    = sprite.rect.height;

        Image image         = root.GetComponent<Image>();
        image.sprite        = sprite;
        RectTransform rect  = root.GetComponent<RectTransform>();
        // The plate is sized to the sprite's pixel size.
        rect.sizeDelta      = new Vector2( baseWidth , baseHeight );

        // Cached from the state plate after each change.
        stateAnimation      = root.GetComponent<Animation>();
    }

    // get event plate name
    private string getPlateName( SpecialDetail _detail )
    {
        // DropItemType 1 and 2 each choose an assault icon. Type 3, any other type or a missing
        // episode returns an empty name.
        var name          = string.Empty;

        var episodeEntity = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>();
        var findEpisode   = episodeEntity.Find( _detail.StartEpisodeNo);
        if( findEpisode != null )
        {
            if( findEpisode.DropItemType == 2 )
            {
               name       = "ui_icon_quest_assault03"; 
            }
            else if( findEpisode.DropItemType == 1)
            {
                name      = "ui_icon_quest_assault02";    
            }
            else if( findEpisode.DropItemType == 3 )
            {
                name      = string.Empty;
            }
        }
       return name;       
    }

    // change event plate
    private void ChangeEvent( SpecialDetail _detail )
    {
        var root            = eventPlate;

        Sprite sprite       = null;
        // texture name
        var textureName     = string.Empty;
        // A null detail shows the alpha_dot badge; this is how the plate is cleared.
        if( _detail == null )
        {
            textureName     = "alpha_dot";
        }
        else
        {
            switch( (SpecialDefine.EventType)_detail.EventType )
            {
                // weekly
                case SpecialDefine.EventType.Week:
                    textureName     = "ui_icon_quest_week02";
                    break;
                    
                // guerrilla
                case SpecialDefine.EventType.Guerrilla:
                    textureName     = "ui_icon_quest_sudden02";
                    break;
                    
                // advent
                case SpecialDefine.EventType.Advent:
                    // The Advent badge depends on the start episode's drop type, through
                    // getPlateName.
                    textureName     = getPlateName( _detail);
                    break;
                    
                default:
                    textureName     = "alpha_dot";
                    break;
            }
        }
        var bundleName      = "common";
        // load sprite
        var sp              = ResourceManager.Instance.LoadAll( bundleName , textureName,
                                                             typeof(Sprite), FieldMap.ResourcesTagName);
        if( sp != null )    sprite = sp as Sprite;
        // If loading fails, the plate keeps its previous sprite and eventEndTime is left as it
        // was.
        if( sprite == null )            return;

        float baseWidth     = sprite.rect.width;
        float baseHeight    = sprite.rect.height;

        Image image         = root.GetComponent<Image>();
        image.sprite        = sprite;
        RectTransform rect  = root.GetComponent<RectTransform>();
        rect.sizeDelta      = new Vector2( baseWidth , baseHeight );

        var anim            = root.GetComponent<Animation>();
        if( anim != null )
        {
            // popAnimation replays on every successful badge change.
            anim.Play( "popAnimation" );
        }

        // display end time
        if( _detail != null )
        {
            eventEndTime    = _detail.EndDate;    
        }        
    }

    // chanage event plate(deniro)
    private void ChangeDeniro()
    {
        // Works like ChangeEvent with a fixed texture, but it leaves eventEndTime unchanged.
        var root            = eventPlate;

        Sprite sprite       = null;
        var textureName     = "ui_icon_quest_deniro01";

        var bundleName      = "common";
        // load sprite
        var sp              = ResourceManager.Instance.LoadAll( bundleName , textureName,
                                                             typeof(Sprite), FieldMap.ResourcesTagName);
        if( sp != null )    sprite = sp as Sprite;
        if( sprite == null )            return;

        float baseWidth     = sprite.rect.width;
        float baseHeight    = sprite.rect.height;

        Image image         = root.GetComponent<Image>();
        image.sprite        = sprite;
        RectTransform rect  = root.GetComponent<RectTransform>();
        rect.sizeDelta      = new Vector2( baseWidth , baseHeight );

        var anim            = root.GetComponent<Animation>();
        if( anim != null )
        {
            anim.Play( "popAnimation" );
        }
    }
    

    //--------------------------
    // tap
    //--------------------------
    public override void Tap()
    {
        // Read and cleared by the next updateTap.
        isTap = true;
    }
    
    // touch
    public override void TouchEvent( TouchInfo _info )
    {
        // Touches are ignored until the sprite has loaded, and while it is hidden.
        if( spritePlate == null )   return;
        if( !spritePlate.activeSelf )     return;
        
        SoundManager.Play( "SE_SYS_TOUCH" , -1 , 100 , false , false);
        
        var location = SingletonBehaviour<LocationAgent>.Instance.Get( locationNo );
        if( location != null )
        {
            // The sound plays first; the touch is then passed to the location object registered
            // under the same number.
            location.TouchEvent( _info );
        }
    }


    // calc screen 2d position
    private Vector3 calc2Dposition( Camera _camera , Camera _uiCamera )
    {
        Vector3 position    = Vector3.zero;
        
        var worldPosition   = rootObject.transform.position;
        // The root's world position is projected to screen space with the map camera and then back
        // into world space with the UI camera. z is zeroed so the plates stay flat on the canvas.
        var screenPosition  = _camera.WorldToScreenPoint( worldPosition );
        position            = _uiCamera.ScreenToWorldPoint( screenPosition );
        position.z          = 0f;
        
        return position;
    }

    // position update
    private void updateNamePosition( Vector3 _screenPosition , float _deltaTim )
    {
        if( namePlate == null )     return;

        namePlate.transform.position    = _screenPosition + namePosition;
        // The name plate is shown only while touchEnable is true.
        if( namePlate.activeSelf != touchEnable ) namePlate.SetActive( touchEnable );
    }

    // state plate update
    private void updateStatePlate( Vector3 _screenPosition , float _deltaTime )
    {
        if( statePlate == null )    return;
        if( SingletonBehaviour<LocationAgent>.Instance == null )  return;

        var location      = SingletonBehaviour<LocationAgent>.Instance.Get( locationNo );
        if( location    == null ) return;

        // The plate and the markers are rebuilt only when the state reported by LocationAgent
        // differs from the cached one.
        if( unlockState   != location.UnlockState )
        {
            unlockState   = location.UnlockState;
            ChangeState( unlockState );

            var entity      = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>();
            if( entity      == null ) return;
            var detail      = entity.Find( locationNo );
            if( detail      == null ) return;

            // Both markers are cleared before any are added again, so repeated state changes do
            // not stack entries.
            SingletonBehaviour<ArrowAgent>.Instance.Remove( rootObject );
            SingletonBehaviour<MiniMap>.Instance.RemoveObject( rootObject );
            
            // Only LocationType 1 gets markers back. Other types, and the Lock state, stay
            // unregistered.
            if( detail.LocationType == 1 )
            {
                SingletonBehaviour<MiniMap>.Instance.RemoveObject(rootObject);
                
                // next, new colour
                switch( unlockState )
                {
                    case LocationUnlockState.Next:
                        // Next adds an arrow labelled NEXT and a minimap marker in the same
                        // colour. New and Default add only a minimap marker.
                        SingletonBehaviour<ArrowAgent>.Instance.Entry(rootObject , "NEXT" , ArrowAgent.ArrowRadius , new Vector3(0f,50f,0f) , new Color(0.008f, 0.96f, 0.925f) , Vector3.one );
                        SingletonBehaviour<MiniMap>.Instance.AddObject(rootObject, MiniMapObjectType.Location , new Color(0.008f, 0.96f, 0.925f));
                        break;

                    case LocationUnlockState.New:
                        SingletonBehaviour<MiniMap>.Instance.AddObject(rootObject, MiniMapObjectType.Location , new Color(0.56f, 0.55f, 0.27f));
                        break;

                    case LocationUnlockState.Default:
                        SingletonBehaviour<MiniMap>.Instance.AddObject(rootObject, MiniMapObjectType.Location , new Color(0.56f, 0.55f, 0.27f));
                        break;
                }
            }
        }

        // The state and event plates share this offset and overlap, so updateSwitchPlate decides
        // which of them is visible.
        statePlate.transform.position   = _screenPosition + namePosition + new Vector3( -40f , 40f , 0f );
    }

    // event plate update
    private void updateEventPlate( Vector3 _screenPosition , float _deltaTime )
    {
        if( eventPlate == null )    return;
        if( SingletonBehaviour<LocationAgent>.Instance == null )  return;

        var location      = SingletonBehaviour<LocationAgent>.Instance.Get( locationNo );
        if( location    == null ) return;

        // chnage event
        if( specialNo   != location.SpecialNo )
        {
            specialNo   = location.SpecialNo;
            // specialNo 0 or less clears specialDetail, so ChangeEvent shows the blank badge, the
            // countdown is empty and the Deniro location gets its own badge back.
            if( specialNo > 0 )
            {
                specialDetail = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>().Find( specialNo );
            }
            else
            {
                specialDetail = null;
            }
            ChangeEvent( specialDetail );
            if( specialNo <= 0 && locationNo == DeniroNo ) ChangeDeniro();
        }

        eventPlate.transform.position  = _screenPosition + namePosition + new Vector3( -40f , 40f , 0f );
        if( eventPlate.activeSelf )
        {
            var time = string.Empty;
            if( specialDetail != null )
            {
                DateTime endDate;
                // For EventType 1, the countdown runs to 23:59:59 on the current server day. Other
                // types use the stored end date.
                if( specialDetail.EventType == 1 )
                {
                    var now     = ServerTime.GetDateTime;
                    endDate     = new DateTime( now.Year , now.Month , now.Day , 23 , 59 , 59);
                }
                else
                {
                    endDate     = eventEndTime;
                }
                if( endDate == DateTime.MinValue )
                {
                    time        = string.Empty;
                }
                else
                {
                    time = TextUtil.GetTimeText( endDate);
                }
            }
            // The text is written even when empty, which clears a countdown left over from an
            // earlier event.
            eventTime.text  = time;
        }
    }

    // switch plate update
    private void updateSwitchPlate( float _deltaTime )
    {
        if( statePlate == null ) return;
        if( eventPlate == null ) return;

        // A state badge applies for any state other than Default and Lock; an event badge applies
        // for a positive specialNo or the unlocked Deniro location.
        var isState = !( unlockState == LocationUnlockState.Default || unlockState == LocationUnlockState.Lock );
        var isEvent = ( specialNo > 0 || ( locationNo == DeniroNo && unlockState != LocationUnlockState.Lock ) );

        // Example: nowSwitchTime starts at 0, so the first frame shows the state plate and sets
        // plateType to 1. About two seconds later the event plate is shown, and the two keep
        // alternating every SwitchTime.
        if( isState && isEvent )
        {
            nowSwitchTime -= _deltaTime;
            if( nowSwitchTime < 0f )
            {
                if( plateType == 0 )
                {
                    statePlate.SetActive( true);
                    eventPlate.SetActive( false );
                    plateType   = 1;
                }
                else
                {
                    statePlate.SetActive( false );
                    eventPlate.SetActive( true );
                    plateType   = 0;
                }
                nowSwitchTime   = SwitchTime;
            }
        }
        else if( isState )
        {
            statePlate.SetActive( true );
            eventPlate.SetActive( false );
        }
        else if( isEvent )
        {
            statePlate.SetActive( false );
            eventPlate.SetActive( true );
        }
        else
        {
            statePlate.SetActive( false );
            eventPlate.SetActive( false );
        }

    }

    // bldg plate update
    private void updateBldgPlate( float _deltaTime )
    {
        if( namePlate == null )     return;
        if( SingletonBehaviour<LocationAgent>.Instance == null )  return;
        
        var location      = SingletonBehaviour<LocationAgent>.Instance.Get( locationNo );
        if( location    == null ) return;

        var text        = namePlate.GetComponent<Text>();
        // Locked locations get a grey name; any other state gets white.
        if( location.UnlockState == LocationUnlockState.Lock )
        {
            text.color  = new Color( 0.6f , 0.6f , 0.6f );
        }
        else
        {
            text.color  = Color.white;
        }
        
    }
    
    
    // entry effect update
    private void updateEffectEntry( Camera _camera,Camera _uiCamera,float _deltaTime )
    {
        if( !enableEffect )     return;

        var location      = SingletonBehaviour<LocationAgent>.Instance.Get( locationNo );
        if( location    == null ) return;

        // Effects spawn only for unlocked locations, and only when the root lies inside the
        // camera's viewport in x and y.
        if( location.UnlockState == LocationUnlockState.Lock )  return;
        
        entryTime -= _deltaTime;
        if( entryTime <= 0f)
        {
            // Waits a random 1 to 10 seconds before the next spawn, whether or not the building is
            // on screen at that moment.
            entryTime       = UnityEngine.Random.Range( 1f , 10f );

            var viewportPos =  _camera.WorldToViewportPoint(rootObject.transform.position); 
            if( viewportPos.x >= 0f && viewportPos.x <= 1f &&
                viewportPos.y >= 0f && viewportPos.y <= 1f )
            {
                FieldMapEffectAgent.Instance.Entry( effectType ,
                                                   rootObject.transform.localPosition + new Vector3( 0 ,0 , -1f ) );
            }
        }
    }

    // tap event update
    private void updateTap( float _deltaTime )
    {
        if( spritePlate == null )   return;

        Vector3 nowScale    = spritePlate.transform.localScale;
        Vector3 endScale    = baseScale;
        Vector3 calcScale   = Vector3.zero;

        if( isTap )
        {
            endScale        = maxScaleRate * baseScale;
        }

        // Each call covers half the remaining distance. Example: with a base of 1 and a tap target
        // of 1.2, the scale goes 1.1, 1.15, 1.175 and so on. The step does not use _deltaTime, so
        // its speed depends on the frame rate.
        calcScale    =  0.5f * ( endScale - nowScale ) + nowScale;
        spritePlate.transform.localScale    = calcScale;

        isTap               = false;
    }

    //--------------------------
    // update
    //--------------------------
    public override void Update( Camera _camera , Camera _uiCamera , float _deltaTime)
    {
        // Plate visibility is set here in Update; positions and content changes are applied in
        // LateUpdate.
        base.Update( _camera , _uiCamera , _deltaTime );

        // entry effect
        updateEffectEntry(_camera, _uiCamera, _deltaTime);

        // tap event
        updateTap( _deltaTime);

        // switch state/event plate
        updateSwitchPlate( _deltaTime );

        // update bldg plate
        updateBldgPlate( _deltaTime);

    }

    // late update
    public override void LateUpdate(Camera _camera , Camera _uiCamera , float _deltaTime)
    {
        // The projected position is computed once and shared by the name, state and event plate
        // updates.
        base.LateUpdate( _camera , _uiCamera , _deltaTime);

        // calc
        var calc2Dpos   = calc2Dposition( _camera , _uiCamera);

        // name plate update
        updateNamePosition( calc2Dpos , _deltaTime);

        // state plate update
        updateStatePlate(calc2Dpos , _deltaTime);

        // event plate update
        updateEventPlate( calc2Dpos , _deltaTime );
    }

}
