/*
 * Admin page for the site settings. After the session check, a save action builds a new config
 * object from the posted form and stores it through link.UpdateLinkConfig. The config is then
 * reloaded and written into form template part 4, so the form shows what is stored rather than
 * what was posted.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

public class LinkAdminConfig : System.Web.UI.Page
{
    string[] HTMLs = null;
    mod_LinkConfig config;

    mod_Link link = new mod_Link();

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

        // 保存系统设置
        if (Request["action"] == "save")
        {
            if (!SaveLinkConfig())
            {
                Response.Write("<script>alert('更新失败，请检查输入是否正确！');</script>");
            }
            else
            {
                Response.Write("<script>alert('恭喜您，设置已经更新成功！');</script>");
            }
        }

        config = link.getLinkConfig();
        HTMLs = link.getPageParts("\\App_Data\\1.html");
        // Verify codes are stored as one line with "|" between entries and expanded back to CRLF
        // for display. For example, stored "a|b" shows as the two lines a and b.
        string strHTML = HTMLs[4].Replace("{$ConfigTitle}", config.sConfigTitle).
            Replace("{$ConfigMeta}", config.sConfigMeta).
            Replace("{$ConfigPM}", config.sConfigPM).
            Replace("{$ConfigEMail}", config.sConfigEMail).
            Replace("{$ConfigAlexa}", config.iConfigAlexa.ToString()).
            Replace("{$ConfigPR}", config.iConfigPR.ToString()).
            Replace("{$ConfigDesc}", config.sConfigDesc).
            Replace("{$ConfigTxtCode}", config.sConfigTxtCode).
            Replace("{$ConfigImgCode}", config.sConfigImgCode).
            Replace("{$ConfigVerifyCode}", config.sConfigVerifyCode.Replace("|", "\r\n")).
            Replace("{$ConfigCSS}", config.sConfigCSS);
        Response.Write(strHTML);
    }

    /// <summary>
    /// Every field is read from the posted form, and alexa and pr use 0 as the fallback argument.
    /// The save counts as a success only when UpdateLinkConfig returns a positive value.
    /// </summary>
    private bool SaveLinkConfig()
    {
        config = new mod_LinkConfig();
        config.sConfigTitle = cls_Utility.checkString(Request.Form["title"]);
        config.sConfigMeta = cls_Utility.checkString(Request.Form["meta"]);
        config.sConfigPM = cls_Utility.checkString(Request.Form["pm"]);
        config.sConfigEMail = cls_Utility.checkString(Request.Form["email"]);
        config.iConfigAlexa = cls_Utility.StrToInt(Request.Form["alexa"], 0);
        config.iConfigPR = cls_Utility.StrToInt(Request.Form["pr"], 0);
        config.sConfigDesc = cls_Utility.checkString(Request.Form["desc"]);
        config.sConfigTxtCode = cls_Utility.checkString(Request.Form["txtcode"]);
        config.sConfigImgCode = cls_Utility.checkString(Request.Form["imgcode"]);
        // Each CRLF in the posted verify codes is replaced by "|" before storing, the reverse of
        // the display step.
        config.sConfigVerifyCode = cls_Utility.checkString(Request.Form["verifycode"]).Replace("\r\n", "|");
        config.sConfigCSS = cls_Utility.checkString(Request.Form["css"]);

        return link.UpdateLinkConfig(config) > 0;
    }
}
