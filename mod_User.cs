/*
 * Holds a user's id, name and password as plain public fields with no behaviour of their own.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// 用户类
/// </summary>
public class mod_User
{
	public int iUserID;
    public string sUserName;
	public string sUserPass;

    public mod_User()
	{
	}
}
