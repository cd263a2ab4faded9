/*
 * Shows one PvP reward as either a card or an item. Numbers below 2000000 are looked up in card
 * master data and drawn in the character frame; all others are looked up in item master data and
 * drawn in the item frame. If the lookup finds nothing, the reward base is hidden, the completion
 * object is shown, and the count label is left untouched. The frame components are cached in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;

public class PvpRewardItem : MonoBehaviour
{
    public GameObject CompleteObj;
    public GameObject ItemBaseObj;
    public GameObject ItemFrameObj;
    public GameObject CharaFrameObj;

    public Text RewardItemNum;

    /// <summary>
    /// Cached in Awake; if the frame object lacks the component, drawing is skipped but the frame
    /// is still shown or hidden.
    /// </summary>
    ItemFrame itemFrameImage;
    CharaFrame charaFrameImage;

    void Awake()
    {
        if (ItemFrameObj)
        {
            itemFrameImage = ItemFrameObj.GetComponent<ItemFrame>();
        }

        if (CharaFrameObj)
        {
            charaFrameImage = CharaFrameObj.GetComponent<CharaFrame>();
        }
    }

    /// <summary>
    /// 報酬内容を表示
    /// </summary>
    /// <param name="itemNo"></param>
    /// <param name="itemCnt"></param>
    public void SetItem(int itemNo, int itemCnt)
    {
        // Card or item choice. Example: 1500000 goes to the card branch, while 2000000 and above
        // go to the item branch.
        if(itemNo < 2000000)
        {
            if (ItemFrameObj)
            {
                ItemFrameObj.SetActive(false);
            }
            if (CharaFrameObj)
            {
                CharaFrameObj.SetActive(true);
            }

            //カードの場合はカードマスターを検索しに行く
            CardDetail cardDetail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(itemNo);
            if (cardDetail != null)
            {
                ItemBaseObj.SetActive(true);
                CompleteObj.SetActive(false);
            }
            else
            {
                ItemBaseObj.SetActive(false);
                CompleteObj.SetActive(true);
                // Returning here skips the count update, so a missing card keeps the previous
                // count text.
                return;
            }
            if (charaFrameImage)
            {
                if(cardDetail != null)
                {
                    // Uses the card's thumbnail sprite, named by the base image name plus "_th",
                    // together with its force and rarity.
                    charaFrameImage.SetParam(0, cardDetail.ImageBaseName + "_th", cardDetail.ForceNo, cardDetail.RareNo, "DropChara.", 0, "PvpTop");
                }
            }
        }
        else
        {
            if (CharaFrameObj)
            {
                CharaFrameObj.SetActive(false);
            }
            if (ItemFrameObj)
            {
                ItemFrameObj.SetActive(true);
            }

            //カードでなければアイテム
            ItemDetail itemDetail = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(itemNo);
            if (itemDetail != null)
            {
                ItemBaseObj.SetActive(true);
                CompleteObj.SetActive(false);
            }
            else
            {
                ItemBaseObj.SetActive(false);
                CompleteObj.SetActive(true);
                // Same as the card branch: a missing item shows the completion object and leaves
                // the count unchanged.
                return;
            }
            if (itemFrameImage)
            {
                if(itemDetail != null)
                {
                    itemFrameImage.SetItemFrame(itemNo, "PvpTop", null);
                }
            }
        }

        if (RewardItemNum)
        {
            // Count shown after a fixed escaped prefix character, for example 3 becomes that
            // character followed by "3".
            RewardItemNum.text = "\u00d7" + itemCnt.ToString();
        }
    }
}
