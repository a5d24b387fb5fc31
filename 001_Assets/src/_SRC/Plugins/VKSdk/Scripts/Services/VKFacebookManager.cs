using System;
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;
using UnityEngine;

namespace VKSdk
{
    // The game's link to Facebook: sign-in, the signed-in user's id and token, and the friends who play the game.
    // Each step's end is told to the listeners of OnFacebookResult.
    public class VKFacebookManager : VKSingleton<VKFacebookManager>
    {
        public enum FacebookAction { Login, Logout, GetMyData, GetFriend, GetAvatar }

        public string accessToken;
        public List<FBFriend> myFriends = new List<FBFriend>();
        public event Action<FacebookAction, bool> OnFacebookResult;

        private string userId;

        void Awake()
        {
            FB.Init(LoadAccessToken);
        }

        public bool IsInitialized()
        {
            return FB.IsInitialized;
        }

        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        public string GetUserId()
        {
            return userId;
        }

        public void FBlogin()
        {
            FB.LogInWithReadPermissions(new[] { "public_profile", "user_friends" }, result =>
            {
                bool success = string.IsNullOrEmpty(result.Error) && !result.Cancelled && FB.IsLoggedIn;
                LoadAccessToken();
                Result(FacebookAction.Login, success);
                if (success)
                {
                    FB.API("/me?fields=id,name", me => Result(FacebookAction.GetMyData, string.IsNullOrEmpty(me.Error)));
                }
            });
        }

        public void FBlogout()
        {
            FB.LogOut();
            LoadAccessToken();
            myFriends.Clear();
            Result(FacebookAction.Logout, true);
        }

        public void FBGetFriends()
        {
            FB.API("/me/friends?fields=id,name", result =>
            {
                bool success = string.IsNullOrEmpty(result.Error);
                if (success)
                {
                    myFriends = JsonMapper.ToObject<FBFriendList>(result.RawResult).data;
                }
                Result(FacebookAction.GetFriend, success);
            });
        }

        private void LoadAccessToken()
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            accessToken = token == null ? null : token.TokenString;
            userId = token == null ? null : token.UserId;
        }

        private void Result(FacebookAction action, bool success)
        {
            OnFacebookResult?.Invoke(action, success);
        }

        private class FBFriendList
        {
            public List<FBFriend> data;
        }
    }
}
