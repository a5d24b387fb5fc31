// The host's part: what Unity does when the game starts. It runs the player loop, printing the log.
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Application.printLog = true;
        Debug.Log("Tướng Kỳ host started");
        PlayerLoop.RunFrames(10);
        return 0;
    }
}
