/*
 * Player match statistics with counts held as strings. Losses are games played minus wins minus
 * draws, and the win rate is wins over games played as a percentage.
 */
using System;

[Serializable]
public class DUserStatistic
{
    public string vanchoi;
    public string vanthang;
    public string vanhoa;
    public DUserInfoShort uinfo;

    /// <summary>
    /// Example: 10 played, 6 won and 1 drawn give "3". Only vanchoi is checked for empty, so wins
    /// and draws must parse.
    /// </summary>
    public string Lose()
    {
        if (string.IsNullOrEmpty(vanchoi)) return "0";

        int total = int.Parse(vanchoi);
        int win = int.Parse(vanthang);
        int draw = int.Parse(vanhoa);

        return (total - win - draw).ToString();
    }

    public float WinRate()
    {
        if (string.IsNullOrEmpty(vanchoi)) return 0;

        int total = int.Parse(vanchoi);

        if (total <= 0) return 0f;
        // Example: 6 wins out of 10 give 60.
        return float.Parse(vanthang) / float.Parse(vanchoi) * 100f;
    }
}
