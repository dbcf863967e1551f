/*
 * Helpers on the AutoLink page that turn user text and addresses into HTML-encoded strings,
 * decoding first so input that is already encoded is not encoded twice.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class AutoLink : System.Web.UI.Page
{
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
}
