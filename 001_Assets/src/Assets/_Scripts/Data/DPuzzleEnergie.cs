/*
 * Computes a countdown in seconds from the time_server and next_time strings while puzzle_energie
 * is below 10.
 */
using System;
using UnityEngine;
using System.Globalization;

public class DPuzzleEnergie
{
    public int number_add;
    public int puzzle_energie;
    public int time_config;
    public string time_server;
    public string next_time;
    public double GetCountDown()
    {
        try
        {
            if(puzzle_energie < 10)
            {
                DateTime beginTime = DateTime.ParseExact(time_server, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                DateTime endTime = DateTime.ParseExact(next_time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                double totalSeconds = -1;
                if(beginTime < endTime)
                {
                    totalSeconds = (endTime - beginTime).TotalSeconds;
                }
                else
                {
                    // Once next_time has passed, one time_config period is added: with time_config
                    // 300 and next_time 120 s before time_server, 180 s remain; if even that has
                    // passed, 0.
                    endTime = endTime.AddSeconds(time_config);
                    if (beginTime < endTime)
                    {
                        totalSeconds = (endTime - beginTime).TotalSeconds;
                    }
                    else
                    {
                        totalSeconds = 0;
                    }
                }
                // Capped at time_config, so a next_time 600 s ahead with time_config 300 yields
                // 300.
                if(totalSeconds > time_config)
                {
                    totalSeconds = time_config;
                }
                return totalSeconds;
            }         
        }
        catch
        {

        }
        // Also reached at 10 or more energy, or when either string fails to parse.
        return 0;
    }
}

public class DPuzzleUseItem
{
    public string current_item;
}
