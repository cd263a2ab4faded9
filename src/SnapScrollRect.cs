/*
 * Extends ScrollRect so that a drag ends by snapping to one of a fixed number of evenly spaced
 * pages on each axis. OnBeginDrag records the start position and cancels running snaps. OnEndDrag
 * compares the end position with that start against a threshold, moves the current index by at
 * most one, and starts a coroutine that eases the position to index/(count-1). MoveHorizontal and
 * the Next/Prev methods share the same index and target fields, and a finished horizontal move
 * invokes MoveHorizontalEndCallback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SnapScrollRect : ScrollRect
{
    // インデックスが0スタート
    public int CurrentHorizontalElementIndex = 0;
    public int CurrentVerticalElementIndex = 0;

    /// <summary>
    /// Page counts per axis; a page's target is index / (count - 1), so with 2 pages index 1 maps
    /// to 1.0. Only the vertical target falls back to 0 when its count is 1 or less.
    /// </summary>
    public int HorizontalElementCount = 2;
    public int VerticalElementCount = 1;

    /// <summary>
    /// Fraction of the normalized range a drag must travel from its start to turn one page; with 5
    /// pages (spacing 0.25), 0.2 is less than one page.
    /// </summary>
    public float MoveRateHorizontalThreshold = 0.2f;
    public float MoveRateVerticalThreshold = 0.2f;
    
    /// <summary>
    /// Scales how fast the timer grows in both snap coroutines; larger values finish sooner.
    /// </summary>
    public float MoveSpeed = 1.0f;

	/// <summary>
	/// Set on drag begin and reset by each Move call; OnEndDrag measures the drag distance from
	/// these values.
	/// </summary>
	private float startHorizontalNormalizedPosition;
	private float startVerticalNormalizedPosition;
	public float targetHorizontalNormalizedPosition;
	public float targetVerticalNormalizedPosition;

	public delegate void MoveHorizontalEndDelegate();
	public MoveHorizontalEndDelegate MoveHorizontalEndCallback;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        
        this.startHorizontalNormalizedPosition = this.horizontalNormalizedPosition;
        this.startVerticalNormalizedPosition   = this.verticalNormalizedPosition;

        // A running snap would keep writing the position each frame and fight the drag.
        this.StopAllCoroutines();
    }
    
    public void Start()
    {
		// Snaps to the initial index at startup; with 3 pages and index 1 the target is 1/2 * 1 =
		// 0.5.
		this.targetHorizontalNormalizedPosition = (1.0f / (this.HorizontalElementCount - 1) * this.CurrentHorizontalElementIndex);

		this.MoveHorizontal(this.targetHorizontalNormalizedPosition);
    }
    
    public override void OnEndDrag( PointerEventData eventData )
    {
        base.OnEndDrag( eventData );

        if( this.horizontal )
        {
            // Overscrolling past 1 or dragging forward by more than the threshold advances a page.
            // For example, start 0.5, end 0.75 and threshold 0.2 gives 0.25, which moves to the
            // next index. Only one step is taken, however far the drag went.
            if( this.horizontalNormalizedPosition > 1.0f || this.horizontalNormalizedPosition - this.startHorizontalNormalizedPosition > this.MoveRateHorizontalThreshold )
            {
                this.CurrentHorizontalElementIndex += 1;

                if( this.CurrentHorizontalElementIndex > ( this.HorizontalElementCount - 1 ) )
                {
                    this.CurrentHorizontalElementIndex = ( this.HorizontalElementCount - 1 );
                }
            }
            else if( this.horizontalNormalizedPosition < 0.0f || this.startHorizontalNormalizedPosition - this.horizontalNormalizedPosition > this.MoveRateHorizontalThreshold )
            {
                this.CurrentHorizontalElementIndex -= 1;

                if(this.CurrentHorizontalElementIndex < 0 )
                {
                    this.CurrentHorizontalElementIndex = 0;
                }
            }
            
			// Recomputed even when the index is unchanged, so a short drag springs back to the
			// current page.
			this.targetHorizontalNormalizedPosition = ( 1.0f / ( this.HorizontalElementCount - 1 ) * this.CurrentHorizontalElementIndex );

            this.MoveHorizontal( this.targetHorizontalNormalizedPosition );
        }

        if( this.vertical )
        {
			if( this.verticalNormalizedPosition > 1.0f || this.verticalNormalizedPosition - this.startVerticalNormalizedPosition > this.MoveRateVerticalThreshold )
            {
                this.CurrentVerticalElementIndex += 1;

                if( this.CurrentVerticalElementIndex > ( this.VerticalElementCount - 1 ) )
                {
                    this.CurrentVerticalElementIndex = ( this.VerticalElementCount - 1 );
                }
            }
            else if( this.verticalNormalizedPosition < 0.0f || this.startVerticalNormalizedPosition - this.verticalNormalizedPosition > this.MoveRateVerticalThreshold )
            {
                this.CurrentVerticalElementIndex -= 1;

                if( this.CurrentVerticalElementIndex < 0 )
                {
                    this.CurrentVerticalElementIndex = 0;
                }
            }
            
			this.targetVerticalNormalizedPosition = ( this.VerticalElementCount > 1 ? 1.0f / ( this.VerticalElementCount - 1 ) * this.CurrentVerticalElementIndex : 0.0f );

            this.MoveVertical( this.targetVerticalNormalizedPosition );
        }
    }

    public void MoveHorizontal(float normalized_pos)
    {
        // Stops every coroutine on this component, including a running vertical snap; MoveVertical
        // stops only its own.
        this.StopAllCoroutines();

        this.startHorizontalNormalizedPosition = this.horizontalNormalizedPosition;
        this.targetHorizontalNormalizedPosition = normalized_pos;

        this.StartCoroutine( "moveHorizontal" );
    }

    IEnumerator moveHorizontal()
    {
        float timer = 0f;
        while( timer < 1f )
        {
            if (Time.timeScale != 0f)
            {
                timer += Time.deltaTime * this.MoveSpeed;
            }else{
                // With timeScale 0, deltaTime gives no progress, so a fixed step of about one 30
                // fps frame keeps the snap moving while the game is paused.
                timer += 0.0333f * this.MoveSpeed;
            }

			// The accumulated timer is used as the maximum step, so each frame may move further
			// than the last. At MoveSpeed 1 and 60 fps the step grows by about 0.0167 per frame.
			this.horizontalNormalizedPosition = Mathf.MoveTowards(this.horizontalNormalizedPosition , this.targetHorizontalNormalizedPosition , timer);
			
			if(this.horizontalNormalizedPosition == this.targetHorizontalNormalizedPosition){
                break;
            }

            yield return new WaitForEndOfFrame();
        }

		// Sets the exact target and fires the callback whether the loop ended normally or by
		// reaching the target early.
		this.horizontalNormalizedPosition = this.targetHorizontalNormalizedPosition;

		if (this.MoveHorizontalEndCallback != null) {
			this.MoveHorizontalEndCallback();
		}

	}

	public void MoveVertical(float normalized_pos)
    {
        this.StopCoroutine( "moveVertical" );

        this.startVerticalNormalizedPosition = this.verticalNormalizedPosition;
        this.targetVerticalNormalizedPosition = normalized_pos;

        this.StartCoroutine( "moveVertical" );
    }

    IEnumerator moveVertical()
    {
        float timer = 0f;
        while( timer < 1f )
        {
            if (Time.timeScale != 0f)
            {
                timer += Time.deltaTime * this.MoveSpeed;
            }else{
                timer += 0.0333f * this.MoveSpeed;
            }
            // Lerp with a growing factor eases toward the target. The loop ends only when the
            // timer reaches 1; there is no early exit and no callback.
            this.verticalNormalizedPosition = Mathf.Lerp( this.verticalNormalizedPosition, this.targetVerticalNormalizedPosition, timer );

            yield return new WaitForEndOfFrame();
        }

		this.verticalNormalizedPosition = this.targetVerticalNormalizedPosition;
    }


	public void NextHorizontalIndex(int value = 1)
	{
		// Clamps to the last index. Both branches compute the same target and start the move, so
		// overshooting the end still snaps to the last page.
		this.CurrentHorizontalElementIndex += value;

		if(this.CurrentHorizontalElementIndex > (this.HorizontalElementCount - 1))
		{
			this.CurrentHorizontalElementIndex = (this.HorizontalElementCount - 1);

			this.targetHorizontalNormalizedPosition = ( 1.0f / ( this.HorizontalElementCount - 1 ) * this.CurrentHorizontalElementIndex );
			this.MoveHorizontal( this.targetHorizontalNormalizedPosition );
		}else{
			this.targetHorizontalNormalizedPosition = ( 1.0f / ( this.HorizontalElementCount - 1 ) * this.CurrentHorizontalElementIndex );
			this.MoveHorizontal( this.targetHorizontalNormalizedPosition );
		}
	}

	public void PrevHorizontalIndex(int value = 1)
	{
		// Clamps to index 0; as in NextHorizontalIndex, both branches snap to the resulting page.
		this.CurrentHorizontalElementIndex -= value;

		if(this.CurrentHorizontalElementIndex < 0)
		{
			this.CurrentHorizontalElementIndex = 0;

			this.targetHorizontalNormalizedPosition = ( 1.0f / ( this.HorizontalElementCount - 1 ) * this.CurrentHorizontalElementIndex );
			this.MoveHorizontal( this.targetHorizontalNormalizedPosition );
		}else{
			this.targetHorizontalNormalizedPosition = ( 1.0f / ( this.HorizontalElementCount - 1 ) * this.CurrentHorizontalElementIndex );
			this.MoveHorizontal( this.targetHorizontalNormalizedPosition );
		}
	}




}
