// Stand-in for the system share sheet (the NativeShare plugin): this machine has none, so a share is never
// made and its callback says so.
public class NativeShare
{
    public enum ShareResult { Unknown, Shared, NotShared }

    public delegate void ShareResultCallback(ShareResult result, string shareTarget);

    private ShareResultCallback callback;

    public NativeShare AddFile(string filePath, string mime) { return this; }
    public NativeShare SetSubject(string subject) { return this; }
    public NativeShare SetText(string text) { return this; }
    public NativeShare SetUrl(string url) { return this; }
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
