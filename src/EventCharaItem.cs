/*
 * Runs a map item pickup for one field event. After its demo, or at once on touch when it has no
 * demo, it blocks map and menu touches and asks the server for the item at areaNo and keyCode. It
 * then polls each frame until the reply arrives, and turns that reply into a reward dialog using
 * the emission item, card, item and rarity master tables, or into a retry, error or CharaMaxPopup
 * dialog. Each dialog's close callback sets isCloseWindow, which the two waiting states poll. A
 * failure hands control back to wandering, while a reward scales the object out and deletes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using PRIROVEL.Utility;
using Demo;
using UnityEngine.UI;

public class EventCharaItem : EventObject
{
    /// <summary>
    /// AreaNo and KeyCode are passed unchanged to every GetMapItem call, first and retry, so they
    /// must be set before the object is touched.
    /// </summary>
    private int areaNo = 0;
    public int AreaNo { get { return areaNo; } set { areaNo = value; } }

    private int keyCode = 0;
    public int KeyCode { get { return keyCode; } set { keyCode = value; } }

    /// <summary>
    /// Null means no reply yet; GetMapItemDelegate fills it on whatever frame the reply comes, and
    /// each request clears it first so updateWaitResponse never acts on an old reply.
    /// </summary>
    private RequestParameter requestParameter = null;
    /// <summary>
    /// False while a dialog is open and set again by that dialog's close callback;
    /// updateWaitFailedDialog and updateWaitSuccessDialog wait for it.
    /// </summary>
    private bool isCloseWindow = true;

    static int ZenyItemNo = 2000001;          //ゼニーアイテムNo

    public override void Create(string _fileName, Vector3 _position, bool _showEdge)
    {
        base.Create(_fileName, _position, _showEdge);

        isCloseWindow = true;
        requestParameter = null;

        // EventObject calls this after the demo closes, or directly on touch when DemoNo is zero
        // or less, so a touch starts the item request.
        AfterDemoFunc = new AfterDemoFunction(this.receiveRequest);
    }

    private void receiveRequest()
    {
        // The pop icon stays hidden from here on; only updateWaitFailedDialog turns it back on,
        // while a reward scales the object out instead.
        LocalIconActive = false;

        //カーソル表示非表示
        SingletonBehaviour<MapTouchAgent>.Instance.Invalid("EventCharaItem");
        Menu.SetInvalidTouch(true);

        requestParameter = null;
        GameRequest.Map.GetMapItem(
            areaNo, keyCode, GetMapItemDelegate, null,
            false);

        StateFunc = this.updateWaitResponse;
    }

    /// <summary>
    /// Called from the Yes button of the retry dialog: touches are still blocked, so it only
    /// resends with the retry flag and returns to polling.
    /// </summary>
    private void receiveRetryRequest()
    {
        requestParameter = null;
        bool isRetry = true;
        GameRequest.Map.GetMapItem(
            areaNo, keyCode, GetMapItemDelegate, null,
            isRetry);

        StateFunc = this.updateWaitResponse;
    }

    private void GetMapItemDelegate(RequestParameter _parameter)
    {
        requestParameter = _parameter;
    }

    private void updateWaitResponse(float _deltaTime)
    {
        if (requestParameter == null)
        {
            return;
        }

        //強制遷移発生時は処理を終了する
        if (GameRequest.AppRequestHandling.IsForceMoving(requestParameter, () => { isCloseWindow = true; }))
        {
            // When IsForceMoving reports a forced transition, the object just waits in the failed
            // state; the callback passed to IsForceMoving is what sets isCloseWindow and ends that
            // wait.
            isCloseWindow = false;
            StateFunc = this.updateWaitFailedDialog;
            return;
        }

        if (requestParameter.IsFailed)
        {
            if (requestParameter.EnableRetry)
            {
                isCloseWindow = false;

                // The user error fills {0} of the localized retry text; Yes resends through
                // receiveRetryRequest and goes back to polling, while No only closes so the failed
                // state resumes wandering.
                string message = LocalizedString.Get("errorMessageRetry");
                message = string.Format(message, requestParameter.UserError);

                CommonAlert.Show(message, CommonAlert.CA_YESNO,
                    () =>
                    {
                        isCloseWindow = true;
                        receiveRetryRequest();
                    },
                    () =>{
                        isCloseWindow = true;
                    }, null,
                    string.Empty, string.Empty);

                StateFunc = this.updateWaitFailedDialog;
            }
            else
            {
                string message = requestParameter.UserError;

                isCloseWindow = false;
                CommonAlert.Show(message, CommonAlert.CA_YES, () => {
                    isCloseWindow = true;
                });
                StateFunc = this.updateWaitFailedDialog;
            }
            return;
        }

        bool itemGet = false;
        bool flgForZeny = false;
        int itemNo = 0;
        long itemCnt = 0;

        string nickName = string.Empty;
        string name = string.Empty;
        string rareName = string.Empty;

        // The three fields are read only when all are present; otherwise itemGet stays false and
        // the CharaMaxPopup branch runs. Each value is concatenated into a string before parsing,
        // so one that does not parse throws.
        if (requestParameter.Response.ContainsKey("result") && (requestParameter.Response["result"] is IDictionary))
        {
            Hashtable result = new Hashtable(requestParameter.Response["result"] as IDictionary);
            if (result.ContainsKey("itemGet") && result.ContainsKey("emissionItemNo") && result.ContainsKey("emissionItemCnt"))
            {
                itemGet = bool.Parse(result["itemGet"] + string.Empty);
                itemNo = int.Parse(result["emissionItemNo"] + string.Empty);
                itemCnt = long.Parse(result["emissionItemCnt"] + string.Empty);
            }
        }

        if (itemNo > 0)
        {
            // The emission entry maps itemNo to the number of the actual reward; the card table is
            // checked first and the item table only when no card matches.
            EmissionItemEntity emissionmItemEntity = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>();
            EmissionItemDetail emissionmItemDetail = emissionmItemEntity.Find(itemNo);

            if (emissionmItemDetail != null)
            {

                CardEntity cardEntity
                    = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>();
                CardDetail cardDetail = cardEntity.Find(emissionmItemDetail.ItemNo);

                if (cardDetail == null)
                {   //カードじゃない場合
                    ItemEntity itemEntity = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>();
                    ItemDetail itemDetail = itemEntity.Find(emissionmItemDetail.ItemNo);

                    if (itemDetail != null)
                    {
                        //アイテム名
                        name = itemDetail.Name;

                        //レア度
                        int rareNo = itemDetail.RareNo;
                        if (rareNo > 0)
                        {
                            RareEntity re = SingletonBehaviour<Master>.Instance.FindEntity<RareEntity>();
                            RareDetail rd = re.Find(rareNo);
                            rareName = rd.Name;
                        }

                        if (itemDetail.ItemNo == ZenyItemNo)
                        {
                            flgForZeny = true;
                        }
                    }
                }
                else
                {   //カードの場合
                    nickName = cardDetail.NickName;
                    name = cardDetail.Name;


                    RareEntity re = SingletonBehaviour<Master>.Instance.FindEntity<RareEntity>();
                    RareDetail rd = re.Find(cardDetail.RareNo);
                    rareName = rd.Name;
                }
            }
        }

        if (!itemGet)
        {
            isCloseWindow = false;
            CharaMaxPopup.Show((string _pattern) =>
            {
                isCloseWindow = true;
            });

            StateFunc = this.updateWaitFailedDialog;
        }
        else
        {
            string itemName = string.Empty;
            // Example: nickName "A", name "B", rareName "R" gives "A B R"; with no nickname it
            // gives "B R", or just "B" when rareName is empty.
            if (nickName.Length > 0)
            {
                itemName = nickName + " " + name + " " + rareName;
            }
            else
            {
                itemName = name;
                if (rareName.Length > 0)
                {
                    itemName = name + " " + rareName;
                }
            }
            
            string message = string.Empty;
            // The zeny text takes the count as {0} and the name as {1}; the general text takes
            // them the other way round.
            if (flgForZeny)
            {
                message = LocalizedString.Get("ReceiveItemZeny");
                message = string.Format(message, itemCnt, itemName);
            }
            else
            {
                message = LocalizedString.Get("ReceiveItem");
                message = string.Format(message, itemName, itemCnt);
            }

            isCloseWindow = false;
            //アイテムゲット音
            SoundManager.Play(286);

            // On close, Tutorial.FieldUpdate is set unless the tutorial is already at its END
            // step.
            CommonAlert.Show(message, CommonAlert.CA_YES, () => {

                if (!Tutorial.Instance.IsTutorialStep(TutorialStep.END) )
                {
                    Tutorial.Instance.FieldUpdate = true;
                }

                isCloseWindow = true;
            });

            StateFunc = this.updateWaitSuccessDialog;
        }
    }

    /// <summary>
    /// Once the dialog closes, undoes what receiveRequest blocked, shows the icon again and resumes
    /// wandering via MoveContinue and updateWait.
    /// </summary>
    private void updateWaitFailedDialog(float _deltaTime)
    {
        if (!isCloseWindow)
        {
            return;
        }
        LocalIconActive = true;
        Menu.SetInvalidTouch(false);
        SingletonBehaviour<MapTouchAgent>.Instance.Valid("EventCharaItem");
        MoveContinue();
        StateFunc = this.updateWait;
    }
    /// <summary>
    /// After a reward the touch locks are lifted but the icon is not restored; the object scales
    /// out and updateDelete then marks it deleted.
    /// </summary>
    private void updateWaitSuccessDialog(float _deltaTime)
    {
        if (!isCloseWindow)
        {
            return;
        }
        Menu.SetInvalidTouch(false);
        SingletonBehaviour<MapTouchAgent>.Instance.Valid("EventCharaItem");
        ScaleRequest(isAppearance: false, timeScale: -1.2f, Parent: null, appleyPosition: null);
        StateFunc = this.updateDelete;
    }
}
