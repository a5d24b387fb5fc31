// Stand-in for the system share sheet (the NativeShare plugin): this machine has none, so a share is never
// made and its callback says so.
using System.Collections.Generic;

public class NativeShare
{
    public enum ShareResult { Unknown, Shared, NotShared }

    public delegate void ShareResultCallback(ShareResult result, string shareTarget);

    private readonly List<string> files = new List<string>();
    private string subject, text, url;
    private ShareResultCallback callback;

    public NativeShare AddFile(string filePath, string mime)
    {
        files.Add(filePath);
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public NativeShare SetUrl(string url)
    {
        this.url = url;
        return this;
    }

    public NativeShare SetCallback(ShareResultCallback callback)
    {
        this.callback = callback;
        return this;
    }

    public void Share()
    {
        callback?.Invoke(ShareResult.NotShared, null);
    }
}
