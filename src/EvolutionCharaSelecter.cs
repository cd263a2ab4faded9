/*
 * Scrolls its child transforms horizontally as a carousel so that one child at a time sits at
 * world x 0. Dragging shifts all children together, clamped so that the first child never moves
 * right of 0 and the last never moves left of 0. Ending a drag, or calling MoveLeft or MoveRight,
 * picks the currentView index, reports it through mOnCursorChange and switches to Moving. In
 * Moving, Update eases that child toward x 0 every frame. Initialize snaps a chosen child to 0
 * with no easing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EvolutionCharaSelecter : MonoBehaviour,IEventSystemHandler ,IEndDragHandler,IDragHandler
{
    private enum ViewState
    {
        Wait,
        Dragging,
        Moving,
    };

    private const float speedX = 10.0f;

    private ViewState mViewState = ViewState.Wait;
    private int currentView = 0;    
    public delegate void OnCursorChange(int cursor);
    public OnCursorChange mOnCursorChange;

    void Update()
    {
        if (mViewState == ViewState.Moving)
        {
            float nex = 0.2f;
            // Each frame covers 20% of the remaining distance. A child at x 100 moves to 80 (diffX
            // -20), then to 64, and so on, with every child shifted by the same amount so the
            // spacing is kept.
            float diffX = Vector3.Lerp(transform.GetChild(currentView).transform.position, Vector3.zero, nex).x - transform.GetChild(currentView).transform.position.x;
            for(int i = 0; i < transform.childCount; ++i){
                transform.GetChild(i).transform.position += new Vector3(diffX, 0, 0);
            }
        }
    }

    /// <summary>
    /// ドラッグ中
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        mViewState = ViewState.Dragging;

        float diffX;
        diffX = eventData.delta.x;
        float firstX = transform.GetChild(0).position.x;
        float endX = transform.GetChild(transform.childCount - 1).position.x;
        // For example, with the first child at -5 and a drag delta of +10, the result would be 5,
        // so diffX becomes 5 and the first child lands exactly at 0.
        if (0 < firstX + diffX)
            diffX = -firstX;
        else if (endX + diffX < 0)
            diffX = -endX;


        foreach (Transform childTransform in transform)
        {
            childTransform.position += new Vector3(diffX, 0, 0);
        }
    }

    /// <summary>
    /// ドラッグやめた
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        float nearestPosX = Mathf.Abs(transform.GetChild(0).position.x);
        int index = 0;
        // Picks the child closest to x 0; with the strict comparison, a tie keeps the lower index.
        for (int i = 1; i < transform.childCount; i++)
        {
            if (nearestPosX > Mathf.Abs(transform.GetChild(i).position.x))
            {
                index = i;
                nearestPosX = Mathf.Abs(transform.GetChild(i).position.x);
            }
        }
        currentView = index;
        mViewState = ViewState.Moving;

        if (mOnCursorChange != null) { mOnCursorChange(currentView); }   
    }

    /// <summary>
    /// 子の数
    /// </summary>
    public int Count
    {
        get { return transform.childCount; }
        private set { }
    }

    /// <summary>
    /// 左端(cursor 0)
    /// </summary>
    /// <param name="cursor"></param>
    /// <returns>true 左端 </returns>
    public bool IsLeftSide(int cursor)
    {
        return cursor == 0;
    }

    /// <summary>
    /// 右端(cursor Count-1)
    /// </summary>
    /// <param name="cursor"></param>
    public bool IsRightSide(int cursor)
    {
        // Compares with the live child count, so the answer changes if children are added or
        // removed.
        return cursor + 1 == transform.childCount;
    }

    /// <summary>
    /// 左側に存在
    /// </summary>
    /// <param name="cursor"></param>
    public bool IsExistLeftSide(int cursor)
    {
        if (transform.childCount == 0) { return false; }
        return cursor > 0;
    }

    /// <summary>
    /// 右側に存在
    /// </summary>
    /// <param name="cursor"></param>
    public bool IsExistRightSide(int cursor)
    {
        if (transform.childCount == 0) { return false; }
        // With no children, this returns false before the comparison, whatever the cursor is.
        return cursor < transform.childCount-1;
    }

    /// <summary>
    /// 自身の位置を初期化
    /// </summary>
    public void Initialize()
    {
        // Expects at least one child; the first child is moved to x 0 and the others keep their
        // offsets from it.
        float firstX = transform.GetChild(0).position.x;
        foreach (Transform childTransform in transform)
        {
            childTransform.position += new Vector3(-firstX, 0, 0);
        }
        currentView = 0;
        mViewState = ViewState.Wait;
    }

    /// <summary>
    /// 自身の位置を初期化
    /// </summary>
    /// <param name="viewNumber">表示したい子の番号</param>
    public void Initialize(int viewNumber)
    {
        float OffsetX = transform.GetChild(viewNumber).position.x;
        foreach (Transform childTransform in transform)
        {
            childTransform.position += new Vector3(-OffsetX, 0, 0);
        }
        currentView = viewNumber;
        mViewState = ViewState.Wait;
    }

    /// <summary>
    /// 左移動
    /// </summary>
    public void MoveLeft()
    {
        // Stays at 0 when already leftmost, but still enters Moving and fires the callback.
        currentView = currentView == 0? currentView: currentView-1;
        mViewState = ViewState.Moving;
        if (mOnCursorChange != null) { mOnCursorChange(currentView); }   

    }

    /// <summary>
    /// 右移動
    /// </summary>
    public void MoveRight()
    {
        // Stays at the last index when already rightmost, with the callback still fired.
        currentView = currentView == (transform.childCount-1)? currentView : currentView+1;
        mViewState = ViewState.Moving;
        if (mOnCursorChange != null) { mOnCursorChange(currentView); }
       
    }
}
