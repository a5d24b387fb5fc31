/*
 * Shop product entry plus the payment result. Prices, real prices and durations come as strings
 * that may hold several tiers joined by '|'. GetPrices and GetRealPrices split these into cached
 * float lists, while GetTimeExpires splits durations on every call. SaleOffById compares the two
 * price lists by tier index. GetNameKey builds a lookup key from the product type and image id.
 * GetProductType, and so GetNameKey, throws when product_type_id is not an integer.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DShopItem
{
    public string shopid;
    public string produc_name;
    public string product_type_id;
    public string price;
    public string real_price;
    public string img_id;
    public string status;
    public string is_buy;
    public string note;
    public string is_expire;
    public string time_expire;
    public string name;
    public string is_hot;
    public List<float> prices;
    public List<float> real_prices;

    public ProductType GetProductType()
    {
        return (ProductType) int.Parse(product_type_id);
    }

    /// <summary>
    /// Compares text, so "05" does not match 5.
    /// </summary>
    public bool IsProductType(int iType)
    {
        return (product_type_id.Equals(iType.ToString()));
    }

    /// <summary>
    /// Checks run in order. is_buy must be present and not "0", and img_id must be present. An id
    /// containing "tuongky." is accepted before the "vip"/"event" exclusion, so it passes even if
    /// it also has those words.
    /// </summary>
    public bool IsCanBuy()
    {
        if (string.IsNullOrEmpty(is_buy)) return false;
        if (is_buy.Equals("0")) return false;
        if (string.IsNullOrEmpty(img_id)) return false;
        
        if (img_id.Contains("tuongky.")) return true;

        if (img_id.Contains("vip") || img_id.Contains("event")) return false;

        return true;
    }

    /// <summary>
    /// Example: "100|200" gives 100 and 200, and a segment that fails to parse adds 0. The result
    /// is cached in prices and reused unless empty, and price must be non-null on the first build.
    /// </summary>
    public List<float> GetPrices()
    {
        if (prices != null && prices.Count > 0) return prices;

        prices = new List<float>();
        float fP = 0;

        if (price.Contains("|"))
        {
            string[] sPs = price.Split('|');
            for (int i = 0; i < sPs.Length; i++)
            {
                fP = 0;
                float.TryParse(sPs[i], out fP);
                prices.Add(fP);
            }
        }
        else
        {
            fP = 0;
            float.TryParse(price, out fP);
            prices.Add(fP);
        }

        return prices;
    }

    /// <summary>
    /// Same splitting and caching as GetPrices, applied to real_price.
    /// </summary>
    public List<float> GetRealPrices()
    {
        if (real_prices != null && real_prices.Count > 0) return real_prices;

        real_prices = new List<float>();
        float fP = 0;

        if (real_price.Contains("|"))
        {
            string[] sPs = real_price.Split('|');
            for (int i = 0; i < sPs.Length; i++)
            {
                fP = 0;
                float.TryParse(sPs[i], out fP);
                real_prices.Add(fP);
            }
        }
        else
        {
            fP = 0;
            float.TryParse(real_price, out fP);
            real_prices.Add(fP);
        }

        return real_prices;
    }

    /// <summary>
    /// Rebuilt on each call, unlike the price lists. An empty time_expire is stored back as "0" and
    /// yields a single 0.
    /// </summary>
    public List<int> GetTimeExpires()
    {
        List<int> times = new List<int>();
        if (string.IsNullOrEmpty(time_expire)) time_expire = "0";

        int iVal = 0;

        if (time_expire.Contains("|"))
        {
            string[] sPs = time_expire.Split('|');
            for (int i = 0; i < sPs.Length; i++)
            {
                iVal = 0;
                int.TryParse(sPs[i], out iVal);
                times.Add(iVal);
            }
        }
        else
        {
            iVal = 0;
            int.TryParse(time_expire, out iVal);
            times.Add(iVal);
        }

        return times;
    }

    /// <summary>
    /// Reads the cached lists, so GetPrices and GetRealPrices must have run first. It returns -1
    /// when nothing is loaded or the computed value is not above zero.
    /// </summary>
    public float SaleOff()
    {
        if (prices != null && prices.Count > 0)
        {
            float sO = -1;
            for (int i = 0; i < prices.Count; i++)
            {
                sO = SaleOffById(i);
            }

            if (sO > 0) return sO;
        }

        return -1;
    }

    /// <summary>
    /// Percent off for one tier: a price of 100 and a real price of 80 give (100 - 80) / 100 * 100
    /// = 20. Returns -1 when either list lacks that index.
    /// </summary>
    public float SaleOffById(int index)
    {
        if (prices != null && prices.Count > index && real_prices != null && real_prices.Count > index)
        {
            return (prices[index] - real_prices[index]) / prices[index] * 100;
        }

        return -1;
    }

    /// <summary>
    /// GOLD has a fixed key. The other listed types put a shop path before the upper-cased image
    /// id, and VIP, CARD and PACKAGE first strip a fixed prefix. Example: BOARD with img_id "wood"
    /// gives "5_Shops/BOARD_WOOD". Unlisted types fall back to the upper-cased id.
    /// </summary>
    public string GetNameKey()
    {
        ProductType productType = GetProductType();

        switch (productType)
        {
            case ProductType.GOLD:
                return "GOLD";

            case ProductType.BOARD:
                return "5_Shops/BOARD_" + img_id.ToUpper();

            case ProductType.AVATAR:
                return "5_Shops/AVATAR_" + img_id.ToUpper();

            case ProductType.BORDER:
                return "5_Shops/BORDER_" + img_id.ToUpper();

            case ProductType.STICKER:
                return "5_Shops/STICKER_" + img_id.ToUpper();

            case ProductType.VIP:
                string imgIdVip = img_id.Replace("callania.tuongky.", "");
                return "5_Shops/VIP_" + imgIdVip.ToUpper();

            case ProductType.CARD:
                string imgIdCard = img_id.Replace("callania.tuongky.", "");
                return "5_Shops/CARD_" + imgIdCard.ToUpper();

            case ProductType.PACKAGE:
                string imgIdPackage = img_id.Replace("callania.tuongky.", "");
                return "5_Shops/PACKAGE_" + imgIdPackage.ToUpper();
        }

        return img_id.ToUpper();
    }
}

[Serializable]
public class DPaymentDone
{
    public string money;
    public string money_add;
    public string gao;
    public string list_item;
}
