// A mail's messenger_type as the server sends it.
public enum InboxType
{
    NOTIFY = 1,
    ADDFRIEND = 2
}
