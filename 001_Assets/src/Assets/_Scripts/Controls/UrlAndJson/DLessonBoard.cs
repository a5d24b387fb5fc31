/*
 * Models lesson and chessboard records exchanged with the server. The list types wrap one page of
 * results with its total page count. Their item types keep the creation time as a "yyyy-MM-dd
 * HH:mm:ss" string that GetTime parses. DLessonBoard is a board built locally from its pieces, a
 * FEN string and a creation date. DLessonServerGroup gathers lessons under one group name so it
 * can count how many are finished.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VKSdk;

public class DLessonBoardServerList
{
    public List<DLessonBoardServer> data;
    public int total_page;

    public DLessonBoardServerList()
    {
        data = new List<DLessonBoardServer>();
    }
}

public class DLessonBoardServer
{
    public string id_chessboard;
    public string userid;
    public string name;
    public string created;
    public string data;

    /// <summary>
    /// Throws if created is null or not in exactly this format, so callers that accept partial data
    /// must catch.
    /// </summary>
    public DateTime GetTime()
    {
        return DateTime.ParseExact(created, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }
}

public class DLessonBoard
{
    public string boardName;
    public List<DLessonChess> chesses;
    public string fen;
    public string createTime;

    public DLessonBoard()
    {
        chesses = new List<DLessonChess>();
        fen = "";
        // Uses the local date in day/month/year form, unlike the server timestamps parsed
        // elsewhere in this file.
        createTime = DateTime.Now.ToString("dd/MM/yyyy");
    }
}

public class DLessonServerList
{
    public List<DLessonServerSub> data;
    public int total_page;

    public DLessonServerList()
    {
        data = new List<DLessonServerSub>();
    }

    /// <summary>
    /// Example: lessons in groups "A", "B", "A" give "A" and "B". ToList never returns null, so
    /// only an empty lesson list falls back to the single translated default group.
    /// </summary>
    public List<string> GetGroups()
    {
        var lItems = data.Select(a => a.groupName).ToList();

        if (lItems == null || lItems.Count <= 0)
        {
            lItems = new List<string>();
            // Nhóm chung
            lItems.Add(VKLanguage.GetI2LanguageTranslation("DEFAULT"));
        }

        return lItems.Distinct().ToList();
    }
}

public class DLessonServerGroup
{
    public string groupName;
    public int count;
    public List<DLessonServerSub> lessons;

    /// <summary>
    /// Each lesson whose id appears in idDone adds one, so a lesson listed twice counts twice.
    /// idDone must not be null.
    /// </summary>
    public int GetLessonDone(List<string> idDone)
    {
        int count = 0;
        foreach (DLessonServerSub lesson in lessons)
            if (idDone.Contains(lesson.id)) count++;
        return count;
    }
}

public class DLessonServer
{
    public string id_lesson_chess;
    public string userid;
    public string name;
    public string groupName;
    public string created;
    public string type;
    public string data;

    public DateTime GetTime()
    {
        return DateTime.ParseExact(created, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }
}

public class DLessonServerSub
{
    public string id;
    public string name;
    public string groupName;
    public string created;
    public string type;

    public DateTime GetTime()
    {
        return DateTime.ParseExact(created, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }
}
