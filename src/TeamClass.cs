/*
 * Models a team as a number, a name, a leader serial and a list of members, each member being a
 * card serial with a slot number. Teams count as equal when their team numbers match, which lets
 * TeamCache remove teams by building a new TeamClass from a number alone. The loading Add parses
 * member entries from decoded JSON, and Get and Set expose the number and the name through string
 * keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// -------------------------------------------------- ///
/// @brief チーム内に登録されている１人分のデータ
/// -------------------------------------------------- ///
public class TeamMemberClass
{
    /// <summary>
	/// パーティシリアル
	/// </summary>
    private Int64 cardSerial;

    /// <summary>
    /// スロット番号
    /// </summary>
    private int slotNo;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="serial">パーティシリアル</param>
    public TeamMemberClass(Int64 serial)
    {
        cardSerial = serial;
        // The slot starts at 0; TeamClass.Add assigns the parsed slot after construction.
        slotNo = 0;
    }

    #region Get/Setアクセッサ
    /// <summary>
    /// シリアル
    /// </summary>
    public long Serial
    {
        get { return cardSerial; }
        set { cardSerial = value; }
    }
    /// <summary>
    /// スロット番号
    /// </summary>
    public int SlotNo
    {
        get { return slotNo; }
        set { slotNo = value; }
    }
    #endregion
}

/// -------------------------------------------------- ///
/// @brief チームのデータ
/// -------------------------------------------------- ///
public class TeamClass : IEquatable<TeamClass>
{
    /// <summary>
    /// チーム番号
    /// </summary>
    private int teamNo;

    /// <summary>
    /// 名前
    /// </summary>
    private string name;

    /// <summary>
    /// 隊長シリアル
    /// </summary>
    private Int64 leaderSerial;

    /// <summary>
    /// 隊員リスト
    /// </summary>
    private List<TeamMemberClass> memberList = new List<TeamMemberClass>();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="teamNo">チーム番号</param>
    public TeamClass(int teamNo)
    {
        // Only the number is set here; the name stays null, the leader 0 and the member list empty
        // until Add fills them.
        TeamNo = teamNo;
    }

    #region Get/Setアクセッサ
    /// <summary>
	/// チーム番号
	/// </summary>
	public int TeamNo
    {
        get
        {
            return teamNo;

        }
        set
        {
            teamNo = value;

        }

    }

    /// <summary>
    /// チーム名
    /// </summary>
    public string TeamName
    {
        get
        {
            return name;

        }
        set
        {
            name = value;

        }

    }

    /// <summary>
    /// 隊長シリアル
    /// </summary>
    public Int64 LeaderSerial
    {
        get
        {
            return leaderSerial;

        }
        set
        {
            leaderSerial = value;

        }

    }

    /// <summary>
    /// メンバー一覧
    /// </summary>
    public List<TeamMemberClass> MemberList
    {
        get
        {
            return memberList;

        }
        set
        {
            memberList = value;

        }

    }
    #endregion

    /// <summary>
    /// カードの追加
    /// </summary>
    public void Add(TeamMemberClass card)
    {
        MemberList.Add(card);

    }

    /// <summary>
    /// シリアルの検索
    /// </summary>
    public TeamMemberClass Find(Int64 serial)
    {
        // Returns the first member holding the serial; on a miss it logs a warning and returns
        // null.
        TeamMemberClass member = MemberList.Find(delegate(TeamMemberClass team) { return team.Serial == serial; });

        if (member == null)
        {
            UnityEngine.Debug.LogWarning("serial [ " + serial + " ] is not found.");

        }

        return member;

    }

    /// <summary>
    /// Equals(等価比較メソッド)
    /// </summary>
    public bool Equals(TeamClass team)
    {
        // Only team numbers are compared; name, leader and members are ignored, so two teams with
        // the same number are equal even if their contents differ.
        return this.teamNo.Equals(team.teamNo);


    }
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;

        }

        TeamClass team = obj as TeamClass;

        if (team == null)
        {
            return false;

        }
        return Equals(team);
    }
    /// <summary>
    /// ハッシュコードを返却
    /// </summary>
    /// <returns>HASHコードを返却</returns>
    public override int GetHashCode()
    {
        // Hashes the same team number that Equals compares, which keeps the two consistent for
        // hashed collections.
        return TeamNo.GetHashCode();
    }

    /// <summary>
    /// 追加処理
    /// </summary>
    /// <param name="teamNo">No</param>
    /// <param name="name">名前</param>
    /// <param name="leaderSerial">リーダー番号</param>
    /// <param name="cards">カード情報</param>
    public void Add(int teamNo, String name, Int64 leaderSerial, IList cards)
    {
        // Number, name and leader are overwritten, but members are appended without clearing, so
        // calling this twice on one team duplicates its members.
        TeamNo = teamNo;
        TeamName = name;
        LeaderSerial = leaderSerial;
        foreach (IDictionary cardData in (IList)cards)
        {
			Int64 ser = 0;

			int slno = 0;

            // Entries with no cardSerial key are skipped with no log, and entries whose serial is
            // not a 64-bit integer log a warning and are skipped. slotNo is read only once the
            // serial parses, and int.Parse throws if its text is not an integer. A serial of 0
            // still becomes a member.
            if (cardData.Contains("cardSerial"))
            {
                long tmp;
                if (Int64.TryParse(cardData["cardSerial"].ToString(),out tmp))
                {
                    ser = Int64.Parse(cardData["cardSerial"].ToString());
                    slno = int.Parse (cardData["slotNo"].ToString());

                    TeamMemberClass team = new TeamMemberClass(ser);
                    team.SlotNo = slno;
                    MemberList.Add(team);
                }
                else
                {
                    Debug.LogWarning("List : key [ cardSerial ] is format error");
                }
            }
        }
    }

    /// <summary>
	/// string属性の取得
	/// </summary>
	/// <param name="key">キー</param>
	/// <returns>値</returns>
	public string Get(string key)
    {
        // Keys are lowercased first, so TeamName and teamname both match, and the warning shows
        // the lowercased key.
        key = key.ToLower();
        string value = string.Empty;

        // 引数により分岐
        switch (key)
        {
            case "teamno":
                value = TeamNo.ToString();
                break;

            case "teamname":
                value = TeamName;
                break;
            // それ以外
            default:
                // キーが見つからない旨をログに出力
                Debug.LogWarning("Key [" + key + " ] is not found.");
                value = string.Empty;

                break;
        }

        // 戻り値を返却
        return value;

    }

    /// <summary>
    /// データの設定
    /// </summary>
    /// <param name="key">キー</param>
    /// <param name="value">値</param>
    /// <returns>成功可否</returns>
    public bool Set(string key, string value)
    {
        // 引数により分岐
        switch (key)
        {
            // Unlike Get, the key is matched case-sensitively, and only the name can be changed;
            // teamNo and any other key log a warning and return false.
            case "teamName":
                TeamName =  value;
                break;

            // それ以外
            default:
                // キーが見つからない旨をログに出力
                Debug.LogWarning("Key [" + key + " ] is not found.");
                return false;
        }
        return true;

    }

}
