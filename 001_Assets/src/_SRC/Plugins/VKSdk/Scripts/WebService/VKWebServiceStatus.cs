namespace VKSdk.WebService
{
    /// <summary>The outcome of a web request handed to the listeners (as an int).</summary>
    public enum VKWebServiceStatus
    {
        OK = 0,
        SERVER_EXCEPTION = 1,
        NETWORK_ERROR = 2,
        TOKEN_EXPIRED = 3,
    }
}
