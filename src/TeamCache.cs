/*
 * Keeps the player's teams in one static list that the whole program shares, fills that list from
 * MiniJSON-decoded data, and answers lookups by team number or card serial. SetTable replaces the
 * list and the selected team number. The Add overloads append without clearing, so repeated calls
 * can leave several teams with one number, and Find then returns the first of them. GetTeamStyle
 * gathers each member's style buffs from CardCache and the master tables, and GetTeamStyle2
 * merges, ranks and trims them to at most three buff ids, which GetTeamStyleName turns into a
 * label. GetBuffList derives the selected team's buffs from its leader's styles.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ■チームキャッシュクラス
/// </summary>
public class TeamCache:MonoBehaviour
{
    // ----------- 変数 --------------------
    /// <summary>
    /// チーム一覧
    /// </summary>
    static List<TeamClass> teamClass = new List<TeamClass>();

    /// <summary>
    /// 選択中のチーム番号
    /// </summary>
    static int selectTeamNo = 0;
    /// <summary>
    /// Inside this class only SetTable assigns it, and GetBuffList reads it to choose the team;
    /// nothing here checks that a team with this number exists.
    /// </summary>
    public static int SelectTeamNo
    {
        get
        {
            return selectTeamNo;
        }
        set
        {
            selectTeamNo = value;
        }
    }

    /// <summary>
    /// Awakeの処理
    /// </summary>
    void Awake()
    {
        // 削除しない
        GameObject.DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Startの処理
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// Updateの処理
    /// </summary>
    void Update()
    {

    }

    /// <summary>
    /// チーム数を取得する
    /// </summary>
    public static int GetCount()
    {
        return teamClass.Count;
    }

    /// <summary>
    /// チームの追加
    /// </summary>
    public static void Add(TeamClass team)
    {
        teamClass.Add(team);
    }

    /// <summary>
    /// チームの追加
    /// </summary>
    public static void Add(String jsonString)
    {
        // The cast needs the top-level JSON value to be an array; each element is then read as a
        // team object by the IList overload.
        IList data = (IList)MiniJSON.Json.Deserialize(jsonString);

        Add(data);
    }

    /// <summary>
    /// Appends one team per element without clearing the list. Unlike SetTable, it reads the leader
    /// serial as an int and widens it, and it takes the members from the teamStyles key rather than
    /// cards. Each element must be a Dictionary&lt;string, object&gt;, or the foreach cast throws.
    /// </summary>
    public static void Add(IList list)
    {
        foreach (Dictionary<string, object> item in list)
        {
            int no = JsonUtil.getIntValue(item, "teamNo");
            String name = JsonUtil.getStringValue(item, "name");
            int leaderSerial = JsonUtil.getIntValue(item, "leaderSerial");

            // パーティクラスを作成
            TeamClass team = new TeamClass(no);

            // チームクラスに格納
            team.Add(no, name, (Int64)leaderSerial, item["teamStyles"] as IList);

            // チーム一覧に追加
            teamClass.Add(team);
        }
    }

    /// <summary>
    /// テーブルの値を設定する
    /// </summary>
    /// <param name="data"></param>
    public static void SetTable(Dictionary<string, object> data)
    {
        // テーブルをクリア
        Clear();

        // Clear runs first, so afterwards the cache holds only this payload's teams; the selected
        // number is stored exactly as given.
        int sno = JsonUtil.getIntValue(data, "selectTeamNo");

        // 選択チーム番号の保持
        SelectTeamNo = sno;

        // 取得したデータ内のチームスタイル部分のリストを取得
        IList teamList = data["teams"] as IList;

        // チームリストの中身を解析
        foreach (Dictionary<string, object> item in teamList)
        {
            int no = JsonUtil.getIntValue(item, "teamNo");
            String name = JsonUtil.getStringValue(item, "name");
            // Read as a 64-bit value here, whereas the IList overload of Add reads leaderSerial as
            // an int.
            Int64 lSerial = JsonUtil.getLongValue(item, "leaderSerial");

            // パーティクラスを作成
            TeamClass team = new TeamClass(no);

            // チームクラスに格納
            team.Add(no, name, lSerial, item["cards"] as IList);

            // チーム一覧に追加
            teamClass.Add(team);

        }
    }

    /// <summary>
	/// チームの削除
	/// </summary>
	public static bool Remove(int teamNo)
    {
        // List.Remove matches through TeamClass.Equals, which compares only team numbers, so a
        // fresh TeamClass holding just the number removes the first team with that number. True is
        // returned whether or not anything was removed.
        teamClass.Remove(new TeamClass(teamNo));
        return true;

    }

    /// <summary>
	/// チームの検索
	/// </summary>
	/// <param name="teamNo"></param>
	/// <returns></returns>
	public static TeamClass Find(int teamNo)
    {
        // List.Find returns the first team whose number matches, or null; on null a warning is
        // logged and null still goes back to the caller.
        TeamClass found = teamClass.Find(delegate(TeamClass team) { return team.TeamNo == teamNo; });

        if (found == null)
        {
            Debug.LogWarning("teamNo [ " + teamNo + " ] is not found.");

        }

        return found;

    }

    /// <summary>
    /// 属性の取得
    /// </summary>
    public static Hashtable Get(int teamNo, List<string> keys)
    {
        Hashtable ret = new Hashtable();

        // チームを検索
        TeamClass team = Find(teamNo);

        // NULLなら
        if (team == null)
        {
            // On a miss Find has already logged a warning, so a second one is logged here and the
            // Hashtable comes back empty.
            Debug.LogWarning("teamNo [ " + teamNo + " ] is not found.");
        }
        else
        {
            // 指定個数分だけ
            foreach (string p in keys)
            {
                // Hashtable.Add throws if keys names the same key twice. TeamClass.Get lowercases
                // the key and knows only teamno and teamname, so any other key is stored with an
                // empty string.
                ret.Add(p, team.Get(p));
            }
        }

        // 戻りの値を返却する
        return ret;
    }

    /// <summary>
    /// 全てのチームのリストを返す
    /// </summary>
	public static List<TeamClass> GetAll()
    {
        // Returns the cached list itself rather than a copy, so anything the caller adds or
        // removes changes the cache.
        return teamClass;
    }

    /// <summary>
	/// 属性の更新
	/// </summary>
	/// <param name="teamNo"></param>
	/// <param name="hash"></param>
	/// <returns></returns>
    public static bool Set(int teamNo, Hashtable hash)
    {
        // 一致するチーム番号のチームクラスを検索
        TeamClass team = Find(teamNo);

        // NULLならfalseを返す
        if (team == null)
        {
            Debug.LogWarning("teamNo [ " + teamNo + " ] is not found.");
            // False is returned only when the team is missing.
            return false;

        }

        // 指定個数分だけ
        foreach (string p in hash.Keys)
        {
            // Each value is converted with ToString. TeamClass.Set accepts only the exact key
            // teamName and returns false for other keys, but that result is not checked, so this
            // method still returns true.
            team.Set(p, hash[p].ToString());

        }

        // 処理成功
        return true;
    }

    /// <summary>
    /// チーム一覧をクリアする
    /// </summary>
    public static void Clear()
    {
        teamClass.Clear();
    }

    /// <summary>
    /// シリアルからパーティ検索
    /// </summary>
    /// <param name="serial"></param>
    /// <returns></returns>
    public static bool FindSerial(Int64 serial)
    {
        bool ret = false;

        // Only teams numbered 1 through the current count are visited. For example, with teams 1,
        // 2 and 5, the numbers 1 to 3 are looked up: 3 logs a warning and team 5 is never
        // searched.
        for (int i = 1; i <= teamClass.Count; i++) 
        {
            // チームを検索
            TeamClass found = teamClass.Find(delegate(TeamClass team) { return team.TeamNo == i; });

            // NULLなら警告を出力
            if (found == null)
            {
                Debug.LogWarning("teamNo [ " + i + " ] is not found.");
                
            }
            else
            {
                // TeamClass.Find logs a warning for each team that lacks the serial, so one search
                // can log several warnings before it finds a match or returns false.
                TeamMemberClass TeamMember = found.Find(serial);
                if (TeamMember != null) 
                {
                    return true;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// シリアルリストの取得
    /// </summary>
    /// <returns></returns>
    public static List < Int64> GetSerialList()
    {
        List < Int64 > list = new List<Int64>();
        // Walks the teams by number the same way FindSerial does, so serials come grouped by team
        // number and in each team's member order. Serials repeated across teams and members with
        // serial 0 or less are all included.
        for (int i = 1; i <= teamClass.Count; i++)
        {
            // チームを検索
            TeamClass found = teamClass.Find(delegate(TeamClass team) { return team.TeamNo == i; });

            // NULLなら警告を出力
            if (found == null)
            {
                Debug.LogWarning("teamNo [ " + i + " ] is not found.");

            }
            else
            {
                List<TeamMemberClass> member = found.MemberList;
                foreach (TeamMemberClass TeamMember in member)
                {
                    list.Add(TeamMember.Serial);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// ソートメソッド
    /// </summary>
    /// <param name="x">カード</param>
    /// <param name="y">カード</param>
    /// <returns>0:同値、-1:yが大きい</returns>
    public static int sortBody(int x, int y, TeamMemberClass orgX, TeamMemberClass orgY)
    {
        // LV比較
        int val = x - y;

        // 0以上なら
        if (val > 0)
        {
            return 1;

            // 0未満なら
        }
        else if (val < 0)
        {
            return -1;

        }

        return 0;
    }

    /// <summary>
    /// Reads only each member's first style. For a member with a positive serial, the card comes
    /// from CardCache and its Style1No is looked up in CharaStyleEntity, and a style with no entry
    /// is skipped. The style's buff group number and the card's Style1Lv go to
    /// BuffDebuff.MakeBuffFromStyle, and each resulting buff becomes one StyleBuffData.
    /// </summary>
    public static List<int> GetTeamStyle(int teamNo, int styleIndex)
    {
        List<StyleBuffData> list = new List<StyleBuffData>();
        // チームを検索
        TeamClass team = Find(teamNo);

        foreach (TeamMemberClass member in team.MemberList)
        {
            Int64 serial = member.Serial;
            if (serial > 0)
            {
                CardClass card = CardCache.Find(serial);
                int style = 0;
                int styleLv = 0;
                style = card.Style1No;
                styleLv = card.Style1Lv;
                CharaStyleDetail styleDetail = Master.Instance.FindEntity<CharaStyleEntity>().Find(style);
                if (styleDetail == null) continue;
                int styleBuffNo = styleDetail.StyleBuffGroupNo;
                StyleBuffDetail styleBuffDetail = Master.Instance.FindEntity<StyleBuffEntity>().Find(styleBuffNo);

                BuffDebuff.Buff[] bl = BuffDebuff.MakeBuffFromStyle(styleBuffNo, styleLv);
                foreach (BuffDebuff.Buff buff in bl)
                {
                    StyleBuffData tmp = new StyleBuffData();
                    tmp.buffId = buff.BuffId;
                    tmp.range = styleBuffDetail.EffectRange;
                    tmp.target = false;
                    // target becomes true when either the first force number or the first group
                    // number of the buff group's detail is positive; range and target are carried
                    // along, but GetTeamStyle2 ranks on buffId and power alone.
                    if (styleBuffDetail.EffectForceNo1 > 0 || styleBuffDetail.EffectGroupNo1 > 0)
                    {
                        tmp.target = true;
                    }
                    tmp.power = buff.Power;
                    list.Add(tmp);
                }
            }
        }

        List<int> tbl =  GetTeamStyle2(list);
        return tbl;
    }

    /// <summary>
    /// Merges entries that share a buffId by adding each later power into the first entry with that
    /// id. StyleBuffData is a class, so that first entry is the same object as in buffList, and its
    /// power changes there as well.
    /// </summary>
    public static List<int> GetTeamStyle2(List<StyleBuffData> buffList)
    {
        List<StyleBuffData> list = new List<StyleBuffData>();
        List<int> ret = new List<int>();
        foreach (StyleBuffData tmp in buffList)
        {
            bool newFlag = true;
            foreach (StyleBuffData lTmp2 in list)
            {
                if (lTmp2.buffId == tmp.buffId)
                {
                    newFlag = false;
                    lTmp2.power += tmp.power;
                }
            }
            if (newFlag) list.Add(tmp);
        }

        // Sorts by merged power, largest first, through the float overload of sortBody. List.Sort
        // is not stable, so entries with equal power may come out in any order.
        list.Sort(delegate (StyleBuffData x, StyleBuffData y) {return sortBody(x.power, y.power, x, y); });
        // 効果量の大きい順にソート済み


        int j = 0;
        foreach (StyleBuffData lTmp in list)
        {
            ret.Add((int)lTmp.buffId);
            j++;
            // Stops after the third id, so at most three are returned. For example, Attack 10,
            // Defense 5, Attack 4, Critical 8 and Heal 1 merge to Attack 14, Critical 8, Defense 5
            // and Heal 1, and the result is Attack, Critical, Defense.
            if (j > 2) break;
        }

        return ret;
    }

    /// <summary>
    /// ソートメソッド
    /// </summary>
    /// <param name="x">効果量</param>
    /// <param name="y">効果量</param>
    /// <returns>0:同値、-1:xが大きい</returns>
    private static int sortBody(float x, float y, StyleBuffData orgX, StyleBuffData orgY)
    {
        // 効果量比較
        float val = x - y;

        // 0未満なら
        if (val < 0)
        {
            // Reversed from the int overload: x=2.5, y=4 gives 1, so the smaller power sorts after
            // and larger powers come first.
            return 1;

            // 0より大きいなら
        }
        else if (val > 0)
        {
            return -1;

        }

        return 0;
    }

    /// <summary>
    /// Concatenates a two-character label for each id in list order; ids outside the switch add
    /// nothing, and some ids share a label. A single id also gets 特化, and スタイル always closes the
    /// name, so [AttackPower] gives 攻撃特化スタイル, [AttackPower, DefensePower] gives 攻撃防御スタイル, and an
    /// empty list gives just スタイル.
    /// </summary>
    public static string GetTeamStyleName(List<int>list)
    {
        string ret=string.Empty;
        foreach (int tmp in list)
        {
            BuffDebuff.BuffId buffId = (BuffDebuff.BuffId)tmp;
            switch(buffId)
            {
                case BuffDebuff.BuffId.AttackPower:
                    ret += "攻撃";
                    break;
                case BuffDebuff.BuffId.CoopRate:
                    ret += "連率";
                    break;
                case BuffDebuff.BuffId.CriticalRate:
                    ret += "会心";
                    break;
                case BuffDebuff.BuffId.DefensePower:
                    ret += "防御";
                    break;
                case BuffDebuff.BuffId.RecoveryPower:
                    ret += "回復";
                    break;
                case BuffDebuff.BuffId.TensionBoost:
                    ret += "気合"; 
                    break;
                case BuffDebuff.BuffId.Tension:
                    ret += "気合";
                    break;
                case BuffDebuff.BuffId.Dot:
                    ret += "怪我";
                    break;
                case BuffDebuff.BuffId.CureDot:
                    ret += "不傷";
                    break;
                case BuffDebuff.BuffId.Stun:
                    ret += "失神";
                    break;
                case BuffDebuff.BuffId.CureStun:
                    ret += "不眩";
                    break;
                case BuffDebuff.BuffId.Damage:
                    ret += "追打";
                    break;
                case BuffDebuff.BuffId.Heal:
                    ret += "回復";
                    break;
                case BuffDebuff.BuffId.Hot:
                    ret += "復奪";
                    break;
                case BuffDebuff.BuffId.JammingCoop:
                    ret += "封印";
                    break;
                case BuffDebuff.BuffId.RecoverDropUp:
                    ret += "継回";
                    break;
                case BuffDebuff.BuffId.ResistantStun:
                    ret += "失神";
                    break;
                default:
                    break;

            }
        }
        if (list.Count == 1) ret += "特化";
        ret += "スタイル";
        return ret;
    }

    /// <summary>
    /// チーム効果判定
    /// </summary>
    /// <returns>バフ一覧</returns>
    public static List<BuffDebuff.Buff> GetBuffList()
    {
        // The member at index 5 is read with no check, so the selected team must exist and hold at
        // least six members; otherwise a null team or an out-of-range index throws.
        TeamClass team = Find(SelectTeamNo);
		List<BuffDebuff.Buff> list = new List<BuffDebuff.Buff>();
        //　リーダースタイルのみを見る
        Int64 serial = team.MemberList[5].Serial;
        // A leader slot whose serial is 0 or less yields an empty list.
        if (serial > 0)
        {
            // 流派テストでテーブルから取得する
            CharaStyleDetail ls1 = null;
            // Each level starts at the leader's own level for that style and grows for each other
            // member who shares the style.
            int LsLv1 = 0;
            CharaStyleDetail ls2 = null;
            int LsLv2 = 0;
            // リーダーのカード情報を取得
            CardClass lCard = CardCache.Find(serial);

            // カードが見つからなければ終了
            if (lCard == null)
            {
                return list;
            }

            // A style number of 0 or less, or one missing from CharaStyleEntity, leaves the detail
            // null, and that style then contributes no buffs.
            if(lCard.Style1No >0)
            {
                ls1 = Master.Instance.FindEntity<CharaStyleEntity>().Find(lCard.Style1No);
                LsLv1 = lCard.Style1Lv;
            }
            if (lCard.Style2No > 0)
            {
                ls2 = Master.Instance.FindEntity<CharaStyleEntity>().Find(lCard.Style2No);
                LsLv2 = lCard.Style2Lv;
            }

            // The leader is skipped by matching its card serial, and members with no serial or no
            // cached card are skipped too. For example, a leader with Style1Lv 3 and two other
            // members holding that style in either slot gives LsLv1 = 3 + 3 + 3 = 9.
            foreach (TeamMemberClass tmpMember in team.MemberList)
            {
                if (tmpMember.Serial <= 0)
                {
                    continue;
                }
                if (tmpMember.Serial == lCard.CardSerial)
                {
                    continue;
                }

                CardClass card = CardCache.Find(tmpMember.Serial);

                if (card == null)
                {
                    continue;
                }

                if (ls1 != null)
                {
                    if (card.Style1No > 0 && card.Style1No == ls1.CharaStyleNo)
                    {
                        // A matching member adds the leader's own style level again, not the
                        // member's. A member whose second style equals the leader's first style
                        // also raises LsLv1.
                        LsLv1 += lCard.Style1Lv;
                    }
                    else if (card.Style2No > 0 && card.Style2No == ls1.CharaStyleNo)
                    {
                        LsLv1 += lCard.Style1Lv;
                    }
                }
                if (ls2 != null)
                {
                    // Same rule for the leader's second style, which adds Style2Lv per matching
                    // member; one member can raise both levels if it matches both styles.
                    if (card.Style1No > 0 && card.Style1No == ls2.CharaStyleNo)
                    {
                        LsLv2 += lCard.Style2Lv;
                    }
                    else if (card.Style2No > 0 && card.Style2No == ls2.CharaStyleNo)
                    {
                        LsLv2 += lCard.Style2Lv;
                    }
                }
            }

            // Buffs from the first style come before those from the second in the returned list.
            if (ls1 != null)
            {
                int ls1Id = ls1.StyleBuffGroupNo;
                list.AddRange(
                    BuffDebuff.MakeBuffFromStyle(ls1Id, LsLv1)
                    );
            }
            if (ls2 != null)
            {
                int ls2Id = ls2.StyleBuffGroupNo;
                list.AddRange(
                    BuffDebuff.MakeBuffFromStyle(ls2Id, LsLv2)
                    );
            }
        }

        return list;
    }


    /// <summary>
    /// Mutable record that GetTeamStyle fills; GetTeamStyle2 adds to power in place on these same
    /// objects.
    /// </summary>
    public class StyleBuffData
    {

        public BuffDebuff.BuffId buffId;

        public int range;
        public float power;

        public bool target;
    }
}
