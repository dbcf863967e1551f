/*
 * Admin password change. After the session check, a save action passes the session account with
 * the old and new passwords to link.ModifyUserLogin. The form in template part 8 is shown on every
 * request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;


public class LinkAdminModify : System.Web.UI.Page
{
    string[] HTMLs = null;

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

        // 修改密码
        if (Request["action"] == "save")
        {
            int lInt = link.ModifyUserLogin(Convert.ToString(Session["adminaccount"]),
                cls_Utility.checkString(Request.Form["oldpw"]),
                cls_Utility.checkString(Request.Form["newpw"]));
            // -2 means the old password did not match. The result is written as plain text before
            // the form HTML.
            if (lInt == -2)
            {
                Response.Write("老密码不正确，请重新输入！");
            }
            else if (lInt > 0)
            {
                Response.Write("恭喜您，密码已经修改成功！");
            }
            else
            {
                Response.Write("修改失败，请检查输入是否正确！");
            }
        }

        HTMLs = link.getPageParts("\\App_Data\\1.html");
        string strHTML = HTMLs[8];
        Response.Write(strHTML);
    }
}
