/*
 * Static helpers for the site's pages: parsing text into numbers and dates, date differences,
 * splitting strings into string or integer arrays, measuring and cutting strings where characters
 * above 0xFF count double, removing quotes before text goes into SQL, and MD5 hashing written out
 * as lowercase hex. Most parsing helpers catch the exception and return false, a given default or
 * the current time; the one-argument StrToInt throws instead. SplitInt builds on SplitString and
 * the two-argument StrToInt, and MD5String on BytesToString.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;

/// <summary>
/// 工具类
/// </summary>
public class cls_Utility
{
	public cls_Utility()
	{
	}

    // 判断是否数字
	public static bool IsNumberic(string s)
	{
		if(s==null) return false;
		try
		{
			// Only text that Convert.ToInt32 reads as a 32-bit integer passes, so "12.5" or
			// "3000000000" gives false.
			Convert.ToInt32(s);
			return true;
		} catch
		{
			return false;
		}
	}

    // 判断是否为日期型
	public static bool IsDate(string str)
	{
		if(str==null) return false;
		try
		{
			DateTime.Parse(str);
			return true;
		} catch
		{
			return false;
		}
	}

    /// <summary>
    /// 日期比较
    /// </summary>
    /// <param name="sDiff">
    /// 秒 "second"
    /// 分 "minute"
    /// 小时 "hour"
    /// 天 "day"
    /// 周 "week"
    /// 月 "month"
    /// 年 "year"
    /// </param>
    public static int DateDiff(string sDiff, DateTime dtStart, DateTime dtEnd)
    {
        // The casts cut whole units toward zero, and months and years are fixed at 30 and 365
        // days: 45 days gives 1 month, and 364 days gives 0 years. An end before the start gives
        // negative counts, an unknown unit gives 0, and a null unit throws.
        TimeSpan span = new TimeSpan(dtEnd.Ticks - dtStart.Ticks);
        switch (sDiff.ToLower())
        {
            case "second":
                return (int)span.TotalSeconds;
            case "minute":
                return (int)span.TotalMinutes;
            case "hour":
                return (int)span.TotalHours;
            case "day":
                return (int)span.TotalDays;
            case "week":
                return (int)(span.TotalDays / 7);
            case "month":
                return (int)(span.TotalDays / 30);
            case "year":
                return (int)(span.TotalDays / 365);
            default:
                return 0;
        }       
    }

	// 转换字符串为日期类型
	public static DateTime StrToDateTime(string s)
	{
		// Null and unparsable text both give the current time, so a caller gets no sign that the
		// input was bad.
		if(s==null) return DateTime.Now;
		try
		{
			return DateTime.Parse(s);
		} catch
		{
			return DateTime.Now;
		}
	}

	// 转换字符串为整型
	public static int StrToInt(string s)
    {
        return Convert.ToInt32(s);
	}

	// 转换字符串为整型，设定默认值
	public static int StrToInt(string s, int v)
	{
		if(s==null) return v;
		try
		{
			return StrToInt(s);
		} catch
		{
			return v;
		}
	}

	// 字节数组转换字符串
	public static string BytesToString(byte[] v)
	{
		if(v==null) return "";
		string hex="";
		for(int i=0; i<v.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, high nibble first: 0xA5 gives "a5", so
			// the result is twice as long as the array.
			hex+="0123456789abcdef"[v[i] >> 4];
			hex+="0123456789abcdef"[v[i] & 0x0f];
		}
		return hex;
	}

    // 分割字符串，注意多重的不能使用正则式
    public static string[] SplitString(string sScr, string sSpliter)
    {
        // 检验参数
        if (sSpliter == null || sSpliter == "") return null;  // 分隔符为空
        // A null or empty separator gives null, but empty input gives an empty array; SplitInt
        // passes both results on.
        if (sScr == null || sScr == "") return new string[0]; // 字符串为空

        if (sSpliter.Length == 1)
        {
            Char[] cSpliter = new char[1];
            cSpliter[0] = sSpliter[0];
            // A one-character separator uses String.Split, which keeps empty pieces, so "1,,2"
            // split on "," gives three items.
            return sScr.Split(cSpliter);
        }

        // 多重分隔符使用循环
        ArrayList arr = new ArrayList();
        int pos;
        while (sScr != "")
        {
            // Example with "::": "a::b::" gives "a", then "b", then an empty string because
            // nothing follows the last separator; "a::b" ends by adding "b" once no separator is
            // left.
            pos = sScr.IndexOf(sSpliter);
            if (pos < 0)
            {
                arr.Add(sScr); break;
            }
            arr.Add(sScr.Substring(0, pos));
            sScr = sScr.Remove(0, pos + sSpliter.Length);
            // 如果分隔符后面为空，则需要增加一个空的字符串元素
            if (sScr == "") arr.Add("");
        }
        return (string[])arr.ToArray(typeof(string));
    }

    // 分割字符串，转换为整数数组，不支持多重分隔符
    public static int[] SplitInt(string sScr, string sSpliter)
    {
        string[] ret = SplitString(sScr, sSpliter);
        if (ret == null) return null;

        int[] retInt = new int[ret.Length];
        // Pieces that are not integers become 0, so "1,x,3" gives {1, 0, 3}.
        for (int i = 0; i < ret.Length; i++) retInt[i] = cls_Utility.StrToInt(ret[i], 0);
        return retInt;
    }

    // 计算字符串的长度，1个字母1个长度，1个汉字两个长度
    public static int strLength(string v)
    {
        int iLen = 0;
        for (int i = 0; i < v.Length; i++)
        {
            // Characters above 0xFF, such as Chinese ones, count 2 and all others count 1, so
            // "ab中" measures 4; a null string throws.
            if (v[i] > 0xff) iLen += 2;
            else iLen++;
        }
        return iLen;
    }

    // 截取字符串，长度计算方法参考strLength
    public static string cutString(string str, int iLen)
    {
        if (str == null || str == "") return "";
        int iNowLen = 0;
        string strCut = "";
        for (int i = 0; i < str.Length; i++)
        {
            if (str[i] > 0xff) iNowLen += 2;
            else iNowLen++;
            strCut += str[i];
            // The character that reaches or passes the limit is still kept, so cutting "a中b" at 2
            // returns "a中", which measures 3, and a limit of 0 or less still keeps the first
            // character.
            if (iNowLen >= iLen) break;
        }
        return strCut;
    }

    // 简单的检查字符串，防止SQL注入
    public static string checkString(string v)
    {
        if (v == null) return "";
        // Only single quotes and NUL characters are removed, and then the ends are trimmed, so
        // "O'Neil " becomes "ONeil".
        return v.Replace("\'", "").Replace("\0", "").Trim();
    }

    // 简单的加密字符串，MD5加密
    public static string MD5String(string PlaneText)
    {
        // 声明字节数组
        byte[] encryText = System.Text.Encoding.Default.GetBytes(PlaneText);
        // 定义实例化对象
        MD5 md5 = MD5.Create();
        // 返回加密字符串
        return cls_Utility.BytesToString(md5.ComputeHash(encryText));
    }
}
