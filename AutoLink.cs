/*
 * Builds the public link directory page. Template parts 0 and 1 are joined and filled from the
 * stored config. The {$ClassLinkList} slot receives the newest-links strip from getNewLinkList,
 * followed by one block per class from getAllLinkList. Every link field passes through EncodeURL
 * or EncodeText before it enters the markup, while DecodeDesc and DecodeHTML turn stored config
 * text back into HTML.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

public partial class AutoLink : System.Web.UI.Page
{
    mod_Link link = new mod_Link();
    /// <summary>
    /// Number of link cells per table row in a class block. After every eighth cell, getAllLinkList
    /// closes the row and opens a new one.
    /// </summary>
    const int COLs = 8;
    string[] HTMLs = null;

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    public void HandleAction()
    {
        // 取得页面HTML
        HTMLs = link.getPageParts("\\App_Data\\1.html");
        mod_LinkConfig config = link.getLinkConfig();
        // 组装完整HTML页面
        string strHTML = HTMLs[0].Replace("{$CSS}", config.sConfigCSS) + HTMLs[1];

        // 验证版权
        if (strHTML.IndexOf("{$SystemCopyRight}") < 0)
        {
            // When the joined template has no {$SystemCopyRight} slot, the page writes only this
            // notice and stops. The check runs after parts 0 and 1 are joined, so the slot may sit
            // in either part.
            Response.Write("请保留版权标志，谢谢<br><br>自助友情连接系统 V 1.0 by <a href=\"http://www.solvadex.example/\" target=\"_blank\">solvadex network inc.</a>");
            return;
        }

        strHTML = strHTML.Replace("{$SystemCopyRight}", "自助友情连接系统 V 1.0 by <a href=\"http://www.solvadex.example/\" target=\"_blank\">solvadex network inc.</a>");

        // These placeholders are filled only when a config record was loaded, shown by a positive
        // iConfigID. Otherwise they stay in the output as literal text.
        if (config.iConfigID > 0)
        {
            strHTML = strHTML.Replace("{$MetaKeywords}", config.sConfigMeta)
                                .Replace("{$Title}", config.sConfigTitle)
                                .Replace("{$Description}", DecodeDesc(config.sConfigDesc, config.iConfigPR))
                                .Replace("{$SystemPM}", config.sConfigPM)
                                .Replace("{$SystemEMail}", config.sConfigEMail)
                                .Replace("{$ClassList}", link.getLinkClassOptionList())
                                .Replace("{$LinkTxtCode}", DecodeHTML(config.sConfigTxtCode))
                                .Replace("{$LinkImgCode}", DecodeHTML(config.sConfigImgCode));
        }

        strHTML = strHTML.Replace("{$ClassLinkList}", getNewLinkList() + getAllLinkList());
        Response.Write(strHTML);
    }

    /// <summary>
    /// Builds one block per class from template part 2. For each class it scans the whole link list
    /// and fills {$ClassID}, {$ClassName}, {$ClassCount} and {$LinkDataList}. With 10 links in a
    /// class, cells 1 to 8 form the first row, then "&lt;/tr&gt;\n&lt;tr&gt;" is inserted and cells
    /// 9 and 10 open the second row.
    /// </summary>
    private string getAllLinkList()
    {
        List<mod_LinkClass> listClass = link.getLinkClassList();
        List<mod_LinkData> listData = link.getLinkDataList();
        string tds = "";
        for (int i = 0; i < listClass.Count; i++)
        {
            int theCount = 0;
            string theTD = "";
            for (int j = 0; j < listData.Count; j++)
            {
                if (listData[j].iLinkClassID == listClass[i].iClassID)
                {
                    theCount++;
                    theTD += getOneLinkData(listData[j]);
                    if (theCount % AutoLink.COLs == 0)
                    {
                        theTD += "</tr>\n<tr>";
                    }
                }
            }
            // A class with no links adds no block, because only the else branch appends to tds.
            if (theCount == 0)
            {
                theTD = "<td align=\"center\" valign=\"middle\" class=\"td01\">&nbsp;</td>";
            }
            else
            {
                tds += HTMLs[2].Replace("{$ClassID}", listClass[i].iClassID.ToString()).
                    Replace("{$ClassName}", listClass[i].sClassName).
                    Replace("{$ClassCount}", theCount.ToString()).
                    Replace("{$LinkDataList}", theTD);
            }
        }
        return tds;
    }

    /// <summary>
    /// 取得最新加入的链接列表
    /// </summary>
    private string getNewLinkList()
    {
        // Frame row for the newest-links strip. Its {$NewFriendList} slot receives the links built
        // below, inside a marquee that stops on mouse-over.
        string strFrame =
            "<tr>" +
            "<td>" +
            "<table width=\"100%\" border=\"0\" cellpadding=\"0\" cellspacing=\"1\" class=\"td\" >" +
            "<tr>" +
            "<td height=\"25\" class=\"td02\">　最新加入的朋友</td>" +
            "</tr>" +
            "<tr>" +
            "<td height=\"33\" align=\"center\" valign=\"middle\" class=\"td01\"><marquee width=\"98%\" scrollamount=\"8\" scrolldelay=\"150\" onmouseout=\"if(document.all!=null){this.start()}\" onmouseover=\"if(document.all!=null){this.stop()}\">{$NewFriendList}</marquee></td>" +
            "</tr>" +
            "</table>" +
            "</td>" +
            "</tr>";

        List<mod_LinkData> listData = link.getNewLinkDataList(8);
        string links = "";
        // With no new links the frame is skipped, and a single empty cell is returned instead.
        if (listData.Count == 0)
        {
            return "<td align=\"center\" valign=\"middle\" class=\"td01\">&nbsp;</td>";
        }
        for (int i = 0; i < listData.Count; i++)
        {
            // Link type 0 is shown as a text link with the site name. Any other type shows
            // sLinkLogo as an 88x31 image.
            if (listData[i].iLinkType == 0)
            {
                links += String.Format("<a href=\"{0}\" target=\"_blank\" title=\"{1}\">{2}</a>", EncodeURL(listData[i].sLinkURL), EncodeText(listData[i].sLinkDesc), EncodeText(listData[i].sLinkName));
            }
            else
            {
                links += String.Format("<a href=\"{0}\" target=\"_blank\" title=\"{1}\"><img src=\"{2}\" width=\"88\" height=\"31\" border=\"0\" /></a>", EncodeURL(listData[i].sLinkURL), EncodeText(listData[i].sLinkDesc), EncodeText(listData[i].sLinkLogo));
            }
            // A positive iLinkCommend appends a red 荐 mark after the link.
            if (listData[i].iLinkCommend > 0)
            {
                links += "<font color=\"red\">荐</font>";
            }
            links += "&nbsp;&nbsp;";
        }

        return strFrame.Replace("{$NewFriendList}", links);
    }

    /// <summary>
    /// Renders one link as a table cell for getAllLinkList, using the same text-or-image rule as
    /// the newest-links strip. The cell is closed only after the optional mark, so the mark stays
    /// inside it.
    /// </summary>
    private string getOneLinkData(mod_LinkData one)
    {
        string tdString = "";
        if (one.iLinkType == 0)
        {
            tdString = String.Format("<td width=\"88\" height=\"33\" align=\"center\" valign=\"middle\" class=\"td01\"><div align=\"center\"><a href=\"{0}\" target=\"_blank\" title=\"{1}\">{2}</a></div>", EncodeURL(one.sLinkURL), EncodeText(one.sLinkDesc), EncodeText(one.sLinkName));
        }
        else
        {
            tdString = String.Format("<td width=\"88\" height=\"33\" align=\"center\" valign=\"middle\" class=\"td01\"><div align=\"center\"><a href=\"{0}\" target=\"_blank\" title=\"{1}\"><img src=\"{2}\" width=\"88\" height=\"31\" border=\"0\" /></a></div>", EncodeURL(one.sLinkURL), EncodeText(one.sLinkDesc), EncodeText(one.sLinkLogo));
        }
        if (one.iLinkCommend > 0)
        {
            tdString += "<font color=\"red\">荐</font>";
        }
        tdString += "</td>";
        return tdString;
    }

    /// <summary>
    /// Turns the stored description into list markup. It HTML-decodes the text, puts the PR setting
    /// in place of {$PageRank}, then splits it on CRLF. Blank lines become "&lt;br&gt;" and other
    /// lines "&lt;li&gt;line&lt;br&gt;", so lines "a", "", "b" give
    /// "&lt;li&gt;a&lt;br&gt;&lt;br&gt;&lt;li&gt;b&lt;br&gt;". A null description yields an empty
    /// string.
    /// </summary>
    string DecodeDesc(string v, int pr)
    {
        if (v != null)
        {
            v = DecodeHTML(v).Replace("{$PageRank}", pr.ToString());
            string[] lines = cls_Utility.SplitString(v, "\r\n");
            v = "";
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Trim() == "")
                {
                    v += "<br>";
                }
                else
                {
                    v += "<li>" + lines[i] + "<br>";
                }
            }
            return v;
        }
        return "";
    }

    /// <summary>
    /// HTML-decodes stored config text with Server.HtmlDecode and maps null to an empty string, so
    /// callers always get a string back.
    /// </summary>
    string DecodeHTML(string v)
    {
        if (v != null)
        {
            v = Server.HtmlDecode(v);
        }
        else
        {
            v = "";
        }
        return v;
    }
}
