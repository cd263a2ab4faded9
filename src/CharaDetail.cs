/*
 * One character row: a number, a name, a sort number, a tone number and an image base name. Set
 * fills it from master data, and Clone copies it field by field.
 */
using System;
using System.Collections.Generic;

public class CharaDetail : DetailBase {
    /// <summary>
    /// CardDetail, ChainMemberDetail and EpisodeDetail each carry an int field with this same name.
    /// </summary>
    int charaNo = 0;//キャラクタ番号
    string name = string.Empty;//キャラクタ名
    int sortNo = 0;
    int toneNo = 0;                            //色系統
    string imageBaseName = string.Empty;//キャラ絵ベース名

    //プロパティここから始まる
    public int CharaNo {
        get { return charaNo; }        
    }
    public string Name {
        get { return name; }        
    }
    public int SortNo {
        get { return sortNo; }        
    }
    public int ToneNo {
        get { return toneNo; }        
    }
    public string ImageBaseName {
        get { return imageBaseName; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public CharaDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public CharaDetail(Dictionary<string, System.Object> _param) {
        // Fields Set does not assign keep 0 or an empty string.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Two strings and three ints are copied. Strings are immutable, so the copy stays
        // independent.
        return new CharaDetail() {
            charaNo = this.charaNo,
            name = this.name,
            sortNo = this.sortNo,
            toneNo = this.toneNo,
            imageBaseName = this.imageBaseName
        };
    }
}
