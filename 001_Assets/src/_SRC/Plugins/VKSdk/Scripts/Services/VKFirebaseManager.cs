using Firebase.Messaging;
using UnityEngine;

namespace VKSdk
{
    // The game's link to Firebase: the push message token that the sign-in requests hand to the game server
    // (empty until Firebase gives one).
    public class VKFirebaseManager : MonoBehaviour
    {
        public static string _messageToken = "";

        static VKFirebaseManager()
        {
            FirebaseMessaging.TokenReceived += (sender, token) => _messageToken = token.Token;
        }
    }
}
