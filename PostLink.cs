/*
 * Handles a public link submission. HandleAction first collects every missing-field error, then
 * runs the remaining checks one at a time: same domain for site and linked page, CheckTargetLink
 * against the HTML-decoded verify code setting, the PR and Alexa limits from the config, no
 * duplicate domain, and finally the insert. Every outcome, success included, goes through
 * ShowError, which writes header part 0 and message part 3 and ends the response.
 */
using System;
using System.Web;
using System.Web.UI;

public class PostLink : System.Web.UI.Page
{
    mod_Link link = new mod_Link();
    string[] HTMLs = null;
    mod_LinkConfig config;
    mod_LinkData one;
    string errString;
    string errTitle;

    protected void Page_Load(object sender, EventArgs e)
    {
        
    }

    public void HandleAction()
    {
        one = new mod_LinkData();
        config = link.getLinkConfig();
        HTMLs = link.getPageParts("\\App_Data\\1.html");
        errString = "";
        errTitle = "";
        one.sLinkName = cls_Utility.checkString(Request.Form["lnkname"]);
        if (one.sLinkName == "") 
        {
            errString += "请先输入贵站的名称！\n";
        }
        one.sLinkURL = cls_Utility.checkString(Request.Form["lnkurl"]);
        if (one.sLinkURL == "")
        {
            errString += "请先输入贵站的网址！\n";
        }
        // The prefix is added even to an empty URL. That case has already recorded an error,
        // though, and returns below before the URL is used.
        if (!one.sLinkURL.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            && !one.sLinkURL.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            one.sLinkURL = "http://" + one.sLinkURL;
        }
        one.sLinkLogo = cls_Utility.checkString(Request.Form["lnklogo"]);
        one.iLinkType = cls_Utility.StrToInt(Request.Form["lnktype"], 0);
        one.iLinkClassID = cls_Utility.StrToInt(Request.Form["lnkclass"], 1);
        one.sLinkDesc = cls_Utility.checkString(Request.Form["lnkdesc"]);
        one.sLinkTarget = cls_Utility.checkString(Request.Form["lnktarget"]);
        // Public submissions are never marked as recommended.
        one.iLinkCommend = 0;

        if (one.sLinkTarget == "")
        {
            errString += "请先输入链接我站的页面！";
        }
        // Missing name, URL and target page are reported together. The errors are joined by \n,
        // which ShowError splits into list items.
        if (errString != "") 
        {
            ShowError();
            return;
        }
        one.sLinkDomain = link.getDomainFromURL(one.sLinkURL);
        if (one.sLinkDomain != link.getDomainFromURL(one.sLinkTarget))
        {
            errString = "申请域名和链接我站的域名不一致，请重新输入！";
            ShowError();
            return;
        }
        // 验证对方有没有加自己
        if (!link.CheckTargetLink(one, Server.HtmlDecode(config.sConfigVerifyCode)))
        {
            errString = "请先在贵站明显处放上本站的链接！";
            ShowError();
            return;
        }
        // 验证对方PR值
        if(!link.CheckTargetPageRank(one.sLinkTarget, config.iConfigPR))
        {
            errString = "贵站页面PR值没有达到我站要求，加油吧！";
            ShowError();
            return;
        }
        // 验证对方ALEXA排名
        if (!link.CheckTargetAlexa(one.sLinkTarget, config.iConfigAlexa))
        {
            errString = "贵站页面ALEXA排名值没有达到我站要求，加油吧！";
            ShowError();
            return;
        }
        // 检查是否重复
        if (link.CheckDupLink(one))
        {
            errString = "该域名已经存在，请不要重复提交！";
            ShowError();
            return;
        }
        // 加入链接
        if (link.InsertNewLinkData(one) > 0) 
        {
            errTitle = "成功了";
            errString = "贵站已经成功加入我站链接！";
        }
        else 
        {
            errString = "系统错误，请和管理员联系！";
        }
        ShowError();
    }

    /// <summary>
    /// Splits errString on \n and turns each non-blank piece into an &lt;li&gt; item, so "A\nB"
    /// becomes "&lt;li&gt;A&lt;li&gt;B". The title falls back to the error heading unless the
    /// success path has set it. Response.End stops the request here, so nothing after a call runs.
    /// </summary>
    private void ShowError()
    {
        string[] err = cls_Utility.SplitString(errString, "\n");
        errString = "";
        int i;
        for (i = 0; i < err.Length; i++) 
        {
            if (err[i].Trim() != "")
            {
                errString += "<li>" + err[i];
            }
        }
        if (errTitle == "")
        {
            errTitle = "出错了";
        }
        string strHTML = HTMLs[3].Replace("{$ErrorTitle}", errTitle).
            Replace("{$ErrorString}", errString);
        Response.Write(
            HTMLs[0].Replace("{$CSS}", config.sConfigCSS).
            Replace("{$Title}", config.sConfigTitle).
            Replace("{$MetaKeywords}", config.sConfigMeta) + strHTML);
        Response.End();
    }
}
