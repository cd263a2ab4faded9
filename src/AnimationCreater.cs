/*
 * Queues named load requests that each carry a callback, and hands every request back through its
 * callback on a later frame. Load pushes onto requestQueue. Each Update first drains endQueue,
 * starting an updateEndRequest coroutine that invokes the callback. It then moves everything left
 * in requestQueue to endQueue through updateRequest, which marks the request as not failed.
 * Because endQueue is drained before new requests are moved in, a request queued before a frame's
 * Update reaches endQueue in that Update and gets its callback in the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIROVEL.Engine;

public class FieldMapAnimationRequestInfo
{
    public bool IsFailed = false;
    public string Name = string.Empty;
    public FieldMapAnimationLoadDelegate Func = null;
    public object Data = null;
};

public class AnimationCreater : SingletonBehaviour<AnimationCreater>
{
    private const int ParallelCountMAx = 2;

    private int parallelCount;
	private Queue<FieldMapAnimationRequestInfo> requestQueue;
    private Queue<FieldMapAnimationRequestInfo> endQueue;

    /// 初期化
    protected override void initialize()
    {
        base.initialize();
 		requestQueue = new Queue<FieldMapAnimationRequestInfo>();
        endQueue     = new Queue<FieldMapAnimationRequestInfo>(); 
    }
	
    /// 破棄
    protected override void OnDestroy()
    {
        Cancel();

    	base.OnDestroy();
    }

    /// クリア
    public void Cancel()
    {
        requestQueue.Clear();
        endQueue.Clear();
    }

	/// ロード
    public void Load(string _name, FieldMapAnimationLoadDelegate _func, object _data)
    {
        // クリア処理対策
        if (requestQueue == null)
        {
            // Until initialize has created the queue, requests are dropped rather than queued.
            return;
        }

        // リクエストを積む
        FieldMapAnimationRequestInfo request = new FieldMapAnimationRequestInfo();
        request.Name = _name;
        request.Func = _func;
        request.Data = _data;
        requestQueue.Enqueue(request);
    }

	/// ロード要求
    private void updateRequest(FieldMapAnimationRequestInfo _info)
    {
        if (_info == null)
        {
            return;
        }

		// ロード終了
		_info.IsFailed = false;

        // 終了要求の積む
        endQueue.Enqueue(_info);
    }

	/// ロード返却
    private IEnumerator updateEndRequest(FieldMapAnimationRequestInfo _info)
    {
        parallelCount--;

        // A callback bound to a static method is called as well.
        if (_info.Func != null)
        {
            _info.Func(_info);
        }
		_info = null;

        yield return null;   
    }

	/// 更新
	private void Update()
	{
        // クリア処理対策
        if (requestQueue == null)
        {
            return;
        }

        // 終了の処理
        while (endQueue.Count > 0)
        {
            // 並行数規制
            if (parallelCount > ParallelCountMAx)
            {
                break;
            }

            FieldMapAnimationRequestInfo _info = endQueue.Dequeue();
            StartCoroutine("updateEndRequest", _info);
            parallelCount++;
        }

        // 開始の処理
        while (requestQueue.Count > 0)
        {
            FieldMapAnimationRequestInfo _info = requestQueue.Dequeue();
            updateRequest(_info);
        }
    }
};
