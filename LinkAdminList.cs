/*
 * Admin page for link records. HandleAction checks the session, lets setLinkData run the requested
 * action, then lists one page of links from template part 6 and fills the edit form from the
 * shared field one. Because one is a field, the record loaded by mod, or the values just posted by
 * add or save, reappear in the form. With no action it stays a fresh record. Results are reported
 * through alert scripts written before the page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

public class LinkAdminList : System.Web.UI.Page
{
    string[] HTMLs = null;
    mod_Link link = new mod_Link();
    /// <summary>
    /// Shared between setLinkData and HandleAction: whatever setLinkData leaves here fills the
    /// {$Link...} form placeholders.
    /// </summary>
    mod_LinkData one = new mod_LinkData();

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    public void HandleAction()
    {
        // 检查session
        if (!link.IsUserAdmin(Convert.ToString(Session["adminaccount"])))
        {
            Response.Redirect("admin.aspx");
            return;
        }

        // 分析参数
        setLinkData();

        HTMLs = link.getPageParts("\\App_Data\\1.html");

        // 取得页面数据列表
        string sqlQuery = "[name] IS NOT NULL";
        // Paging inputs: the page number comes from the request with 1 as fallback, and each page
        // holds 20 rows. The filter starts as "[name] IS NOT NULL" and gains a class condition
        // only for a positive class id, which is read from the form field named clsname.
        int cp = cls_Utility.StrToInt(Request["page"], 1);
        int ps = 20;
        int rc;
        int cid = cls_Utility.StrToInt(Request.Form["clsname"], 0);
        if (cid > 0)
        {
            sqlQuery += " AND [classid]=" + cid;
        }
        // rc receives the total matching record count, which the page count below uses.
        List<mod_LinkData> rsList = link.getLinkDataPageList(cp, ps, sqlQuery, out rc);
        // Each record becomes one setDataRow(id, 'name', 'url', 'desc', 'target', commend) call
        // inside a single script block.
        string loopList = "<script>\n";
        for (int i = 0; i < rsList.Count; i++)
        {
            loopList += String.Format("setDataRow({0}, '{1}', '{2}', '{3}', '{4}', {5});\n",
                rsList[i].iLinkID,
                rsList[i].sLinkName,
                rsList[i].sLinkURL,
                rsList[i].sLinkDesc,
                rsList[i].sLinkTarget,
                rsList[i].iLinkCommend);
        }
        loopList += "</script>";

        // Page count is ((rc - 1) / ps) + 1 with integer division. 45 records give 44/20 = 2, so 3
        // pages; 40 records give 2 pages; 0 records give -1/20 = 0, so still 1 page.
        string strHTML = HTMLs[6].Replace("{$ClassFilter}", cid.ToString()).
            Replace("{$DataLoopList}", loopList).
            Replace("{$ClassList}", link.getLinkClassOptionList()).
            Replace("{$PAGE_INDEX}", cp.ToString()).
            Replace("{$PAGE_COUNT}", (((rc - 1) / ps) + 1).ToString()).
            Replace("{$PAGE_COLSPAN}", "5").
            Replace("{$PAGE_SIZE}", ps.ToString()).
            Replace("{$TOTAL_RECORDCOUNT}", rc.ToString()).

            Replace("{$LinkName}", one.sLinkName).
            Replace("{$LinkURL}", one.sLinkURL).
            Replace("{$LinkLogo}", one.sLinkLogo).
            Replace("{$LinkType}", one.iLinkType.ToString()).
            Replace("{$LinkClass}", one.iLinkClassID.ToString()).
            Replace("{$LinkDesc}", one.sLinkDesc).
            Replace("{$LinkTarget}", one.sLinkTarget).
            Replace("{$LinkCommend}", one.iLinkCommend.ToString()).
            Replace("{$LinkID}", one.iLinkID.ToString());
        Response.Write(strHTML);
    }

    /// <summary>
    /// Performs the action named in the request. add and save validate the posted fields in the
    /// same order and stop with an alert at the first problem: name, URL, target page, then
    /// matching domains. add then rejects a domain already present via CheckDupLink before
    /// inserting, while save updates the record given by lid. Returns false only when no known
    /// action was given.
    /// </summary>
    private bool setLinkData()
    {
        int lInt;
        switch (Request["action"])
        {
            // 增加一条链接记录
            case "add":
                one.sLinkName = cls_Utility.checkString(Request.Form["lnkname"]);
                if (one.sLinkName == "")
                {
                    ShowError("请先输入贵站的名称！");
                    return true;
                }
                one.sLinkURL = cls_Utility.checkString(Request.Form["lnkurl"]);
                if (one.sLinkURL == "")
                {
                    ShowError("请先输入贵站的网址！");
                    return true;
                }
                if (!one.sLinkURL.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    && !one.sLinkURL.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    one.sLinkURL = "http://" + one.sLinkURL;
                }
                one.sLinkDomain = link.getDomainFromURL(one.sLinkURL);
                one.sLinkLogo = cls_Utility.checkString(Request.Form["lnklogo"]);
                one.iLinkType = cls_Utility.StrToInt(Request.Form["lnktype"], 0);
                // The class uses 1 as fallback; type and recommendation use 0.
                one.iLinkClassID = cls_Utility.StrToInt(Request.Form["lnkclass"], 1);
                one.sLinkDesc = cls_Utility.checkString(Request.Form["lnkdesc"]);
                one.sLinkTarget = cls_Utility.checkString(Request.Form["lnktarget"]);
                one.iLinkCommend = cls_Utility.StrToInt(Request.Form["lnkcommend"], 0);
                
                if (one.sLinkTarget == "")
                {
                    ShowError("请先输入链接我站的页面！");
                    return true;
                }
                // The linked page must lie on the same domain as the submitted site URL, both as
                // computed by getDomainFromURL.
                if (one.sLinkDomain != link.getDomainFromURL(one.sLinkTarget))
                {
                    ShowError("申请域名和链接我站的域名不一致，请重新输入！");
                    return true;
                }

                // 检查是否重复
                if (link.CheckDupLink(one))
                {
                    ShowError("该域名已经存在，请不要重复提交！");
                    return true;
                }
                
                // 加入链接
                if (link.InsertNewLinkData(one) > 0)
                {
                    ShowError("贵站已经成功加入我站链接！");
                }
                else
                {
                    ShowError("系统错误，请和管理员联系！");
                }
                break;

            // 取得要修改的链接记录
            case "mod":
                // Loads the record named by lid, read from either the query string or the form,
                // into one so that the edit form shows it.
                one = link.getLinkDataById(cls_Utility.StrToInt(Request["lid"], 0));
                break;

            // 保存一条链接记录
            case "save":
                one.sLinkName = cls_Utility.checkString(Request.Form["lnkname"]);
                if (one.sLinkName == "")
                {
                    ShowError("请先输入贵站的名称！");
                    return true;
                }
                one.sLinkURL = cls_Utility.checkString(Request.Form["lnkurl"]);
                if (one.sLinkURL == "")
                {
                    ShowError("请先输入贵站的网址！");
                    return true;
                }
                if (!one.sLinkURL.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    && !one.sLinkURL.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    one.sLinkURL = "http://" + one.sLinkURL;
                }
                one.sLinkDomain = link.getDomainFromURL(one.sLinkURL);
                one.sLinkLogo = cls_Utility.checkString(Request.Form["lnklogo"]);
                one.iLinkType = cls_Utility.StrToInt(Request.Form["lnktype"], 0);
                one.iLinkClassID = cls_Utility.StrToInt(Request.Form["lnkclass"], 1);
                one.sLinkDesc = cls_Utility.checkString(Request.Form["lnkdesc"]);
                one.sLinkTarget = cls_Utility.checkString(Request.Form["lnktarget"]);
                one.iLinkCommend = cls_Utility.StrToInt(Request.Form["lnkcommend"], 0);
                if (one.sLinkTarget == "")
                {
                    ShowError("请先输入链接我站的页面！");
                    return true;
                }
                if (one.sLinkDomain != link.getDomainFromURL(one.sLinkTarget))
                {
                    ShowError("申请域名和链接我站的域名不一致，请重新输入！");
                    return true;
                }

                // -3 from setLinkDataById means no link was chosen, with lid falling back to 0. A
                // positive value means success.
                lInt = link.setLinkDataById(cls_Utility.StrToInt(Request["lid"], 0), one);
                if (lInt == -3)
                {
                    ShowError("请选择要修改的链接！");
                }
                else if (lInt > 0)
                {
                    ShowError("恭喜您，链接信息修改成功！");
                }
                else
                {
                    ShowError("修改失败，请检查输入是否正确！");
                }
                break;

            // 删除一条链接记录
            case "del":
                // Delete takes lid only from the query string, with 0 as fallback. -3 again means
                // nothing was chosen.
                lInt = link.delLinkDataById(cls_Utility.StrToInt(Request.QueryString["lid"], 0));
                if (lInt == -3)
                {
                    ShowError("请选择要删除的链接！");
                }
                else if (lInt > 0)
                {
                    ShowError("恭喜您，链接信息删除成功！");
                }
                else
                {
                    ShowError("删除失败，请检查输入是否正确！");
                }
                break;

            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Writes an alert script for both error and success messages.
    /// </summary>
    private void ShowError(string errString)
    {
        Response.Write("<script>alert('" + errString + "');</script>");
    }
}
