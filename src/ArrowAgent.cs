/*
 * Shows an arrow and a name label on a UI canvas for each registered target GameObject. Arrows
 * point toward targets that fall outside a limiting rectangle, and fade out for targets inside it.
 * Entry and Remove only record requests. Each Update then applies removals, asks
 * FieldMapObjectCreator for pooled arrow and label objects (loadEndDelegate adds each finished
 * entry to arrowList), positions the arrows, eases their colors and decides for each target
 * whether to fade in or out. Create must run to set the canvas parent and the RectArrow rectangle,
 * and both cameras must be assigned before positions and fades update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PRIROVEL.Engine;
using GameObjectExtensions;

public class ArrowAgent : SingletonBehaviour<ArrowAgent>
{
    // 矢印表示可能最大距離
    public static int ArrowRadius = 45;

    private Camera                          targetCamera; // ワールド空間の矢印表示位置算出に利用
    private Camera                          uiCamera; // スクリーン空間からUi空間への変換に利用
    private GameObject                      canvasObject; // 矢印、テキストオブジェクトの親
    private GameObject                      rectArrow; // 矢印表示位置制限
    private List<ArrowInfo>                 arrowList; // 現在動作中の矢印
    private List<ArrowInfo>                 entryRequest; // 矢印追加リクエスト
    private List<int>                       removeRequest; // 矢印削除リクエスト

    public Camera TargetCamera { get { return targetCamera; } set { targetCamera = value; } }
    public Camera UiCamera { get { return uiCamera; } set { uiCamera = value; } }
    
    /// 内部クラス
    public class ArrowInfo
    {
        /// <summary>
        /// The first block holds what Entry receives; Arrow, ArrowName, Image and Text stay null
        /// until loadEndDelegate fills them from pooled objects.
        /// </summary>
        public GameObject Target;
        public Color Color = Color.white;
        public Vector3 Scale = Vector3.one;
        public Vector3 TargetOffset = Vector3.zero;
        public string Name = string.Empty;

        public GameObject Arrow;
        public GameObject ArrowName;
        public float ArrowRadius;
        public Image Image;
        public Text Text;

        /// <summary>
        /// Pending target color: UpdateColor eases toward it and sets it back to null on arrival,
        /// and a new Change replaces any unfinished one.
        /// </summary>
        public RequestInfo Request;

        // 変化開始
        public void Change(Color _color)
        {
            Request = new RequestInfo();
            Request.color = _color;
        }
    }

    // 変化先の色を持つ情報
    public class RequestInfo
    {
        public Color color;
    };

    /// 初期化
    protected override void initialize()
    {
        base.initialize();

        arrowList          = new List<ArrowInfo>();
        entryRequest       = new List<ArrowInfo>();
        removeRequest      = new List<int>();

        targetCamera       = null;
        uiCamera           = null;
    }

    /// 破棄
    protected override void OnDestroy()
    {
        Delete();

        base.OnDestroy();
    }

    /// ルート設定
    public void Create(GameObject _canvasObject, GameObject _canvasRoot)
    {
        canvasObject = _canvasObject;
        // The limiting rectangle is looked up by name among this component's own descendants, not
        // under the canvas passed in; UpdatePosition and CheckTarget read it every frame.
        rectArrow = gameObject.FindChildRecursively("RectArrow");
    }

    /// 矢印の開放
    public void Delete()
    {
        // 現在動作中の矢印を返却する
        for (int i = 0; i < arrowList.Count; i++)
        {
            // Unity側のメモリ開放
            arrowList[i].Image = null;
            // Objects go back to the creator only while it still exists; either way the list is
            // cleared below.
            if (FieldMapObjectCreator.Instance != null)
            {
                if (arrowList[i].Arrow != null)
                {
                    FieldMapObjectCreator.Instance.UnUseObject(FieldMapObjectType.Arrow, arrowList[i].Arrow.GetInstanceID());
                }
                if (arrowList[i].ArrowName != null)
                {
                    FieldMapObjectCreator.Instance.UnUseObject(FieldMapObjectType.ArrowName, arrowList[i].ArrowName.GetInstanceID());
                }
                arrowList[i].Arrow = null;
            }
        }
        arrowList.Clear();

        // クリア
        targetCamera = null;
        uiCamera     = null;
    }

    /// 矢印登録リクエスト
    public void Entry(
        GameObject _target, 
        string _name, 
        float _arrowRadius, 
        Vector3 _offset,
        Color _color,
        Vector3 _scale)
    {
        // The entry is only queued, and updateEntry turns it into a pool request on the next
        // Update, so no arrow or label object exists yet.
        ArrowInfo request = new ArrowInfo();
        request.Target          = _target;
        request.Name            = _name;
        request.TargetOffset    = _offset;
        request.Color           = _color;
        request.Scale           = _scale;

        request.Arrow           = null;
        request.ArrowName       = null;
        request.ArrowRadius     = _arrowRadius;
        request.Image           = null;
        request.Text            = null;
        entryRequest.Add(request);
    }

    /// 矢印削除リクエスト
    public void Remove(GameObject _target)
    {
        // Only the target's instance ID is kept, and updateRemove frees just the first arrow
        // registered for it, so a target entered twice needs two Remove calls.
        removeRequest.Add(_target.GetInstanceID());
    }

    /// 矢印オブジェクト要求
    private void updateEntry()
    {
        // 登録リクエストごとに矢印オブジェクトを要求する
        for (int i = 0; i < entryRequest.Count; i++)
        {
            // Arrow is listed before ArrowName, which is what lets loadEndDelegate read
            // ResultObjects[0] as the arrow and ResultObjects[1] as the label; the entry itself
            // travels as the request's Data.
            List<FieldMapObjectType> orderType = new List<FieldMapObjectType>();
            orderType.Add(FieldMapObjectType.Arrow);
            orderType.Add(FieldMapObjectType.ArrowName);
            FieldMapObjectCreator.Instance.Request(orderType, true, loadEndDelegate, entryRequest[i]);            
        }
        entryRequest.Clear();
    }

    /// 矢印オブジェクト要求結果
    private void loadEndDelegate(FieldMapCreateRequest _request)
    {
        // エラー処理
        if (_request.IsFailed)
        {
            // A failed request is dropped: the entry never reaches arrowList, so no arrow appears
            // for that target.
            return;
        }
        if (FieldMapObjectCreator.Instance == null)
        {
            return;
        }

        // 登録リクエストを取り出す
        ArrowInfo request = _request.Data as ArrowInfo;
        request.Arrow     = FieldMapObjectCreator.Instance.UseObject(FieldMapObjectType.Arrow,     _request.ResultObjects[0]);
        request.ArrowName = FieldMapObjectCreator.Instance.UseObject(FieldMapObjectType.ArrowName, _request.ResultObjects[1]);
        {
            GameObject obj   = request.Arrow;
            string resources = FieldMapObjectCreator.Instance.GetResourceName(FieldMapObjectType.Arrow);
            request.Arrow.transform.name = resources;
            obj.name = resources;
        }
        {
            GameObject obj   = request.ArrowName;
            string resources = FieldMapObjectCreator.Instance.GetResourceName(FieldMapObjectType.ArrowName);
            request.ArrowName.transform.name = resources;
            obj.name = resources;
        }

        // Canvas上に配置
        request.Arrow.transform.SetParent(canvasObject.transform, true);
        request.Arrow.transform.SetAsLastSibling();
        request.Arrow.SetActive(false);
        request.Image = request.Arrow.GetComponent<Image>();
        request.Image.color = request.Color;

        request.ArrowName.transform.SetParent(canvasObject.transform, true);
        request.ArrowName.transform.SetAsLastSibling();
        request.ArrowName.SetActive(false);
        request.Text = request.ArrowName.GetComponent<Text>();
        request.Text.text = request.Name;
        request.Text.color = request.Color;

        arrowList.Add(request);
    }

    /// ターゲットを失った矢印の開放
    private void updateIrregularRemove()
    {
        // Walks backward because entries are removed inside the loop; Unity's == also treats a
        // destroyed Target as null, so arrows whose target was destroyed are freed here.
        for (int i = arrowList.Count -1; i >= 0; i--)
        {
            ArrowInfo oldData = arrowList[i];
            if (oldData.Target != null)
            {
                continue;
            }
            
            // Unity側のメモリ開放
            oldData.Image = null;
            oldData.Text  = null;
            if (FieldMapObjectCreator.Instance != null)
            {
                if (oldData.Arrow != null)
                {
                    FieldMapObjectCreator.Instance.UnUseObject(FieldMapObjectType.Arrow, oldData.Arrow.GetInstanceID());
                }
                if (oldData.ArrowName != null)
                {
                    FieldMapObjectCreator.Instance.UnUseObject(FieldMapObjectType.ArrowName, oldData.ArrowName.GetInstanceID());
                }
            }
            oldData.Arrow = null;
            oldData.ArrowName = null;
            arrowList.Remove(oldData);
        }
    }

    /// 削除リクエストの処理
    private void updateRemove()
    {
        // 削除が要求された矢印を開放
        for (int j = 0; j < removeRequest.Count; j++)
        {
            // Update runs updateIrregularRemove just before this, so the Target read below belongs
            // to an entry whose Target passed that null check.
            for (int i = 0; i < arrowList.Count; i++)
            {
                ArrowInfo oldData = arrowList[i];
                if (oldData.Target.GetInstanceID() != removeRequest[j])
                {
                    continue;
                }
                
                // Unity側のメモリ開放
                oldData.Image = null;
                oldData.Text  = null;
                if (FieldMapObjectCreator.Instance != null)
                {
                    if (oldData.Arrow != null)
                    {
                        FieldMapObjectCreator.Instance.UnUseObject(FieldMapObjectType.Arrow, oldData.Arrow.GetInstanceID());
                    }
                    if (oldData.ArrowName != null)
                    {
                        FieldMapObjectCreator.Instance.UnUseObject(FieldMapObjectType.ArrowName, oldData.ArrowName.GetInstanceID());
                    }
                }
                oldData.Arrow = null;
                oldData.ArrowName = null;
                arrowList.Remove(oldData);
                // Leaving the inner loop right after Remove keeps the index from running over the
                // shortened list and limits each ID to one arrow.
                break;
            }
        }
        removeRequest.Clear();
    }

    /// 消失要求
    private void fadeOutRequest(ArrowInfo _info)
    {
        // オブジェクト破棄後の変化対策
        if (_info.Arrow == null)
        {
            return;
        }
        if (_info.ArrowName == null)
        {
            return;
        }

        // The arrow stays active even while fading out, because visibility is carried by alpha;
        // the label is shown only when the name is non-empty.
        _info.Arrow.SetActive(true);
        if (_info.Text.text.Length > 0)
        {
            _info.ArrowName.SetActive(true);
        }
        else
        {
            _info.ArrowName.SetActive(false);
        }

        Color currentColor = _info.Image.color;

        // 表示していないならば設定しない
        if (currentColor.a <= 0.0f)
        {
            return;
        }

        // Only alpha changes and RGB is kept, so an arrow at alpha 1 gets a request for alpha 0
        // and an already transparent one gets none; fadeInRequest mirrors this toward alpha 1.
        Color colorG = currentColor;
        colorG.a = 0.0f;
        _info.Change(colorG);
    }

    /// 出現要求
    private void fadeInRequest(ArrowInfo _info)
    {
        // オブジェクト破棄後の変化対策
        if (_info.Arrow == null)
        {
            return;
        }
        if (_info.ArrowName == null)
        {
            return;
        }

        _info.Arrow.SetActive(true);
        if (_info.Text.text.Length > 0)
        {
            _info.ArrowName.SetActive(true);
        }
        else
        {
            _info.ArrowName.SetActive(false);
        }

        Color currentColor = _info.Image.color;

        // 表示中ならば設定しない
        if (currentColor.a >= 1.0f)
        {
            return;
        }

        Color colorG = currentColor;
        colorG.a = 1.0f;
        _info.Change(colorG);
    }

    /// 座標を更新
    private void UpdatePosition()
    {
        if (targetCamera == null)
        {
            return;
        }
        if (uiCamera == null)
        {
            return;
        }

        for (int i = 0; i < arrowList.Count; i++)
        {
            if (arrowList[i].Arrow == null)
            {
                continue;
            }
            if (arrowList[i].Target == null)
            {
                continue;
            }

            // ワールド座標からスクリーン座標を求める
            Vector3 targetScreenPos = targetCamera.WorldToScreenPoint(arrowList[i].Target.transform.position + arrowList[i].TargetOffset);

            // スクリーン座標からUI座標を求める
            Vector3 targetUiPos = uiCamera.ScreenToWorldPoint(targetScreenPos);

            // 矢印距離
            float r = arrowList[i].ArrowRadius;

            // 制限四角形の算出
            RectTransform rt = rectArrow.GetComponent<RectTransform>();
            // Bounds are localPosition plus or minus half of sizeDelta; for a center of (0, 0) and
            // a size of 800 by 400, I..J is -400..400 and K..L is -200..200.
            float w = rt.sizeDelta.x;
            float h = rt.sizeDelta.y;
            float I = rt.localPosition.x - w * 0.5f;
            float J = rt.localPosition.x + w * 0.5f;
            float K = rt.localPosition.y - h * 0.5f;
            float L = rt.localPosition.y + h * 0.5f;

            // 制限を超えていれば制限の位置に移動させる
            Vector3 useX = targetUiPos;
            useX.z = 0;
            // The target's UI point is clamped into that rectangle, so a target at (600, 100)
            // becomes (400, 100).
            if (I > useX.x)
            {
                useX.x = I;
            }
            if (J < useX.x)
            {
                useX.x = J;
            }
            if (K > useX.y)
            {
                useX.y = K;
            }
            if (L < useX.y)
            {
                useX.y = L;
            }

            // 方向ベクトルから矢印表示位置を求める
            Vector3 dis = new Vector3(targetUiPos.x - rt.localPosition.x, targetUiPos.y - rt.localPosition.y, 0);
            // The direction is taken from the rectangle's center, not from the clamped point. With
            // the target at (600, 100) it normalizes to about (0.986, 0.164), and with a radius of
            // 45 the arrow lands near (444.4, 107.4), just past the right edge. The label is later
            // placed at the clamped point itself, without the radius offset.
            Vector3 diff = dis.normalized;
            arrowList[i].Arrow.transform.localPosition = r * diff + useX;

            // 矢印は方向ベクトルを向くように回転させる
            float rate = Mathf.Atan2(-dis.x, dis.y);
            // Atan2(-x, y) equals the direction's angle from +x minus 90 degrees, and 57.29578
            // converts radians to degrees, so the final z angle is that direction angle minus 180:
            // a target straight right gives -180, straight up gives -90.
            arrowList[i].Arrow.transform.localEulerAngles = new Vector3(0.0f, 0.0f, rate * 57.29578f - 90.0f);
            // Moving the arrow and then the label to last sibling every frame keeps both drawn
            // above other canvas children, with the label on top.
            arrowList[i].Arrow.transform.SetAsLastSibling();

            // 矢印名は矢印制限位置に配置する
            arrowList[i].ArrowName.transform.localPosition = useX;
            arrowList[i].ArrowName.transform.SetAsLastSibling();
        }
    }

    /// カラーを更新
    private void UpdateColor()
    {
        for (int i = 0; i < arrowList.Count; i++)
        {
            if (arrowList[i].Image == null)
            {
                continue;
            }
            if (arrowList[i].Request == null)
            {
                continue;
            }

            // 各色の更新
            Color setColor     = arrowList[i].Image.color;
            Color currentColor = arrowList[i].Request.color;
            Vector4 clo    = new Vector4(setColor.r, setColor.g, setColor.b, setColor.a);
            Vector4 dis    = new Vector4(currentColor.r - setColor.r, currentColor.g - setColor.g, currentColor.b - setColor.b, currentColor.a - setColor.a);
            // Each call moves 30% of the remaining distance: fading alpha from 1 to 0 goes 0.7,
            // 0.49 and so on, and on the fourteenth call the gap is under 0.01, so the color snaps
            // to the target and the request is cleared.
            Vector4 res    = clo + 0.3f * dis;
            Color cloRes   = new Color(res.x, res.y, res.z, res.w);

            // RGB differences are compared signed and alpha by absolute value; fade requests keep
            // RGB, so for them the alpha gap decides.
            if (dis.x < 0.01f && dis.y < 0.01f && dis.z < 0.01f && Mathf.Abs(dis.w) < 0.01f)
            {
                cloRes = currentColor;

                // 目標到達でリクエスト削除
                arrowList[i].Request = null;
            }

            arrowList[i].Image.color = cloRes;
            // The label takes the arrow's color, so its text fades along with it.
            arrowList[i].Text.color  = cloRes;
        }
    }

    /// Targetが画面内か目視
    private void CheckTarget()
    {
        if (targetCamera == null)
        {
            return;
        }
        if (uiCamera == null)
        {
            return;
        }

        if (arrowList == null)
        {
            return;
        }

        for (int i = 0; i < arrowList.Count; i++)
        {
            // ワールド座標からスクリーン座標を求める
            Vector3 targetScreenPos = targetCamera.WorldToScreenPoint(arrowList[i].Target.transform.position + arrowList[i].TargetOffset);

            // スクリーン座標からUI座標を求める
            Vector3 targetUiPos = uiCamera.ScreenToWorldPoint(targetScreenPos);

            // 制限四角形の算出
            RectTransform rt = rectArrow.GetComponent<RectTransform>();
            float w   = rt.sizeDelta.x;
            float h   = rt.sizeDelta.y;
            float x00 = rt.localPosition.x - w * 0.5f;
            float x01 = rt.localPosition.x + w * 0.5f;
            float y00 = rt.localPosition.y - h * 0.5f;
            float y01 = rt.localPosition.y + h * 0.5f;

            // 目視位置
            Vector3 inUse = targetUiPos;
            inUse.z = 0;

            // 目視位置が矩形を超えていれば矢印を表示する
            bool isIn = true;
            // The comparisons are strict, so a point lying exactly on an edge counts as inside;
            // outside fades the arrow in, inside fades it out.
            if (x00 > inUse.x)
            {
                isIn = false;
            }
            if (x01 < inUse.x)
            {
                isIn = false;
            }
            if (y00 > inUse.y)
            {
                isIn = false;
            }
            if (y01 < inUse.y)
            {
                isIn = false;
            }

            if (isIn == false)
            {
                fadeInRequest(arrowList[i]);
            }
            else
            {
                fadeOutRequest(arrowList[i]);
            }
        }
    }

    /// 更新
    private void Update()
    {
        // Removals run before new entries are requested, and positions and colors update before
        // CheckTarget, so a fade requested this frame is first applied by UpdateColor on the next.
        updateIrregularRemove();
        updateRemove();
        updateEntry();

        // 座標を更新
        UpdatePosition();

        // カラーを更新
        UpdateColor();

        // Targetの目視判定
        CheckTarget();
    }
};
