// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): this machine is not registered for push
// messages, so no message token is ever received.
using System;

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token;
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}
