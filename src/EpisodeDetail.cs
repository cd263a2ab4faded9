/*
 * One episode row: a number and name, one clear item with its count, a story number, a character
 * picture, number, position and speech text, a description, and kind and drop-item type numbers.
 * Set loads it from master data, the get-only properties expose each value, and Clone copies all
 * twelve fields.
 */
using System;
using System.Collections.Generic;

public class EpisodeDetail : DetailBase {
    int episodeNo = 0;// エピソードNo
    string name = string.Empty;// エピソード名
    /// <summary>
    /// Only slot 1 of the clear item exists, and episodeClearItem1 and episodeClearItemCnt1 are
    /// read together as an item and how many of it.
    /// </summary>
    int episodeClearItem1 = 0;// クリアーアイテム１
    int episodeClearItemCnt1 = 0;// クリアーアイテム個数１
    int storyNo = 0;
    string charaTexture = string.Empty;// キャラ絵
    int charaNo = 0;
    /// <summary>
    /// The position is an int, while the picture and speech beside it are strings.
    /// </summary>
    int charaPosition = 0;
    string charaSpeech = string.Empty;
    string info = string.Empty;
    int episodeKind = 0;//エピソードの区分
    int dropItemType = 0;//ドロップアイテムの区分

    public int EpisodeNo {
        get { return episodeNo; }        
    }
    public string Name {
        get { return name; }        
    }
    public int EpisodeClearItem1 {
        get { return episodeClearItem1; }        
    }
    public int EpisodeClearItemCnt1 {
        get { return episodeClearItemCnt1; }        
    }
    public int StoryNo {
        get { return storyNo; }        
    }
    public string CharaTexture {
        get { return charaTexture; }        
    }
    public int CharaNo {
        get { return charaNo; }        
    }
    public int CharaPosition {
        get { return charaPosition; }        
    }
    public string CharaSpeech {
        get { return charaSpeech; }        
    }
    public string Info {
        get { return info; }        
    }
    public int EpisodeKind {
        get { return episodeKind; }        
    }
    public int DropItemType {
        get { return dropItemType; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public EpisodeDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public EpisodeDetail(Dictionary<string, System.Object> _param) {
        // Nothing is set here, and fields untouched by Set keep 0 or an empty string.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Each of the twelve fields is copied, and a field added later must also be added here or
        // copies will hold its default.
        return new EpisodeDetail() {
            episodeNo = this.episodeNo,
            name = this.name,
            episodeClearItem1 = this.episodeClearItem1,
            episodeClearItemCnt1 = this.episodeClearItemCnt1,
            storyNo = this.storyNo,
            charaTexture = this.charaTexture,
            charaNo = this.charaNo,
            charaPosition = this.charaPosition,
            charaSpeech = this.charaSpeech,
            info = this.info,
            episodeKind = this.episodeKind,
            dropItemType = this.dropItemType
        };
    }
}
