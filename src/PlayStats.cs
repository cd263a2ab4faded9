/*
 * Accumulates per-battle statistics through small recording methods, then exposes them as a
 * Hashtable, which is also logged as JSON, or as a binary stream. The arrays for card serials,
 * card numbers, tension and style use have six slots, one per party position, while turnOfRound
 * has one slot per round. Serialize and Deserialize must handle the fields in the same order and
 * with the same types.
 */
using System.IO; 
using MiniJSON;
using System.Collections;

public class PlayStats
{
	private bool success;               //全滅しなかった
	private int numContinue;            //コンティニューした回数
    private int numFever;               //フィーバーした回数
	private long givenDamage;           //与ダメージの合計
	private long sufferedDamage;        //被ダメージの合計
	private int[] turnOfRound;          //ラウンド内の経過ターン
    private int[] styleUseRate;         //スタイルを使用した回数
    private long[] cardSerial;          //カードシリアル
	private int[] cardNo;               //カード番号
	private int[] tension;              //テンション
	private int playerHP;               //プレイヤー残HP
	private int numSpAttack;            //ビジュアルスキル使用回数
	private int numRecoverItem;         //回復アイテム使用回数
	private int numCritical;            //クリティカルヒット回数
	private int numCoop;                //チェインクリエイト回数
	private int numCombo;               //コンボ回数
	private int maxCoopPerson;          //チェインクリエイト連携数
	private bool noBadState;            //不調を喰らわなかった
	private bool doBadState;            //不調を与えた
	private int maxKillCount;           //敵を倒した時の最大同時撃破数

    private SecureInt numStar;          //獲得星数

	/// <summary>
	/// numRound fixes turnOfRound's length; an object used for reading must be built with at least
	/// as many rounds as the writer had, since Deserialize fills the existing array.
	/// </summary>
	public PlayStats(int numRound)
	{
		success = false;
		numContinue = 0;
        numFever = 0;
		givenDamage = 0;
		sufferedDamage = 0;
        styleUseRate = new int[6];
        turnOfRound = new int[numRound];
        playerHP = 0;
        cardSerial = new long[6];
        cardNo = new int[6];
        tension = new int[6];
        numSpAttack = 0;
        numRecoverItem = 0;
        numCritical = 0;
        numCoop = 0;
        numCombo = 0;
        maxCoopPerson = 0;
        noBadState = true;
        doBadState = false;
        maxKillCount = 0;
	}

	public void Serialize(BinaryWriter writer)
	{
        // success is not part of the binary layout and is only reported through
        // GetParametersHashtable.
        writer.Write(numContinue);
        writer.Write(numFever);
        writer.Write(givenDamage);
        writer.Write(sufferedDamage);
        int len = turnOfRound.Length;
        writer.Write(len);
        for(int i = 0; i < len; i++)
            writer.Write(turnOfRound[i]);
        for(int i = 0; i < 6; i++)
            writer.Write(styleUseRate[i]);
        for(int i = 0; i < 6; i++)
            writer.Write(cardSerial[i]);
        for(int i = 0; i < 6; i++)
            writer.Write(cardNo[i]);
        for(int i = 0; i < 6; i++)
            writer.Write(tension[i]);
        writer.Write(playerHP);
        writer.Write(numSpAttack);
        writer.Write(numRecoverItem);
        writer.Write(numCritical);
        writer.Write(numCoop);
        writer.Write(numCombo);
        writer.Write(maxCoopPerson);
        writer.Write(noBadState);
        writer.Write(doBadState);
        writer.Write(maxKillCount);

        // numStar is written as its raw SecureInt bytes, and Deserialize reads back 8.
        writer.Write((byte[])numStar);
	}

    /// <summary>
    /// The arrays are stored by reference, so later changes to the stats show up in a table already
    /// returned; numStar is converted to a plain int.
    /// </summary>
    public Hashtable GetParametersHashtable()
    {
        Hashtable param = new Hashtable();
        param["success"] = success;
        param["numContinue"] = numContinue;
        param["numFever"] = numFever;
        param["givenDamage"] = givenDamage;
        param["sufferedDamage"] = sufferedDamage;
        param["turnOfRound"] = turnOfRound;
        param["styleUseRate"] = styleUseRate;
        param["cardSerial"] = cardSerial;
        param["cardNo"] = cardNo;
        param["tension"] = tension;
        param["playerHP"] = playerHP;
        param["numSpAttack"] = numSpAttack;
        param["numRecoverItem"] = numRecoverItem;
        param["numCritical"] = numCritical;
        param["numCoop"] = numCoop;
        param["numCombo"] = numCombo;
        param["maxCoopPerson"] = maxCoopPerson;
        param["noBadState"] = noBadState;
        param["doBadState"] = doBadState;
        param["maxKillCount"] = maxKillCount;

        param["numStar"] = (int)numStar;

        Debug.Log(Json.Serialize(param));
        return param;
    }

    public void Continue()
    {
        numContinue++;
    }

    public void Fever()
    {
        numFever++;
    }

    public void SpAttack()
    {
        numSpAttack++;
    }

    public void Critical()
    {
        numCritical++;
    }

    /// <summary>
    /// Counts each chain and keeps the largest participant count seen.
    /// </summary>
    public void Coop(int person)
    {
        numCoop++;
        if (person > maxCoopPerson)
            maxCoopPerson = person;
    }

    /// <summary>
    /// Only combos of 2 or more count, and each adds its length: combos of 1, 3 and 4 add 7.
    /// </summary>
    public void Combo(int combo)
    {
        if (combo >= 2)
            numCombo += combo;
    }

    public void AddStar(int val)
    {
        numStar = (SecureInt)((int)numStar + val);
    }

    public void AddRecoverItem(int val)
    {
        numRecoverItem += val;
    }

    public void AddGivenDamage(int val)
    {
        givenDamage += val;
    }

    public void AddSufferedDamage(int val)
    {
        sufferedDamage += val;
    }

    /// <summary>
    /// val indexes the six-slot array, so it must be 0 to 5.
    /// </summary>
    public void StyleUse(int val)
    {
        styleUseRate[val]++;
    }

    public void SetTurnOfRound(int round, int val)
    {
        turnOfRound[round] = val;
    }

    /// <summary>
    /// Copies the card serial, card number and tension from the controller's first six player
    /// slots, plus the HP from bc.Work.Hp; bc must have at least six players, and success gets the
    /// same value on every pass.
    /// </summary>
    public void SetResult(BattleController bc, bool success_)
    {
        for (int i = 0; i < 6; i++)
        {
            success = success_;
            cardSerial[i] = (long)bc.Work.param.players[i].CardSerial;
            cardNo[i] = (int)bc.Work.param.players[i].CardNo;
            tension[i] = (int)bc.Work.pWork[i].Tension;
        }
        playerHP = (int)bc.Work.Hp;
    }

    public void giveBadState()
    {
        doBadState = true;
    }

    public void sufferBadState()
    {
        noBadState = false;
    }

    /// <summary>
    /// Keeps the highest value passed in.
    /// </summary>
    public void KillCount(int num)
    {
        if (num > maxKillCount)
        {
            maxKillCount = num;
        }
    }

	/// <summary>
	/// Reads the fields in Serialize's order; success is not restored and keeps its current value.
	/// turnOfRound is filled in place, so a stored length larger than the array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void Deserialize(BinaryReader reader)
	{
        numContinue = reader.ReadInt32();
        numFever = reader.ReadInt32();
        givenDamage = reader.ReadInt64();
        sufferedDamage = reader.ReadInt64();
        {
            int len = reader.ReadInt32();
            for (int i = 0; i < len; i++)
                turnOfRound[i] = reader.ReadInt32();
        }
        for (int i = 0; i < 6; i++)
            styleUseRate[i] = reader.ReadInt32();
        for (int i = 0; i < 6; i++)
            cardSerial[i] = reader.ReadInt64();
        for (int i = 0; i < 6; i++)
            cardNo[i] = reader.ReadInt32();
        for (int i = 0; i < 6; i++)
            tension[i] = reader.ReadInt32();
        playerHP = reader.ReadInt32();
        numSpAttack = reader.ReadInt32();
        numRecoverItem = reader.ReadInt32();
        numCritical = reader.ReadInt32();
        numCoop = reader.ReadInt32();
        numCombo = reader.ReadInt32();
        maxCoopPerson = reader.ReadInt32();
        noBadState = reader.ReadBoolean();
        doBadState = reader.ReadBoolean();
        maxKillCount = reader.ReadInt32();

        numStar = (SecureInt)reader.ReadBytes(8);
	}
}
