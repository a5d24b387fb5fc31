using System;

// A Facebook friend of the user, as VKFacebookManager lists them.
[Serializable]
public class FBFriend
{
    public string id;
}
