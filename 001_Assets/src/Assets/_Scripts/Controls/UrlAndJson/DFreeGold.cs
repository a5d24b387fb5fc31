/*
 * Carries the free-gold and rewarded-ad status returned by the server. The ad helpers compare
 * current counters with their maxima. The two Countdown overloads turn the next-claim time string
 * into seconds remaining, measured either from the server time in the same response or from a
 * server time the caller supplies. Both return -1 when there is no next time or a date fails to
 * parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

[Serializable]
public class DFreeGold
{
    public string free_gold;
    public string time_server;
    public string next_time;
    public int ads_gold;
    public int ads_max;
    public int ads_current;
    public int ads_eval_score_max;
    public int ads_eval_score_current;
    public int gold_vip_received;
    public List<string> vip_received;

    public bool HasAdsGold()
    {
        return ads_current < ads_max;
    }

    public bool HasAdsEvalScore()
    {
        return ads_eval_score_current < ads_eval_score_max;
    }

    public bool IsVipReceived(string id)
    {
        if (vip_received == null) return false;
        return vip_received.Contains(id);
    }

    public double Countdown()
    {
        double iValue;

        try
        {
            // An empty or "0" next_time means there is no pending wait.
            if (string.IsNullOrEmpty(next_time) || next_time.Equals("0"))
                iValue = -1;
            else
            {
                var dateServer = DateTime.ParseExact(time_server, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                var dateNextTime = DateTime.ParseExact(next_time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                // Example: a next_time 90 seconds after time_server gives 90. A next_time already
                // past gives a negative number.
                iValue = (dateNextTime - dateServer).TotalSeconds;
            }
        }
        catch
        {
            iValue = -1;
        }

        return iValue;
    }

    /// <summary>
    /// The caller passes the current server time, so the result shrinks as that time advances
    /// without a new response.
    /// </summary>
    public double Countdown(DateTime timeServer)
    {
        try
        {
            if (string.IsNullOrEmpty(next_time) || next_time.Equals("0")) return -1;

            var dateNextTime = DateTime.ParseExact(next_time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return (dateNextTime - timeServer).TotalSeconds;
        }
        catch
        {
            return -1;
        }
    }
}
