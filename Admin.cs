/*
 * Signs an administrator in. A posted action=login is checked through link.CheckUserLogin, and on
 * success the user name is stored in Session["adminaccount"], the key the other admin pages test.
 * Any other request gets part 7 of the page template.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;


public class Admin : System.Web.UI.Page
{
    string[] HTMLs = null;

    mod_Link link = new mod_Link();

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    public void HandleAction()
    {
        // 处理登陆
        if (Request["action"] == "login")
        {
            // 判断用户名,密码是否正确
            if (link.CheckUserLogin(cls_Utility.checkString(Request.Form["uname"]),
                cls_Utility.checkString(Request.Form["upass"])))
            {
                Session.Add("adminaccount", cls_Utility.checkString(Request.Form["uname"]));
                Response.Redirect("admin.html");
            }
            else
            {
                // A failed login also drops any earlier session account before the browser is sent
                // back to the form.
                Session.Remove("adminaccount");
                Response.Redirect("admin.aspx");
            }
            return;
        }

        // 显示密码输入页
        HTMLs = link.getPageParts("\\App_Data\\1.html");
        string strHTML = HTMLs[7];
        Response.Write(strHTML);
    }
}
