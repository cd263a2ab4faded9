/*
 * One demo entry: a number, a name, a file name, a key, a description and a play group. Set fills
 * it from master data, and Clone copies it.
 */
using System;
using System.Collections.Generic;

public class DemoDetail : DetailBase {
    int demoNo = 0;
    string name = string.Empty;//名前
    string demoFileName = string.Empty;
    /// <summary>
    /// The key is stored as text, separately from demoFileName, and nothing here derives one from
    /// the other.
    /// </summary>
    string demoKey = string.Empty;
    string info = string.Empty;
    int playGroup = 0;//再生グループ

    //プロパティここから始まる
    public int DemoNo {
        get { return demoNo; }
    }
    public string Name {
        get { return name; }        
    }
    public string DemoFileName {
        get { return demoFileName; }        
    }
    public string DemoKey {
        get { return demoKey; }        
    }
    public string Info {
        get { return info; }        
    }
    public int PlayGroup {
        get { return playGroup; }        
    }

    ////////////////////
    // 生成

    /// <summary>
    /// 引数なし
    /// </summary>
    public DemoDetail() {
    }

    /// <summary>
    /// マスターデータを引数にオブジェクト生成
    /// </summary>
    /// <param name="_param">マスターデータ</param>
    public DemoDetail(Dictionary<string, System.Object> _param) {
        // Fields that Set does not assign keep 0 or an empty string.
        Set(_param);
    }


    /// <summary>
    /// 複製（プロパティに代入している場合は、つど複製させて渡すようにすること）
    /// </summary>
    /// <returns>複製オブジェクト</returns>
    public override DetailBase Clone() {
        // All six fields are copied. The strings are shared by reference, which is harmless
        // because they are immutable.
        return new DemoDetail() {
            demoNo = this.demoNo,
            name = this.name,
            demoFileName = this.demoFileName,
            demoKey = this.demoKey,
            info = this.info,
            playGroup = this.playGroup
        };
    }
}
