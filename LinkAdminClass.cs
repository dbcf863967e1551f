/*
 * Admin page for link classes. HandleAction turns away requests without a valid session account.
 * It then lets setLinkClassData apply any add, modify or delete named by the action parameter, and
 * only afterwards renders template part 5 with the class list, so the list reflects the change
 * just made. Each outcome is reported as a browser alert written ahead of the page HTML.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Data.SqlClient;

public class LinkAdminClass : System.Web.UI.Page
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

        // 分析参数
        setLinkClassData();

        HTMLs = link.getPageParts("\\App_Data\\1.html");
        string strHTML = HTMLs[5].Replace("{$ClassLoopList}", getClassLoopList());
        Response.Write(strHTML);
    }

    /// <summary>
    /// Maps the return codes of the class operations to alerts. -3 means no name was given (for
    /// delete, no class was chosen), -2 means the name already exists, a positive value means
    /// success, and anything else means failure. Returns false only when no known action was
    /// requested.
    /// </summary>
    private bool setLinkClassData()
    {
        int lInt;
        switch(Request["action"])
        {
            // 增加一个分类标签
            case "add":
                lInt = link.InsertLinkClass(cls_Utility.checkString(Request.Form["clsname"]));
                if (lInt == -3)
                {
                    ShowError("请输入分类名称！");
                    break;
                }
                if (lInt == -2)
                {
                    ShowError("分类名称已经存在，请重新输入！");
                    break;
                }
                if (lInt > 0)
                {
                    ShowError("恭喜您，新的分类增加成功！");
                }
                else
                {
                    ShowError("增加失败，请检查输入是否正确！");
                }
                break;

            // 修正一个分类标签
            case "mod":
                // Modify reads both the class id and the name from the posted form, with 0 as the
                // id fallback. Delete, below, takes its id from the query string instead.
                lInt = link.ModifyLinkClass(cls_Utility.StrToInt(Request.Form["clsid"], 0)
                    , cls_Utility.checkString(Request.Form["clsname"]));

                if (lInt == -3)
                {
                    ShowError("请输入分类名称！");
                    break;
                }
                if (lInt == -2)
                {
                    ShowError("分类名称已经存在，请重新输入！");
                    break;
                }
                if (lInt > 0)
                {
                    ShowError("恭喜您，分类信息修改成功！");
                }
                else
                {
                    ShowError("修改失败，请检查输入是否正确！");
                }
                break;

            // 删除一个标签
            case "del":
                lInt = link.DeleteLinkClass(cls_Utility.StrToInt(Request.QueryString["clsid"], 0));

                if (lInt == -3)
                {
                    ShowError("请选择要删除的分类！");
                    break;
                }
                if (lInt > 0)
                {
                    ShowError("恭喜您，分类信息删除成功！");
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
    /// Emits a single script block with one setClassRow call per class. For example, class 3 named
    /// News gives setClassRow(3, 'News');.
    /// </summary>
    private string getClassLoopList()
    {
        List<mod_LinkClass> listClass = link.getLinkClassList();
        string loopList = "<script>";
        for (int i = 0; i < listClass.Count; i++)
        {
            loopList += String.Format("setClassRow({0}, '{1}');", listClass[i].iClassID, listClass[i].sClassName);
        }
        loopList += "</script>";
        return loopList;
    }

    /// <summary>
    /// Also used for success messages; it only writes an alert script into the response.
    /// </summary>
    private void ShowError(string errString)
    {
        Response.Write("<script>alert('" + errString + "');</script>");
    }
}
