using System;

// The signed-in user as the sign-in and userInfo answers send it.
[Serializable]
public class DUserInfo
{
    public string userid;
    public string token;
    public string access_token;
    public string display_name;
    public string avatar;
    public string avatar_link;
    public string border;
    public long gold_money;
    public int elo;
    public int elo_up;
    public string user_vip;
    public string is_purchased;

    // linked accounts: GameTV id, a TuongKy password, a play-now device
    public string pid;
    public bool pass;
    public string deviceid;

    public string fullname;
    public string sex;
    public string address;
    public string birthday;
    public string email;
    public string phone;

    public bool IsVip()
    {
        return !string.IsNullOrEmpty(user_vip) && user_vip.Equals("1");
    }

    public bool IsPurchased()
    {
        return !string.IsNullOrEmpty(is_purchased) && is_purchased.Equals("1");
    }

    public bool IsPlayNowAndNoLink()
    {
        return !string.IsNullOrEmpty(deviceid) && string.IsNullOrEmpty(pid) && !pass;
    }
}
