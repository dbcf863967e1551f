/*
 * Test client that drives the running site over HTTP. Each instance has its own HttpClient and
 * cookie store, so each Browser is a separate visitor session. Redirects come back as responses
 * instead of being followed, so tests can check where they point. Send builds a GET, or a form
 * POST when field pairs are given. The other helpers post the site's forms with fixed field values
 * and read ids and names out of the script calls in the admin pages.
 */
using System.Net;
using System.Text.RegularExpressions;

/// <summary>
/// 像浏览器一样通过 HTTP 访问 test.sh 启动的站点，保留 Cookie，不跟随重定向
/// </summary>
public class Browser
{
    /// <summary>
    /// SITE_URL overrides the address; request paths are resolved relative to it, so a base below
    /// the root keeps its folder only if it ends with a slash.
    /// </summary>
    static readonly string sSiteURL = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8090/";

    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
    {
        BaseAddress = new Uri(sSiteURL)
    };

    // form 是 名称, 值, 名称, 值 ...；没有时为 GET
    public HttpResponseMessage Send(string sPath, params string[] form)
    {
        HttpRequestMessage req = new HttpRequestMessage(form.Length == 0 ? HttpMethod.Get : HttpMethod.Post, sPath);
        if (form.Length > 0)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            // Arguments pair up as name and value; an odd name at the end has no value and is
            // dropped.
            for (int i = 0; i + 1 < form.Length; i += 2) pairs.Add(new KeyValuePair<string, string>(form[i], form[i + 1]));
            req.Content = new FormUrlEncodedContent(pairs);
        }
        return client.Send(req);
    }

    public string Get(string sPath)
    {
        // This blocks until the body arrives and never checks the status code, so error pages and
        // redirects come back as text too.
        return Send(sPath).Content.ReadAsStringAsync().Result;
    }

    public string Post(string sPath, params string[] form)
    {
        return Send(sPath, form).Content.ReadAsStringAsync().Result;
    }

    public HttpResponseMessage SignIn(string sPass = "admin")
    {
        return Send("admin.aspx?action=login", "uname", "admin", "upass", sPass);
    }

    public static Browser SignedIn()
    {
        Browser b = new Browser();
        b.SignIn();
        return b;
    }

    // 保存系统设置，PR值和ALEXA排名由测试指定
    public string SaveSettings(int iPR, int iAlexa)
    {
        return Post("LinkAdminConfig.aspx", "action", "save", "title", "测试站点", "meta", "测试,链接", "pm", "测试公告",
            "email", "test@link-exchange.example", "alexa", iAlexa.ToString(), "pr", iPR.ToString(), "desc", "测试说明",
            "txtcode", "<a href=\"http://www.link-exchange.example/\">测试站点</a>", "imgcode", "<img src=\"logo.gif\">",
            "verifycode", "http://www.no-such-code.example\r\nhttp://www.link-exchange.example", "css", ".test-css { color: red; }");
    }

    public string Apply(string sName, string sURL, string sTarget)
    {
        return Post("PostLink.aspx", "lnkname", sName, "lnkurl", sURL, "lnklogo", "", "lnktype", "0", "lnkclass", "1",
            "lnkdesc", "", "lnktarget", sTarget);
    }

    // 后台增加（sLinkID 为空）或保存一条链接
    public string SaveLink(string sLinkID, string sName, string sURL, int iClassID)
    {
        // An empty id posts to action=add, and any other id to action=save with lid; the page that
        // must link back is set to the link's own URL.
        return Post(sLinkID == "" ? "LinkAdminList.aspx?action=add" : "LinkAdminList.aspx?action=save&lid=" + sLinkID,
            "lnkname", sName, "lnkurl", sURL, "lnklogo", "", "lnktype", "0", "lnkclass", iClassID.ToString(),
            "lnkdesc", "", "lnktarget", sURL, "lnkcommend", "0");
    }

    public int AddClass(string sName)
    {
        Post("LinkAdminClass.aspx", "action", "add", "clsname", sName);
        // The new category's id is read from the setClassRow(id, 'name') call in the listing; if
        // the name is not listed, the empty group makes int.Parse throw.
        return int.Parse(Regex.Match(Get("LinkAdminClass.aspx"), @"setClassRow\((\d+), '" + sName + @"'\)").Groups[1].Value);
    }

    // 链接列表页中的链接名称
    public static List<string> LinkNames(string sPage)
    {
        return Regex.Matches(sPage, @"setDataRow\(\d+, '([^']*)'").Select(m => m.Groups[1].Value).ToList();
    }
}
