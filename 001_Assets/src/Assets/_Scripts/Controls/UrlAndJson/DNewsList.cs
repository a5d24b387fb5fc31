/*
 * Holds one page of news articles from the server with the total page count. CheckSame reports
 * whether another page has the same article ids in the same order. A null page, null data or a
 * different count is never the same. Edited titles or content with unchanged ids still count as
 * the same.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DNewsList
{
    public List<DNewsItem> data;
    public int total_page;

    public DNewsList()
    {
        data = new List<DNewsItem>();
    }

    public bool CheckSame(DNewsList dNews)
    {
        bool isSame = true;

        if (dNews == null || dNews.data == null || dNews.data.Count != data.Count)
            isSame = false;
        else
        {
            for (int i = 0; i < data.Count; i++)
            {
                if (dNews.data[i].id.Equals(data[i].id)) continue;
                isSame = false;
                break;
            }
        }

        return isSame;
    }
}

[Serializable]
public class DNewsItem
{
    public string id;
    public string topic_id;
    public string title;
    public string content;
    public string desc;
    public string status;
    public string created;
    public string thumb;
    public string slug;
    public string name_topic;
    public string topic_slug;
    public string link;
    public string type;
}
