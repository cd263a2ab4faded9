/*
 * One character style row: a number, a name, a style buff group number, a style group and a
 * description. Set fills it from master data, and Clone copies the five fields.
 */
using System;
using System.Collections.Generic;

public class CharaStyleDetail : DetailBase {
    int charaStyleNo = 0;
    string name = string.Empty;
    int styleBuffGroupNo = 0;
    /// <summary>
    /// This class only stores the group number. The rule in the trailing comment is not checked
    /// anywhere in this class.
    /// </summary>
    int styleGroup = 0; //同グループに属するスタイルが、一部の例外をのぞきチェインで同時に使用できない
    string info = string.Empty;

    //プロパティここから始まる
    public int CharaStyleNo {
        get { return charaStyleNo; }        
    }
    public string Name {
        get { return name; }        
    }
    public int StyleBuffGroupNo {
        get { return styleBuffGroupNo; }        
    }
    public int StyleGroup {
        get { return styleGroup; }        
    }
    public string Info {
        get { return info; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public CharaStyleDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public CharaStyleDetail(Dictionary<string, System.Object> _param) {
        // Any field Set leaves untouched keeps its initializer value.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // Each field is an int or an immutable string, so the copy shares no mutable state.
        return new CharaStyleDetail() {
            charaStyleNo = this.charaStyleNo,
            name = this.name,
            styleBuffGroupNo = this.styleBuffGroupNo,
            styleGroup = this.styleGroup,
            info = this.info
        };
    }
}
