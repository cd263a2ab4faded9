/*
 * Detects chain combinations among the players queued to act in a battle. InitBoot runs once and
 * expands every chain in the master data into all the member subsets that its minimum count
 * allows, split into group-only, force-only and mixed item/character lists. InitBattle keeps only
 * the subsets the current party can fill with distinct players, and it records which chain ids are
 * still possible, in order. On each check, Check slides windows over the action queue and asks
 * checkOne whether a window forms a given chain; passed then rolls that chain's activation chance
 * and builds the Result. InitBoot must run before InitBattle, and InitBattle and ClearUsedCoop
 * must both run before Check, because each reads collections that the earlier calls create.
 */
using System.Linq;
using System.Collections.Generic;
using PRIROVEL.Engine;

public static class Cooperation
{

    /// <summary>
    /// Per-battle lookup from a space-joined, sorted list of group numbers to the chain id it
    /// triggers; InitBattle fills it from masterGroupCoop and checkOne queries it.
    /// </summary>
    static Dictionary<string,int> groupCoop = null;
    /// <summary>
    /// Same as groupCoop, but keyed by force numbers.
    /// </summary>
    static Dictionary<string,int> forceCoop= null;

    /// <summary>
    /// Mixed item/character subsets that the current party can fill; slot 0 of each array carries
    /// the chain id.
    /// </summary>
    static List<Coop[]> coopData=null;
    /// <summary>
    /// Every group-only and force-only member subset, built once by InitBoot; element 0 is the
    /// chain id and the rest are the required numbers.
    /// </summary>
    static List<int[]> masterGroupCoop=null,masterForceCoop=null;
    /// <summary>
    /// Every mixed subset built by InitBoot, laid out like coopData.
    /// </summary>
    static List<Coop[]> masterCoopData=null;
    /// <summary>
    /// Chain ids, in master-data order, that have at least one candidate this battle; Check tries
    /// them in this order, so earlier ids win.
    /// </summary>
    static List<int> coopPriority;
    /// <summary>
    /// Chain ids already attempted. passed adds an id before its random roll, so each chain gets
    /// one roll until ClearUsedCoop empties the list; only ClearUsedCoop creates the list, so it
    /// must run before Check.
    /// </summary>
    static List<int> usedCoopList;

    static void dumpArray(string msg,int[] arr)
    {
        foreach(int tmp in arr){
            msg+=" "+tmp;
        }
    }

    /// <summary>
    /// Lazily maps each index combination from the integer overload back to the matching elements.
    /// </summary>
    public static IEnumerable<IEnumerable<T>> Combinations<T>( IEnumerable<T> elements, int k)
    {
        return from indexCombo in Combinations(elements.Count(), k)
               select from index in indexCombo
                   select elements.ElementAt(index);
    }

    /// <summary>
    /// Returns every k-element subset of the indices 0..n-1 as ascending arrays in lexicographic
    /// order; maxIndex[i] is the highest value slot i may hold (i + n - k). For n=4, k=2 it yields
    /// [0,1],[0,2],[0,3],[1,2],[1,3],[2,3]. subSetLenght must be at least 1, since intArr[0] is
    /// read.
    /// </summary>
    public static List<int[]> Combinations(int setLenght, int subSetLenght)
    {
        List<int[]> retVal = new List<int[]>();
        int index = subSetLenght - 1;
        int lastIndex = setLenght - subSetLenght;
        int[] intArr = new int[subSetLenght];
        int[] maxIndex = new int[subSetLenght];

        for (int i = 0; i < subSetLenght; i++)
        {
            intArr[i] = i;
            maxIndex[i] = i + lastIndex;
        }

        // make permutation
        while (true)
        {
            // output permutation result
            int[] permutation = new int[subSetLenght];
            for (int j = 0; j < subSetLenght; j++)
            {
                permutation[j] = intArr[j];
            }
            retVal.Add(permutation);
            // Slot 0 at its ceiling means the last combination, e.g. [2,3] for n=4, k=2, has just
            // been emitted.
            if (intArr[0] >= maxIndex[0])
                break;

            // Finds the first slot after 0 that has hit its ceiling, bumps the slot before it and
            // resets the tail to consecutive values, so [0,3] becomes [1,2].
            int i = 1;
            for (; i < subSetLenght; i++)
            {
                if (intArr[i] >= maxIndex[i])
                {
                    intArr[i - 1]++;
                    for (int j = i; j < subSetLenght; j++)
                    {
                        intArr[j] = intArr[j - 1] + 1;
                    }
                    break;
                }
            }
            // No slot reached its ceiling (i ran to the end), so only the last slot advances, e.g.
            // [0,1] to [0,2].
            if (i > index)
            {
                intArr[index]++;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Lets every chain be rolled again; the first call also creates the list.
    /// </summary>
    public static void ClearUsedCoop()
    {
        if(usedCoopList==null){
            usedCoopList = new List<int>();
        }else{
            usedCoopList.Clear();
        }
    }

    static bool initialized = false;

    /// <summary>
    /// Runs only once because of the initialized flag, so later calls keep the first result. For
    /// each chain with chainNo&gt;0 it reads the chain's members, classifies the chain and expands
    /// it into subsets with makeVariation.
    /// </summary>
    public static void InitBoot()
    {
        if(initialized)return;
        initialized=true;
        masterGroupCoop=new List<int[]>();
        masterForceCoop=new List<int[]>();
        masterCoopData=new List<Coop[]>();
        coopPriority=new List<int>();
        groupCoop=new Dictionary<string,int>();
        forceCoop=new Dictionary<string,int>();
        coopData=new List<Coop[]>();

        Master m = SingletonBehaviour<Master>.Instance;
        ChainMemberEntity cme = m.FindEntity<ChainMemberEntity>();
        List<ChainDetail> cdList = m.FindEntity<ChainEntity>().FindCollection("chainNo>0");
        string key;
        int chainId;
        foreach(ChainDetail cd in cdList){
            chainId=cd.ChainNo;
            key = "chainNo=="+chainId;
            int minNum=cd.ActiveMinCnt;
            List<ChainMemberDetail> cmdList=cme.FindCollection(key);
            // A chain stays group-only while no member names an item, character or force, and
            // stays force-only while no member names an item, character or group. A member with
            // all zeros leaves both flags set, and group-only is tested first.
            bool groupOnly=true;
            bool forceOnly=true;
            foreach(ChainMemberDetail cmd in cmdList){
                if(cmd.ItemNo!=0 || cmd.CharaNo!=0){
                    groupOnly=false;
                    forceOnly=false;
                }
                if(cmd.ForceNo!=0){
                    groupOnly=false;
                }
                if(cmd.GroupNo!=0){
                    forceOnly=false;
                }
                // Once both flags are false the chain is mixed, and the remaining members cannot
                // change that.
                if(!groupOnly && !forceOnly){
                    break;
                }
            }
            if(groupOnly){
                List<short> groupList=new List<short>();
                for(int i=0;i<cmdList.Count;i++){
                    groupList.Add((short)cmdList[i].GroupNo);
                }
                // ActiveMinCnt sets the smallest subset size that still counts as the chain.
                makeVariation(ref masterGroupCoop,chainId,groupList,minNum);
            }
            else if(forceOnly){
                List<short> forceList=new List<short>();
                for(int i=0;i<cmdList.Count;i++){
                    forceList.Add((short)cmdList[i].ForceNo);
                }
                makeVariation(ref masterForceCoop,chainId,forceList,minNum);
            }else{
                // Items are copied first, then characters; type 0 marks an item number and type 1
                // a character number, matching how InitBattle and checkOne compare them with
                // CardNo and CharaNo.
                Coop[] mixture;
                mixture = new Coop[cmdList.Count];
                int count=0;
                for(int i=0;i<cmdList.Count;i++){
                    if(cmdList[i].ItemNo!=0){
                        mixture[count].type=0;
                        mixture[count].no=(short)cmdList[i].ItemNo;
                        count++;
                    }
                }
                for(int i=0;i<cmdList.Count;i++){
                    if(cmdList[i].CharaNo!=0){
                        mixture[count].type=1;
                        mixture[count].no=(short)cmdList[i].CharaNo;
                        count++;
                    }
                }
                makeVariation(ref masterCoopData,chainId,mixture,minNum);
            }
        }
    }

    /// <summary>
    /// Rebuilds the per-battle tables from the master subsets for the current party; it must run
    /// after InitBoot, which creates the collections cleared here.
    /// </summary>
    public static void InitBattle(BattleController bc)
    {
        List<BattlePlayer> plist = new List<BattlePlayer>(bc.GetPlayerList());
        // 助っ人と同じキャラが他にいる場合は助っ人をリストから排除する
        foreach(BattlePlayer bp in plist)
        {
            // Only the first player with a nonzero helper is examined. It is dropped when another
            // player has the same character, so that pair cannot fill two slots of one chain;
            // breaks leave both loops right after the removal, so the list is not enumerated again
            // after it changes.
            if(bp.helper != 0)
            {
                int charaNo = bp.Param.CharaNo;
                foreach(BattlePlayer bp2 in plist)
                {
                    if(bp2 != bp && bp2.Param.CharaNo == charaNo)
                    {
                        plist.Remove(bp);
                        break;
                    }
                }
                break;
            }
        }

        groupCoop.Clear();
        // A subset matches when each required group can go to a different player: mask keeps one
        // bit per player position in plist for players already taken, so a subset that needs group
        // 3 twice needs two group-3 players.
        foreach(int[] d in masterGroupCoop){
            bool match = true;
            int mask = 0;
            for(int i=1;i<d.Length;i++){
                bool innerMatch = false;
                int mask2 = 1;
                foreach(BattlePlayer bp in plist){
                    if((mask&mask2)==0){
                        if(d[i]==bp.Param.GroupNo){
                            mask|=mask2;
                            innerMatch = true;
                            break;
                        }
                    }
                    mask2<<=1;
                }
                if(!innerMatch){
                    match=false;
                    break;
                }
            }
            if(match){
                // The key sorts the numbers after slot 0 on a copy made by ToList, so it does not
                // depend on member order and the master arrays stay unchanged; when two subsets
                // give the same key, the later one overwrites the chain id.
                groupCoop[getHashKey(d.ToList(),true)]=d[0];
            }
        }

        forceCoop.Clear();
        foreach(int[] d in masterForceCoop){
            bool match = true;
            int mask = 0;
            for(int i=1;i<d.Length;i++){
                bool innerMatch = false;
                int mask2 = 1;
                foreach(BattlePlayer bp in plist){
                    if((mask&mask2)==0){
                        if(d[i]==bp.Param.ForceNo){
                            mask|=mask2;
                            innerMatch = true;
                            break;
                        }
                    }
                    mask2 <<=1;
                }
                if(!innerMatch){
                    match=false;
                    break;
                }
            }
            if(match){
                forceCoop[getHashKey(d.ToList(),true)]=d[0];
            }
        }

        coopData.Clear();
        // Type 0 entries are matched against a player's CardNo and type 1 entries against CharaNo,
        // each player being used at most once.
        foreach(Coop[] d in masterCoopData){
            bool match = true;
            int mask = 0;
            for(int i=1;i<d.Length;i++){
                bool innerMatch = false;
                int mask2 = 1;
                foreach(BattlePlayer bp in plist){
                    if((mask&mask2)==0){
                        if(d[i].type==0){
                            if(d[i].no==bp.Param.CardNo){
                                mask|=mask2;
                                innerMatch = true;
                                break;
                            }
                        }else{
                            if(d[i].no==bp.Param.CharaNo){
                                mask|=mask2;
                                innerMatch = true;
                                break;
                            }
                        }
                    }
                    mask2<<=1;
                }
                if(!innerMatch){
                    match=false;
                    break;
                }
            }
            if(match){
                coopData.Add(d);
            }
        }

        Master m = SingletonBehaviour<Master>.Instance;
        List<ChainDetail> cdList = m.FindEntity<ChainEntity>().FindCollection("chainNo>0");
        coopPriority.Clear();
        int chainId; 
        // Priority follows the order in which FindCollection returns the chains, keeping only ids
        // that have a candidate in at least one of the three tables.
        foreach(ChainDetail cd in cdList){
            chainId=cd.ChainNo;
            bool found=false;
            foreach(int tmp in groupCoop.Values){
                if(tmp==chainId){
                    found=true;
                    break;
                }
            }
            if(!found){
                foreach(int tmp in forceCoop.Values){
                    if(tmp==chainId){
                        found=true;
                        break;
                    }
                }
            }
            if(!found){
                for(int i=0;i<coopData.Count;i++){
                    if(coopData[i][0].no==chainId){
                        found=true;
                        break;
                    }
                }
            }
            if(found){
                coopPriority.Add(chainId);
            }
        }
    }

    /// <summary>
    /// For each subset size from min(count, 6) down to num, appends every combination of list
    /// members, each prefixed by coopId at index 0. For 4 members and num 2 this adds 1 + 4 + 6 =
    /// 11 arrays, larger ones first. Too few members logs an error and adds nothing.
    /// </summary>
    static void makeVariation(ref List<int[]> master,int coopId,List<short> list,int num){
        if(list.Count<num){
            Debug.LogError("coopId:"+coopId+" "+list.Count+"<="+num);
            return;
        }
        if(num>6)Debug.LogError("coopId:"+coopId+" min:"+num);
        int max = (list.Count>=6)?6:list.Count;
        for(int i=max;i>=num;i--){
            List<int[]> ret2 = Combinations(list.Count,i);
            foreach(int[] ary in ret2){
                int[] tmp=new int[ary.Length+1];
                tmp[0]=coopId;
                for(int j=0;j<ary.Length;j++){
                    tmp[1+j]=list[ary[j]];
                }
                master.Add(tmp);
            }
        }
    }

    /// <summary>
    /// Same expansion for mixed chains; slot 0 is a header of type 99 that carries the chain id in
    /// no, which InitBattle and checkOne read as coopData[i][0].no.
    /// </summary>
    static void makeVariation(ref List<Coop[]> master,int coopId,Coop[] list,int num){
        if(list.Length<num){
            Debug.LogError("coopId:"+coopId+" "+list.Length+"<="+num);
            return;
        }
        if(num>6)Debug.LogError("coopId:"+coopId+" min:"+num);
        int max = (list.Length>=6)?6:list.Length;
        for(int i=max;i>=num;i--){
            List<int[]> ret2 = Combinations(list.Length,i);
            foreach(int[] ary in ret2){
                Coop[] tmp=new Coop[ary.Length+1];
                tmp[0].type=99;
                tmp[0].no=(short)coopId;
                for(int j=0;j<ary.Length;j++){
                    if(ary[j]>=list.Length)Debug.LogError(ary[j]+" "+list.Length);
                    tmp[1+j]=list[ary[j]];
                }
                master.Add(tmp);
            }
        }
    }

    /// <summary>
    /// Outcome of one successful chain roll, built by passed; ActorNo holds indices into
    /// bc.GetPlayerList() taken from the action queue, and ChainCount and TotalDamage are not set
    /// in this class.
    /// </summary>
    public class Result {
        public int CoopNo;
        public int Tension;
        public List<int> ActorNo;
        public string Name;
        public int ChainCount;
        public int AttackTarget;
        public int NumAttacker;
        public int TotalDamage;
        public float DamageRate;
        public int BuffGroup;
    }

    /// <summary>
    /// Rolls one chain for the players in arr (indices into the player list); it returns null when
    /// the chain was already tried or the roll fails.
    /// </summary>
    static Result passed(BattleController bc,int coopNo,int[] arr){

        if(usedCoopList.Contains(coopNo)) return null;

        dumpArray("debug: passed:",arr);

        int i;
        List<BattlePlayer> plist = bc.GetPlayerList();
        int ave =0;
        // A lock-on enemy from the controller wins; otherwise the first participant whose attack
        // needs target selection and has a target (TargetNo >= 0) supplies it.
        int attackTarget=bc.GetLockonEnemy();
        int numAttacker=0;
        float coopBuff=0;
        BuffDebuff.Buff[] buffs = bc.GetBuffs();

        for(i=0;i<arr.Length;i++){
            
            BattlePlayer bp=plist[arr[i]];
            bool needTargetSelect = bp.GetCurrentAttackNeedMoveF();
            if(needTargetSelect){
                numAttacker++;
                if(attackTarget < 0 && bp.TargetNo >=0){
                    attackTarget=bp.TargetNo;
                }
            }
            ave += bp.GetTension();
            // The CoopRate buffs of all participants are summed and later added to the chain's
            // ActiveRate.
            coopBuff+=BuffDebuff.GetPower(BuffDebuff.FilterOut(buffs,bp.Param),BuffDebuff.BuffId.CoopRate);
        }

        // Integer average: tensions 50, 60 and 71 give 181/3 = 60.
        ave/=arr.Length;
        Master m = SingletonBehaviour<Master>.Instance;
        ChainDetail cd = m.FindEntity<ChainEntity>().Find(coopNo);
        float coopRate = cd.ActiveRate;

        float totalRate=coopRate+coopBuff;

        // The chain is marked used before the roll, so a failed roll still spends its one attempt,
        // and checkOne's later paths for the same id then get null.
        usedCoopList.Add(coopNo);

        // Succeeds when the roll falls below totalRate: an ActiveRate of 0.3 plus 0.1 of buffs
        // gives roughly a 40% chance, and a totalRate of 0 or less never succeeds.
        if(UnityEngine.Random.Range(0f,1f)>=totalRate){
            return null;
        }

        Result res=new Result();
        res.CoopNo=coopNo;
        res.Name=cd.Name;
        res.Tension=ave;
        res.ActorNo=new List<int>();
        res.AttackTarget=attackTarget;
        res.NumAttacker=numAttacker;
        res.DamageRate=cd.DamageRate;
        res.BuffGroup=cd.ChainBuffGroupNo;
        // On success every participant is pointed at the shared target, when one was found.
        for(i=0;i<arr.Length;i++){
            if(attackTarget>=0 && plist[arr[i]].TargetNo!=attackTarget){
                plist[arr[i]].TargetNo=attackTarget;
            }
            res.ActorNo.Add(arr[i]);
        }
        return res;
    }

    /// <summary>
    /// Sorts the list in place, skipping index 0 when skip0 is set, and joins the values with
    /// spaces; [12, 5, 3, 5] with skip0 gives 3 5 5, so lists in any order give the same key. At
    /// least one value must follow the skipped slot, since list[sp] is read.
    /// </summary>
    private static string getHashKey<T>(List<T> list,bool skip0=false)
    {
        list.Sort(skip0?1:0,list.Count-(skip0?1:0),null);
        int sp=skip0?1:0;
        string key=list[sp].ToString();
        for(int i=sp+1;i<list.Count;i++){
            key += " "+list[i];
        }
        return key;
    }

    /// <summary>
    /// Tests one window of queued player indices against a single chain id, trying the group table,
    /// then the force table, then the mixed list, and returns at most one Result.
    /// </summary>
    static List<Result> checkOne(BattleController bc,int[] arr,int checkId)
    {
        List<BattlePlayer> plist = bc.GetPlayerList();
        List<short> gList=new List<short>();
        List<short> fList=new List<short>();
        dumpArray("debug: checkOne ",arr);

        // The helper's character number; a window that holds that character twice yields no chain.
        int helperId = -1;
        foreach(int i in arr){
            BattlePlayer bp=plist[i];
            if(bp.helper!=0){
                helperId = bp.Param.CharaNo;
                break;
            }
        }

        int num=0;

        foreach(int i in arr){
            BattlePlayer bp=plist[i];

            if(bp.Param.CharaNo==helperId)
            {
                if(++num==2)
                {
                    return new List<Result>();
                }
            }

            gList.Add((short)bp.Param.GroupNo);
            fList.Add((short)bp.Param.ForceNo);
        }

        // These lists are built in window order and then sorted by getHashKey, the same way
        // InitBattle built its keys.
        string hkey = getHashKey(gList);
        string fkey = getHashKey(fList);

        List<Result> ret=new List<Result>();

        if(groupCoop.ContainsKey(hkey)){
            int coopId = groupCoop[hkey];
            if(coopId==checkId){
                dumpArray("debug: group:",arr);
                Result res = passed(bc,coopId,arr);
                if(res!=null){
                    ret.Add(res);
                    return ret;
                }
            }
        }
        if(forceCoop.ContainsKey(fkey)){
            int coopId = forceCoop[fkey];
            if(coopId==checkId){
                dumpArray("debug: force:",arr);
                Result res = passed(bc,coopId,arr);
                if(res!=null){
                    ret.Add(res);
                    return ret;
                }
            }
        }
        {
            int clen = coopData.Count;
            int alen = arr.Length;
            for(int i=0;i<clen;i++){
                int no=coopData[i][0].no;
                if(no != checkId){
                    continue;
                }
                // A mixed subset applies only when its size equals the window size, so every
                // window member must be consumed.
                if(coopData[i].Length-1==alen){
                    // tmp marks consumed players with -1, and num2 counts those still unmatched,
                    // which must reach 0; matching is greedy, each requirement taking the first
                    // unused player that fits.
                    int[] tmp = (int[])arr.Clone();
                    int num2=alen;
                    for(int j=1;j<alen+1;j++){
                        Coop c=coopData[i][j];
                        if(c.type==0){
                            for(int k=0;k<alen;k++){
                                if(tmp[k]>=0 && c.no==plist[tmp[k]].Param.CardNo){
                                    tmp[k]=-1;
                                    num2--;
                                    break;
                                }
                            }
                        }
                        if(c.type==1){
                            for(int k=0;k<alen;k++){
                                if(tmp[k]>=0 && c.no==plist[tmp[k]].Param.CharaNo){
                                    tmp[k]=-1;
                                    num2--;
                                    break;
                                }
                            }
                        }
                    }
                    if(num2==0){
                        dumpArray("debug: mix:",arr);
                        Result res = passed(bc,coopData[i][0].no,arr);
                        if(res!=null){
                            ret.Add(res);
                            return ret;
                        }
                    }
                }
            }
        }
        return ret;
    }

    struct Coop {
        public short type;
        public short no;
    };

    /// <summary>
    /// Returns null when the queue holds one entry or none, and an empty list when nothing fires.
    /// For each unused chain in priority order it tries contiguous windows, longest first and left
    /// to right: a queue [3,0,5,1] is tried as [3,0,5,1], then [3,0,5] and [0,5,1], then [3,0],
    /// [0,5] and [5,1]. Players who are not adjacent in the queue are never tested together.
    /// </summary>
    public static List<Result> Check(BattleController bc)
    {
        if(bc.ActionQueue.Count<=1)return null;
        int[] orgArr=bc.ActionQueue.ToArray();
        int max=orgArr.Length;

        List<Result> reslist=new List<Result>();

        foreach(int cid in coopPriority){

            if(usedCoopList.Contains(cid)) continue;

            for(int i=max;i>=2;i--){
                // arr is reused for every offset of the same length; passed copies its values into
                // ActorNo rather than keeping the array.
                int[] arr=new int[i];
                for(int j=0;j<=max-i;j++){
                    System.Array.Copy(orgArr,j,arr,0,i);
                    List<Result> sub=checkOne(bc,arr,cid);
                    if(sub.Count>0){
                        reslist.AddRange(sub);
                        return reslist;
                    }
                }
            }
        }

        return reslist;
    }
}
