/*
 * Holds lucky-spin state, results and paged spin logs, and formats log rows for display.
 */
using System.Collections.Generic;
using System.Globalization;
using System;
using VKSdk;
using System.Linq;

public class DEventLuckySpin
{
    public int spin_free;
    public int price_spin;
    public List<DEventLuckySpinItem> item;
    public List<DEventLuckySpinLog> big_win;
}

public class DEventLuckySpinItem
{
    public string id;
    public string item;
}

public class DEventLuckySpinResult
{
    public string success;
    public int resultIndex;
}

public class DEventLuckySpinLogList
{
    public List<DEventLuckySpinLog> data;
    public int total_page;
}

public class DEventLuckySpinLog
{
    public string Id;
    public string SpinTime;
    public string Result;
    public string SpinType;
    public string item_name;
    public string display_name;

    public string GetTime()
    {
        // Rewrites a "yyyy-MM-dd HH:mm:ss" SpinTime as "HH:mm:ss dd/MM/yyyy"; any other form
        // throws FormatException.
        return System.DateTime.ParseExact(SpinTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString("HH:mm:ss dd/MM/yyyy");
    }

    /// <summary>
    /// Label order: an empty item_name falls back to Result; a whole number, negatives included,
    /// becomes formatted money; text under 10 characters with '-' is looked up by the part before
    /// the first '-' ("abc-2" gives "abc") and shown as the translated shop name; anything else, or
    /// a failed lookup, returns item_name.
    /// </summary>
    public string GetItemName()
    {
        int val = 0;
        string str = item_name;
        if (string.IsNullOrEmpty(str))
        {
            str = Result;
        }
        else if(int.TryParse(str, out val))
        {
            str = VKCommon.ConvertStringMoney(val);
        }
        else if(str.Contains("-") && str.Length < 10)
        {
            string[] sArr = str.Split('-');
            if(sArr.Length > 0)
            {
                DShopItem shopItem = DatabaseManager.Instance.GetShopItemsById(sArr[0]);
                if(shopItem != null)
                {
                    str = VKLanguage.GetI2LanguageTranslation(shopItem.GetNameKey());
                }
            }
        }
        return str;
    }
}
