using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class AutoLink : System.Web.UI.Page
{
    mod_Link link = new mod_Link();
    private const int COLs = 8;
    private string[] HTMLs;

    protected void Page_Load(object sender, EventArgs e)
    {

    }
    public void HandleAction()
    {
        HTMLs = link.getPageParts("\\App_Data\\1.html");

        mod_LinkConfig config = link.getLinkConfig();

        string Output = HTMLs[0] + HTMLs[1];
        if (Output.IndexOf("{$SystemCopyRight}") < 0)
        {
            return;
        }
        Output = Output.Replace("{$SystemCopyRight}", "自助友情连接系统 V 1.0 by <a href=\"http://www.solvadex.example/\" target=\"_blank\">solvadex network inc.</a>");
        if (config.iConfigID > 0)
        {
            Output = Output.Replace("{$MetaKeywords}", config.sConfigMeta)
                .Replace("{$Title}", config.sConfigTitle)
                .Replace("{$Description}", this.DecodeDesc(config.sConfigDesc, config.iConfigPR))
                .Replace("{$ClassList}", link.getLinkClassOptionList())
                .Replace("{$LinkTxtCode}", this.DecodeHTML(config.sConfigTxtCode))
                .Replace("{$LinkImgCode}", this.DecodeHTML(config.sConfigImgCode));
        }
        Output = Output.Replace("{$NewFriendList}", this.getNewLinkList())
            .Replace("{$ClassLinkList}", this.getAllLinkList());

        Response.Write(Output);
    }
    /// <summary>
    /// 获得全部链接列表
    /// </summary>
    /// <returns></returns>
    private string getAllLinkList()
    {
        List<mod_LinkClass> classList = link.getLinkClassList();
        List<mod_LinkData> dataList = link.getLinkDataList();

        string retstr = "";

        for (int i = 0; i < classList.Count; i++)
        {
            int count = 0;
            string strLinkList = "";

            for (int j = 0; j < dataList.Count; j++)
            {
                if (dataList[j].iLinkClassID == classList[i].iClassID)
                {
                    count++;
                    strLinkList += getOneLinkData(dataList[j]);

                    if (count % AutoLink.COLs == 0)
                        strLinkList += "</tr>\n<tr>";
                }
            }

            if (count == 0)
                strLinkList = "<td align=\"center\" valign=\"middle\" class=\"td01\">&nbsp;</td>";
            else
            {
                retstr += HTMLs[2].Replace("{$ClassID}", classList[i].iClassID.ToString())
                                                            .Replace("{$ClassName}", classList[i].sClassName)
                                                            .Replace("{$ClassCount}", count.ToString())
                                                            .Replace("{$LinkDataList}", strLinkList);
            }
        }
        return retstr;
    }
    private string getNewLinkList()
    {
        List<mod_LinkData> dataList = link.getNewLinkDataList(AutoLink.COLs);

        string retstr = "";

        if (dataList.Count == 0)
            return "<td align=\"center\" valign=\"middle\" class=\"td01\">&nbsp;</td>";
        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].iLinkType == 0)
            {
                retstr += string.Format("<a href=\"{0}\" target=\"_blank\" title=\"{1}\">{2}</a>&nbsp;&nbsp;",
                    this.EncodeURL(dataList[i].sLinkURL), this.EncodeText(dataList[i].sLinkDesc), this.EncodeText(dataList[i].sLinkName));
            }
            else
            {
                retstr += string.Format("<a href=\"{0}\" target=\"_blank\" title=\"{1}\"><img src=\"{2}\" width=\"88\" height=\"31\" border=\"0\" /></a>&nbsp;&nbsp;",
                    this.EncodeURL(dataList[i].sLinkURL), this.EncodeText(dataList[i].sLinkDesc), this.EncodeText(dataList[i].sLinkLogo));
            }
        }
        return retstr;
    }
    /// <summary>
    /// 取得一条链接数据
    /// </summary>
    /// <param name="one"></param>
    /// <returns></returns>
    private string getOneLinkData(mod_LinkData one)
    {
        String retstr = "";

        if (one.iLinkType == 0)
        {
            retstr = string.Format("<td width=\"88\" height=\"33\" align=\"center\" valign=\"middle\" class=\"td01\"><div align=\"center\"><a href=\"{0}\" target=\"_blank\" title=\"{1}\">{2}</a></div></td>",
                this.EncodeURL(one.sLinkURL), this.EncodeText(one.sLinkDesc), this.EncodeText(one.sLinkName));
        }
        else
        {
            retstr = string.Format("<td width=\"88\" height=\"33\" align=\"center\" valign=\"middle\" class=\"td01\"><div align=\"center\"><a href=\"{0}\" target=\"_blank\" title=\"{1}\"><img src=\"{2}\" width=\"88\" height=\"31\" border=\"0\" /></a></div></td>",
                this.EncodeURL(one.sLinkURL), this.EncodeText(one.sLinkDesc), this.EncodeText(one.sLinkLogo));
        }
        return retstr;
    }
    private string DecodeDesc(string v, int pr)
    {
        if (v != null)
        {
            v = this.DecodeHTML(v).Replace("{$PageRank}", pr.ToString());
            string[] sp = cls_Utility.SplitString(v, "\r\n");
            v = "";
            for (int i = 0; i < sp.Length; i++)
            {
                if (sp[i].Trim() == "")
                {
                    v += "<br>";
                }
                else
                    v += "<li>" + sp[i] + "<br>";
            }
            return v;
        }
        return "";
    }
    private string EncodeText(string v)
    {
        if (v == null)
            return "";
        return Server.HtmlEncode(Server.HtmlDecode(v));
    }
    private string EncodeURL(string v)
    {
        string url = v == null ? "" : Server.HtmlDecode(v).Trim();
        if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            url = "http://" + url;
        }
        return Server.HtmlEncode(url);
    }
    private string DecodeHTML(string v)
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
