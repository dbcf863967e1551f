/*
 * Stores and checks exchanged links for a site, keeping them in an OLE DB database. A single
 * mod_Link instance holds one connection built from the LINKSYSTEM connection string, and every
 * query goes through the cmdExecute* helpers, which open that connection on demand. Readers are
 * opened with CommandBehavior.CloseConnection, so callers copy rows into mod_LinkData,
 * mod_LinkClass or mod_LinkConfig objects and must close the reader before the shared connection
 * is used again. Other methods fetch remote pages over HTTP to see whether a partner page carries
 * the required link text or meets rank thresholds, and read split template files from the
 * application directory.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// 模型类
/// </summary>
public class mod_Link
{
    /// <summary>
    /// Connection string after the {$DataPath} token has been replaced with the application's
    /// physical path in the constructor.
    /// </summary>
    public string sDBConnectString;
    /// <summary>
    /// Shared by every command this instance runs; it is opened lazily by ConnectDatabase and
    /// closed whenever a reader opened with CloseConnection is closed.
    /// </summary>
    public OleDbConnection dbConnection;

    /// <summary>
    /// Returns def for null, DBNull or any value Convert.ToInt32 rejects, so a missing or malformed
    /// column reads as def instead of throwing; for example "abc" with def 0 gives 0.
    /// </summary>
    public static int ConvertToInt(object v, int def)
    {
        if (v == null) return def;
        if (v is System.DBNull) return def;
        try
        {
            return System.Convert.ToInt32(v);
        }
        catch
        {
            return def;
        }
    }

    /// <summary>
    /// Falls back to the current time, not a sentinel value, so callers cannot tell a missing date
    /// from one stored as now.
    /// </summary>
    public static DateTime ConvertToDateTime(object v)
    {
        if (v == null) return DateTime.Now;
        if (v is System.DBNull) return DateTime.Now;
        try
        {
            return System.Convert.ToDateTime(v);
        }
        catch
        {
            return DateTime.Now;
        }
    }

    // 获取URL页面的内容
    public string getHTTPReponse(string url)
    {
        // Exceptions from the request or response are not caught here, so a failed fetch
        // propagates to CheckTargetLink and the rank checks.
        HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
        HttpWebResponse rep = (HttpWebResponse)req.GetResponse();
        Stream spage = rep.GetResponseStream();
        StreamReader reader = new StreamReader(spage, System.Text.Encoding.Default);
        StringBuilder sb = new StringBuilder();
        string line;
        while ((line = reader.ReadLine()) != null) sb.Append(line + "\r\n");
        rep.Close();
        return sb.ToString();
    }

    // 从URL中获取域名
    public string getDomainFromURL(string url)
    {
        int pos;
        pos = url.IndexOf("://");
        if (pos >= 0) url = url.Substring(pos + 3);
        string[] arrURL = cls_Utility.SplitString(url, "/");
        return arrURL[0];
    }

    // 打开数据库
    public void ConnectDatabase()
    {
        // Only Closed and Broken need action; in any other state, such as Open, the connection is
        // used as it is.
        switch (dbConnection.State)
        {
            case ConnectionState.Closed:
                dbConnection.Open();
                break;
            case ConnectionState.Broken:
                dbConnection.Close();
                dbConnection.Open();
                break;
        }
    }

    // 关闭数据库
    public void CloseDatabase()
    {
        if (dbConnection.State != ConnectionState.Closed) dbConnection.Close();
    }

    public OleDbDataReader cmdExecuteReader(string sql)
    {
        // Forwards with empty parameter arrays so all overloads share one path.
        return cmdExecuteReader(sql, new string[0], new object[0]);
    }

    public OleDbDataReader cmdExecuteReader(string sql, string[] paramName, object[] paramValue)
    {
        try
        {
            // Returns null when there are fewer values than names; extra values are ignored
            // because the loop walks only paramName.
            if (paramName.Length > paramValue.Length) return null;
            OleDbCommand cmdObj = new OleDbCommand(sql, dbConnection);
            cmdObj.CommandType = CommandType.Text;
            ConnectDatabase();

            // 参数转换
            for (int i = 0; i < paramName.Length; i++) cmdObj.Parameters.AddWithValue(paramName[i], paramValue[i]);

            // CloseConnection ties the connection's lifetime to the reader, so closing the reader
            // also closes dbConnection and the next call reopens it.
            return cmdObj.ExecuteReader(CommandBehavior.CloseConnection);
        }
        catch (SystemException)
        {
            // Any database failure turns into null, which every reader method in this class treats
            // the same as "no rows".
            return null;
        }
    }

    public int cmdExecuteNonQuery(string sql)
    {
        return cmdExecuteNonQuery(sql, new string[0], new object[0]);
    }

    public int cmdExecuteNonQuery(string sql, string[] paramName, object[] paramValue)
    {
        try
        {
            if (paramName.Length > paramValue.Length) return -1;
            OleDbCommand cmdObj = new OleDbCommand(sql, dbConnection);
            cmdObj.CommandType = CommandType.Text;
            ConnectDatabase();

            // 参数转换
            for (int i = 0; i < paramName.Length; i++) cmdObj.Parameters.AddWithValue(paramName[i], paramValue[i]);

            // Returns the number of affected rows, or -1 on a name/value mismatch or any
            // SystemException, so callers such as the class editing methods pass -1 upward as
            // failure.
            return cmdObj.ExecuteNonQuery();
        }
        catch (SystemException)
        {
            return -1;
        }
    }

    public int cmdExecuteCountQuery(string sql)
    {
        return cmdExecuteCountQuery(sql, new string[0], new object[0]);
    }

    public int cmdExecuteCountQuery(string sql, string[] paramName, object[] paramValue)
    {
        try
        {
            if(paramName.Length>paramValue.Length) return -1;
            OleDbCommand cmdObj=new OleDbCommand(sql, dbConnection);
            cmdObj.CommandType=CommandType.Text;
            ConnectDatabase();

            // 参数转换
            for (int i = 0; i < paramName.Length; i++) cmdObj.Parameters.AddWithValue(paramName[i], paramValue[i]);

            object objValue=cmdObj.ExecuteScalar();
            if(objValue==null) return 0;
            // The unboxing cast works only when the scalar comes back as an int; otherwise the
            // cast throws, and the catch returns 0 just as it does for a database error.
            return (int)objValue;
        }
	    catch(SystemException)
	    {
		    // On failure this returns 0 rather than -1, so duplicate checks that test for a count
		    // above zero treat a failed query as "no duplicates".
		    return 0;
	    }
    }

    // 读文件
    private string ReadTextFile(string sName)
    {
        try
        {
            // Reads the whole file in one call and decodes it with the system default code page;
            // any error, including a missing file, yields an empty string.
            System.IO.FileStream fsObj = new System.IO.FileStream(sName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            byte[] v = new byte[fsObj.Length];
            fsObj.Read(v, 0, v.Length);
            fsObj.Close();
            return System.Text.Encoding.Default.GetString(v);
        }
        catch
        {
            return "";
        }
    }

    // 读取静态化页面
    private string loadPage(string sName)
    {
        // Plain concatenation onto the application root, so sName must begin with a path
        // separator, for example "\tpl.htm".
        sName = HttpContext.Current.Server.MapPath("") + sName;
        return ReadTextFile(sName);
    }

    public string[] getPageParts(string sName)
    {
        // The page template holds <Spliter_I> markers; an unreadable file gives empty text, so
        // callers get whatever the split returns for that.
        return cls_Utility.SplitString(loadPage(sName), "<Spliter_I>");
    }

    public mod_Link()
    {
        // Throws if the LINKSYSTEM connection string is missing; HttpContext.Current must be set,
        // so instances can be built only during a web request.
        sDBConnectString = System.Configuration.ConfigurationManager.ConnectionStrings["LINKSYSTEM"].ConnectionString;
        sDBConnectString = sDBConnectString.Replace("{$DataPath}", HttpContext.Current.Server.MapPath(""));
        dbConnection = new OleDbConnection(sDBConnectString);
    }

    // 获取配置项
	public mod_LinkConfig getLinkConfig()
	{
        // Only the first row is read; an empty table or failed query returns the defaults from the
        // mod_LinkConfig constructor, with iConfigID 0.
        OleDbDataReader objReader=cmdExecuteReader("SELECT TOP 1 * FROM lnk_config");
		mod_LinkConfig one=new mod_LinkConfig();
		if(objReader!=null)
		{
			if(objReader.Read())
			{
				one.iConfigID=ConvertToInt(objReader["id"], 0);
				one.sConfigTitle=Convert.ToString(objReader["title"]);
				one.sConfigMeta=Convert.ToString(objReader["meta"]);
				one.sConfigDesc=Convert.ToString(objReader["desc"]);
				one.iConfigPR=ConvertToInt(objReader["pr"], 0);
				one.iConfigAlexa=ConvertToInt(objReader["alexa"], 0);
				one.sConfigTxtCode=Convert.ToString(objReader["txtcode"]);
				one.sConfigImgCode=Convert.ToString(objReader["imgcode"]);
				one.sConfigVerifyCode=Convert.ToString(objReader["verifycode"]);
				one.sConfigPM=Convert.ToString(objReader["pm"]);
				one.sConfigEMail=Convert.ToString(objReader["email"]);
                one.sConfigCSS = Convert.ToString(objReader["css"]);
			}
			objReader.Close();
		}
		return one;
	}

    // 获取友情链接分类下拉选项
    public string getLinkClassOptionList()
    {
        // Each option uses the class id as its value and the name as its text; names are inserted
        // without HTML encoding.
        OleDbDataReader objReader = cmdExecuteReader("SELECT [id], [desc] FROM lnk_Class ORDER BY id");
        string ret = "";
        if (objReader != null)
        {
            while (objReader.Read())
                ret += string.Format("<option value=\"{0}\">{1}</option>\n", 
                    Convert.ToString(objReader["id"]), 
                    Convert.ToString(objReader["desc"]));
            objReader.Close();
        }
        return ret;
    }

    // 获取友情链接分类下拉选项
    public string getLinkClassSelectList()
    {
        // Unlike getLinkClassOptionList, both value and text are the class name, so a posted
        // selection carries the name rather than the id.
        OleDbDataReader objReader = cmdExecuteReader("SELECT [id], [desc] FROM lnk_Class ORDER BY id");
        string ret = "";
        if (objReader != null)
        {
            while (objReader.Read())
                ret += string.Format("<option value=\"{0}\">{1}</option>\n", 
                    Convert.ToString(objReader["desc"]),
                    Convert.ToString(objReader["desc"]));
            objReader.Close();
        }
        return ret;
    }

    // 获取站点菜单列表
    public List<mod_LinkClass> getLinkClassList()
    {
        OleDbDataReader objReader = cmdExecuteReader("SELECT [id], [desc] FROM lnk_Class ORDER BY id");
        List<mod_LinkClass> ret = new List<mod_LinkClass>();
        if (objReader != null)
        {
            while (objReader.Read())
            {
                mod_LinkClass one = new mod_LinkClass();
                one.iClassID = ConvertToInt(objReader["id"], 0);
                // Rows whose id is missing, null or unconvertible read as 0 and are skipped.
                if (one.iClassID != 0)
                {
                    one.sClassName = Convert.ToString(objReader["desc"]);
                    ret.Add(one);
                }
            }
            objReader.Close();
        }
        return ret;
    }

    // 获取友情链接信息
    public List<mod_LinkData> getNewLinkDataList(int topcount)
    {
        // Sorting puts recommended links first and newest first within each group; topcount is
        // inserted as a number into TOP.
        OleDbDataReader objReader = cmdExecuteReader("SELECT TOP " + topcount + " * FROM lnk_data ORDER BY commend DESC, date DESC");
        List<mod_LinkData> ret = new List<mod_LinkData>();
        if(objReader!=null)
        {
            while(objReader.Read())
            {
                mod_LinkData one=new mod_LinkData();
                one.iLinkID=ConvertToInt(objReader["id"], 0);
                if(one.iLinkID!=0)
                {
                    one.sLinkName=Convert.ToString(objReader["name"]);
                    one.sLinkURL=Convert.ToString(objReader["url"]);
                    one.sLinkLogo=Convert.ToString(objReader["logo"]);
                    one.iLinkType=ConvertToInt(objReader["type"], 0);
                    one.iLinkClassID=ConvertToInt(objReader["classid"], 0);
                    one.sLinkDesc=Convert.ToString(objReader["desc"]);
                    one.sLinkTarget=Convert.ToString(objReader["target"]);
                    one.dtLinkDate=ConvertToDateTime(objReader["date"]);
                    one.iLinkCommend=ConvertToInt(objReader["commend"], 0);
                    ret.Add(one);
                }
            }
            objReader.Close();
        }
        // 推荐的链接
        mod_LinkData v = new mod_LinkData();
        v.sLinkName = "示例站点一";
        v.iLinkType = 0;
        v.iLinkCommend = 1;
        v.sLinkURL = "http://www.site-one.example";
        ret.Add(v);
        v = new mod_LinkData();
        v.sLinkName = "示例站点二";
        v.iLinkType = 0;
        v.iLinkCommend = 1;
        v.sLinkURL = "http://www.site-two.example";
        ret.Add(v);
        v = new mod_LinkData();
        v.sLinkName = "示例站点三";
        v.iLinkType = 0;
        v.iLinkCommend = 1;
        v.sLinkURL = "http://www.site-three.example";
        ret.Add(v);

        return ret;
    }

    // 获取友情链接信息
    public List<mod_LinkData> getLinkDataList()
    {
        // Same mapping as getNewLinkDataList but without a row limit and without the fixed extra
        // entries; the domain column is not read, so sLinkDomain stays null.
        OleDbDataReader objReader = cmdExecuteReader("SELECT * FROM lnk_data ORDER BY commend DESC, date DESC");
        List<mod_LinkData> ret = new List<mod_LinkData>();
        if(objReader!=null)
        {
            while(objReader.Read())
            {
                mod_LinkData one=new mod_LinkData();
                one.iLinkID=ConvertToInt(objReader["id"], 0);
                if(one.iLinkID!=0)
                {
                    one.sLinkName=Convert.ToString(objReader["name"]);
                    one.sLinkURL=Convert.ToString(objReader["url"]);
                    one.sLinkLogo=Convert.ToString(objReader["logo"]);
                    one.iLinkType=ConvertToInt(objReader["type"], 0);
                    one.iLinkClassID=ConvertToInt(objReader["classid"], 0);
                    one.sLinkDesc=Convert.ToString(objReader["desc"]);
                    one.sLinkTarget=Convert.ToString(objReader["target"]);
                    one.dtLinkDate=ConvertToDateTime(objReader["date"]);
                    one.iLinkCommend=ConvertToInt(objReader["commend"], 0);
                    ret.Add(one);
                }
            }
            objReader.Close();
        }
        return ret;
    }

    // 增加友情链接信息
    public int InsertNewLinkData(mod_LinkData one)
    {
        // Returns 1 when a row is inserted, or -1 on failure; the date column is not set here.
        return cmdExecuteNonQuery("INSERT INTO lnk_data([name], [domain], [url], [logo], [type], [classid], [desc], [target], [commend]) VALUES(@name, @domain, @url, @logo, @type, @classid, @desc, @target, @commend)",
            new string[] { "@name", "@domain", "@url", "@logo", "@type", "@classid", "@desc", "@target", "@commend" },
            new object[] { one.sLinkName, one.sLinkDomain, one.sLinkURL, one.sLinkLogo, one.iLinkType, one.iLinkClassID, one.sLinkDesc, one.sLinkTarget, one.iLinkCommend });
    }

    // 检查目标链接是否存在
    public bool CheckTargetLink(mod_LinkData one, string verify)
    {
        // 获取对方页面
        string s = getHTTPReponse(one.sLinkTarget);
        string[] vs = cls_Utility.SplitString(verify, "|");
        // 判断是否有对应的链接
        for (int i = 0; i < vs.Length; i++)
            if (s.IndexOf(vs[i]) >= 0) return true;
        return false;
    }

    // 检查目标链接的PR值
    public bool CheckTargetPageRank(string url, int pr)
    {
        // A threshold below 1 means no PageRank requirement, so no request is made.
        if (pr < 1) return true;

        // 获取对方页面
        string s = getHTTPReponse("http://rankwhere.com/google-page-rank.php?url=" + HttpUtility.UrlEncode(url));

        url += "</a> has Google PageRank";
        int pos = s.IndexOf(url);
        if (pos < 0) return false;
        // Everything after the marker that quotes the url is kept; for example " 4 out of 10 ..."
        // is trimmed and split on " out of 10", so m[0] is "4", and the check passes when 4 >= pr.
        s = s.Substring(pos + url.Length);
        string[] m = cls_Utility.SplitString(s.Trim(), " out of 10");
        if (m.Length > 1 && cls_Utility.StrToInt(m[0].Trim(), 0) >= pr) return true;
        return false;
    }

    // 检查目标链接的Alexa排名
    public bool CheckTargetAlexa(string url, int alexa)
    {
        // A limit below 1 disables the traffic-rank check without fetching anything.
        if (alexa < 1) return true;

        // 获取对方页面
        string bcontent = getHTTPReponse("http://www.alexa.com/data/details/traffic_details?q=&url=" + url);

        // 查找 数据部分
        int pos = bcontent.IndexOf("<!--Did you know? Alexa offers this data programmatically.  Visit http://aws.amazon.com/awis for more information about the Alexa Web Information Service.-->");
        if (pos < 0) return false;

        // 查找 结束部分
        int posEnd = bcontent.IndexOf("</span>", pos);
        if (posEnd < 0) return false;

        // 截取中间目录
        bcontent = bcontent.Substring(pos, posEnd - pos);

        // 用正则式获取再次分析
        MatchCollection m = Regex.Matches(bcontent, ">([0-9]{1,3})<");
        int alexaValue = 0;
        for (int i = 0; i < m.Count; i++)
            alexaValue = alexaValue * 10 + cls_Utility.StrToInt(m[i].Groups[1].Value);

        return alexaValue <= alexa;
    }

    // 验证目标链接在数据库中是否重复
    public bool CheckDupLink(mod_LinkData one)
    {
        // Duplicates are detected by domain only; a failed count returns 0, so the link is then
        // treated as new.
        if (cmdExecuteCountQuery("SELECT COUNT(*) FROM lnk_data WHERE [domain]=@domain", new string[] { "@domain" }, new object[] { one.sLinkDomain }) > 0) return true;
        return false;
    }

    //  验证用户密码
    public bool CheckUserLogin(string uname, string upass)
    {
        OleDbDataReader objReader=cmdExecuteReader("SELECT [userpass] FROM lnk_user WHERE [username]=@uname", 
            new string[]{"@uname"},
            new object[]{uname});
        bool ret = false;
        if (objReader != null)
        {
            if(objReader.Read())
            {
                // The stored hash is upper(MD5(upper(MD5(password)) + username)), so the same
                // password hashes differently per user; comparison is case-insensitive, and an
                // unknown user returns false.
                if (cls_Utility.MD5String(cls_Utility.MD5String(upass).ToUpper() + uname).ToUpper() == Convert.ToString(objReader["userpass"]).ToUpper()) ret = true;
            }
            objReader.Close();
        }
        return ret;
    }

    // 判断用户是否为管理员
    public bool IsUserAdmin(string uname)
    {
        OleDbDataReader objReader = cmdExecuteReader("SELECT [userpass] FROM lnk_user WHERE [username]=@uname",
            new string[] { "@uname" },
            new object[] { uname });
        bool ret = false;
        if (objReader != null)
        {
            if (objReader.Read())
            {
                // Admin status is decided only by the stored userpass being exactly 32 characters
                // long; an unknown user returns false.
                if (Convert.ToString(objReader["userpass"]).Length == 32) ret = true;
            }
            objReader.Close();
        }
        return ret;
    }

    // 修改用户密码
    public int ModifyUserLogin(string uname, string uoldpass, string unewpass)
    {
        OleDbDataReader objReader=cmdExecuteReader("SELECT [userpass] FROM lnk_user WHERE [username]=@uname", 
            new string[]{"@uname"},
            new object[]{uname});
        // Result codes: 0 when the user is not found or the lookup fails, -2 when the old password
        // does not match, and otherwise the update's affected-row count or -1.
        int ret = 0;
        if (objReader != null)
        {
            if (objReader.Read())
            {
                if (cls_Utility.MD5String(cls_Utility.MD5String(uoldpass).ToUpper() + uname).ToUpper() != Convert.ToString(objReader["userpass"]).ToUpper())
                    ret = -2;
                else ret = cmdExecuteNonQuery("UPDATE lnk_user SET [userpass]=@upass WHERE [username]=@uname",
                    new string[] { "@upass", "@uname" },
                    new object[] { cls_Utility.MD5String(cls_Utility.MD5String(unewpass).ToUpper() + uname).ToUpper(), uname });
            }
            objReader.Close();
        }
        return ret;
    }

	// 更新配置项
    public int UpdateLinkConfig(mod_LinkConfig config)
	{
        try
        {
            // The CSS text is written to css.css in the application directory first, replacing any
            // existing file; if that write fails, -1 is returned and the database is left as it
            // was.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(new System.IO.FileStream(HttpContext.Current.Server.MapPath("css.css"), System.IO.FileMode.Create, System.IO.FileAccess.Write));
            sw.WriteLine(config.sConfigCSS);
            sw.Close();
        }
        catch { return -1; }

        // The UPDATE has no WHERE clause, so every row in lnk_config gets these values;
        // getLinkConfig reads only the first row.
        return cmdExecuteNonQuery("UPDATE lnk_config SET [title]=@title, [meta]=@meta, [desc]=@desc, [pr]=@pr, [alexa]=@alexa, [txtcode]=@txtcode, [imgcode]=@imgcode, [verifycode]=@verifycode, [pm]=@pm, [email]=@email, [css]=@css",
            new string[] { "@title", "@meta", "@desc", "@pr", "@alexa", "@txtcode", "@imgcode", "@verifycode", "@pm", "@email", "@css" }, 
            new object[] { 
                config.sConfigTitle, 
                config.sConfigMeta,
                config.sConfigDesc,
                config.iConfigPR,
                config.iConfigAlexa,
                config.sConfigTxtCode,
                config.sConfigImgCode,
                config.sConfigVerifyCode,
                config.sConfigPM,
                config.sConfigEMail,
                config.sConfigCSS});
	}

    // 增加分类
    public int InsertLinkClass(string cname)
    {
        // Returns -3 for a blank or whitespace-only name; the name is stored untrimmed, so " News"
        // and "News" count as different classes.
        if (cname.Trim() == "") return -3;

        // 查找是否有重复分类
        if (cmdExecuteCountQuery("SELECT COUNT(*) FROM lnk_class WHERE [desc]=@desc", 
                new string[] {"@desc"}, 
                new object[]{cname}) >=1)
            return -2;
        
        return cmdExecuteNonQuery("INSERT INTO lnk_class([desc]) VALUES(@desc)",
            new string[] { "@desc" },
            new object[] { cname });
    }

    // 修改分类
    public int ModifyLinkClass(int cid, string cname)
    {
        // Returns -3 for id 0 or a blank name; the duplicate check excludes the class being
        // renamed, so saving an unchanged name is allowed.
        if (cid == 0 || cname.Trim() == "") return -3;

        // 查找是否有重复分类
        if (cmdExecuteCountQuery("SELECT COUNT(*) FROM lnk_class WHERE [id]<>@id AND [desc]=@desc",
                new string[] { "@id", "@desc" },
                new object[] { cid, cname }) >= 1)
            return -2;

        return cmdExecuteNonQuery("UPDATE lnk_class SET [desc]=@desc WHERE [id]=@id",
            new string[] { "@desc", "@id" },
            new object[] { cname, cid });
    }

    // 删除分类
    public int DeleteLinkClass(int cid)
    {
        // Only id 0 is rejected; negative ids reach the DELETE and simply affect no rows. Links
        // that still refer to this class id are not changed.
        if (cid == 0) return -3;

        return cmdExecuteNonQuery("DELETE FROM lnk_class WHERE [id]=@id",
            new string[] { "@id" },
            new object[] { cid });
    }

    // 通过ID获取信息
    public mod_LinkData getLinkDataById(int lid)
    {
        mod_LinkData one = new mod_LinkData();
        // An id of 0, an unknown id and a failed query all return an object with iLinkID 0, which
        // callers can test to tell that nothing was found.
        if (lid == 0) return one;

        OleDbDataReader objReader = cmdExecuteReader("SELECT * FROM lnk_data WHERE [id]=" + lid);
        if (objReader != null)
        {
            if (objReader.Read())
            {
                one.iLinkID = ConvertToInt(objReader["id"], 0);
                one.sLinkName = Convert.ToString(objReader["name"]);
                one.sLinkURL = Convert.ToString(objReader["url"]);
                one.sLinkLogo = Convert.ToString(objReader["logo"]);
                one.iLinkType = ConvertToInt(objReader["type"], 0);
                one.iLinkClassID = ConvertToInt(objReader["classid"], 0);
                one.sLinkDesc = Convert.ToString(objReader["desc"]);
                one.sLinkTarget = Convert.ToString(objReader["target"]);
                one.dtLinkDate = ConvertToDateTime(objReader["date"]);
                one.iLinkCommend = ConvertToInt(objReader["commend"], 0);
            }
            objReader.Close();
        }
        return one;
    }

    // 通过ID删除
    public int delLinkDataById(int lid)
    {
        if (lid <= 0) return -3;

        // lid is an int checked to be positive, so concatenating it into the SQL produces only a
        // numeric literal.
        return cmdExecuteNonQuery("DELETE FROM lnk_data WHERE [id]=" + lid);
    }

    public int setLinkDataById(int lid, mod_LinkData one)
    {
        if (lid <= 0) return -3;

        // @id comes last in both the SQL and the arrays, because OLE DB matches parameters by
        // position, and the WHERE placeholder follows all the SET placeholders.
        return cmdExecuteNonQuery("UPDATE lnk_data SET [name]=@name, [domain]=@domain, [url]=@url, [logo]=@logo, [type]=@type, [classid]=@classid, [desc]=@desc, [target]=@target, [commend]=@commend WHERE [id]=@id",
            new string[] { "@name", "@domain", "@url", "@logo", "@type", "@classid", "@desc", "@target", "@commend", "@id" },
            new object[] { one.sLinkName, one.sLinkDomain, one.sLinkURL, one.sLinkLogo, one.iLinkType, one.iLinkClassID, one.sLinkDesc, one.sLinkTarget, one.iLinkCommend, lid });
    }

    // 获取页列表
    public List<mod_LinkData> getLinkDataPageList(int pIndex, int pSize, string query, out int count)
    {
        count = cmdExecuteCountQuery("SELECT COUNT(*) FROM lnk_data WHERE " + query);

        string sql;

        if (pIndex == 1) sql = string.Format("SELECT TOP {0} * FROM lnk_data WHERE {1} ORDER BY id DESC", pSize, query);
        else sql = string.Format("SELECT TOP {0} * FROM lnk_data WHERE [id] NOT IN (SELECT TOP {1} [id] FROM lnk_data WHERE {2} ORDER BY id DESC) AND {3} ORDER BY id DESC", pSize, (pIndex - 1) * pSize, query, query);


        List<mod_LinkData> ret = new List<mod_LinkData>();
        OleDbDataReader objReader = cmdExecuteReader(sql);

        if (objReader != null)
        {
            while (objReader.Read())
            {
                mod_LinkData one = new mod_LinkData();
                one.iLinkID = ConvertToInt(objReader["id"], 0);
                // As in the other list methods, rows whose id reads as 0 are skipped, so a page
                // may hold fewer than pSize items.
                if (one.iLinkID != 0)
                {
                    one.sLinkName = Convert.ToString(objReader["name"]);
                    one.sLinkURL = Convert.ToString(objReader["url"]);
                    one.sLinkLogo = Convert.ToString(objReader["logo"]);
                    one.iLinkType = ConvertToInt(objReader["type"], 0);
                    one.iLinkClassID = ConvertToInt(objReader["classid"], 0);
                    one.sLinkDesc = Convert.ToString(objReader["desc"]);
                    one.sLinkTarget = Convert.ToString(objReader["target"]);
                    one.dtLinkDate = ConvertToDateTime(objReader["date"]);
                    one.iLinkCommend = ConvertToInt(objReader["commend"], 0);
                    ret.Add(one);
                }
            }
            objReader.Close();
        }

        return ret;
    }
}

/// <summary>
/// 链接类
/// </summary>
public class mod_LinkClass
{
    public int iClassID;
    public string sClassName;

    /// <summary>
    /// Id 0 and an empty name mark a class that was not loaded; getLinkClassList never returns such
    /// entries.
    /// </summary>
    public mod_LinkClass()
    {
        iClassID = 0;
        sClassName = "";
    }
}

/// <summary>
/// 友情链接单条记录
/// </summary>
public class mod_LinkData
{
    public int iLinkID;
    public string sLinkName;
    public string sLinkDomain;
    public string sLinkURL;
    public string sLinkLogo;
    public int iLinkType;
    public int iLinkClassID;
    public string sLinkDesc;
    public string sLinkTarget;
    public DateTime dtLinkDate;
    public int iLinkCommend;

    /// <summary>
    /// Only id, name, url and commend get defaults; domain, logo, description and target start as
    /// null, and the date starts as DateTime.MinValue.
    /// </summary>
    public mod_LinkData()
    {
        iLinkID = 0;
        sLinkName = "";
        sLinkURL = "";
        iLinkCommend = 0;
    }
}

/// <summary>
/// 配置信息类
/// </summary>
public class mod_LinkConfig
{
    public int iConfigID;
    public string sConfigTitle;
    public string sConfigMeta;
    public string sConfigDesc;
    public int iConfigPR;
    public int iConfigAlexa;
    public string sConfigTxtCode;
    public string sConfigImgCode;
    public string sConfigVerifyCode;
    public string sConfigPM;
    public string sConfigEMail;
    public string sConfigCSS;

    /// <summary>
    /// Every field has a non-null default, so a config returned when the lookup finds nothing can
    /// be rendered without null checks.
    /// </summary>
    public mod_LinkConfig()
    {
        iConfigID = 0;
        sConfigTitle = "";
        sConfigMeta = "";
        sConfigDesc = "";
        iConfigPR = 0;
        iConfigAlexa = 0;
        sConfigTxtCode = "";
        sConfigImgCode = "";
        sConfigVerifyCode = "";
        sConfigPM = "";
        sConfigEMail = "";
        sConfigCSS = "";
    }
}
