/// <summary>
/// Plain holders for lucky-number event data: each day item holds two turns, and each turn bundles
/// a reward, a result, a DEventLuckyNumberMe with the my_ numbers, and a time string.
/// </summary>
public class DEventLuckyNumberItem
{
    public string day;
    public DEventLuckyNumberTurn turn1;
    public DEventLuckyNumberTurn turn2;
}

public class DEventLuckyNumberTurn
{
    public DEventLuckyNumberReward giaithuong;
    public DEventLuckyNumberResult ketqua;
    public DEventLuckyNumberMe sochon;
    public string time;
}

public class DEventLuckyNumberReward
{
    public string dacbiet;
    public string sodau;
    public string socuoi;
}

public class DEventLuckyNumberResult
{
    public string number;
    public string socuoi;
    public string sodau;
}

public class DEventLuckyNumberMe
{
    public string my_number;
    public string my_last;
    public string my_first;
}
