/*
 * xUnit tests that exercise the whole site through Browser: the home page, link applications,
 * sign-in, settings, categories, link administration and password change. The tests share one
 * database, so each first sets what it depends on, for example saving settings with its own PR and
 * Alexa limits. Admin work goes through a Browser that has signed in. New Browser objects act as
 * anonymous visitors with no session.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// 每个功能一个测试，再加上功能所依赖的规则；同一个类中的测试依次运行，共用 test.sh 新建的数据库
/// </summary>
public class SiteTests
{
    /// <summary>
    /// The site must answer 302 Found with a Location ending in the page name; a relative or an
    /// absolute Location passes alike.
    /// </summary>
    static void AssertRedirect(HttpResponseMessage r, string sPage)
    {
        Assert.Equal(HttpStatusCode.Found, r.StatusCode);
        Assert.EndsWith("/" + sPage, r.Headers.Location!.ToString());
    }

    // 1 首页
    [Fact]
    public void HomePage_ShowsSettingsCategoriesAndForm()
    {
        Browser admin = Browser.SignedIn();
        // Limits of 0 and a new category with one link make the home page content known; the test
        // then checks settings text, the category count and the link.
        admin.SaveSettings(0, 0);
        int iClassID = admin.AddClass("首页分类");
        admin.SaveLink("", "首页链接", "http://www.home-page.example/", iClassID);

        string s = new Browser().Get("AutoLink.aspx");
        Assert.Contains("<title>测试站点</title>", s);
        Assert.Contains("content=\"测试,链接\"", s);
        Assert.Contains(".test-css { color: red; }", s);
        Assert.Contains("<li>测试说明", s);
        Assert.Contains("测试公告", s);
        Assert.Contains("test@link-exchange.example", s);
        Assert.Contains("<a href=\"http://www.link-exchange.example/\">测试站点</a>", s);
        Assert.Contains("最新加入的朋友", s);
        // The number in full-width parentheses is how many links the category holds, here the one
        // just saved.
        Assert.Contains("首页分类（1）", s);
        Assert.Contains("<a href=\"http://www.home-page.example/\" target=\"_blank\" title=\"\">首页链接</a>", s);
        Assert.Contains("<option value=\"1\">综合网站</option>", s);
        Assert.Contains("action=\"PostLink.aspx\"", s);
    }

    // 2 申请链接
    [Fact]
    public void Apply_AcceptedLinkShowsOnHomePage()
    {
        Browser.SignedIn().SaveSettings(3, 50000);
        string s = new Browser().Apply("好站", "http://www.good.example/", "http://www.good.example/");
        Assert.Contains("成功了", s);
        Assert.Contains("<li>贵站已经成功加入我站链接！", s);
        Assert.Contains(">好站</a>", new Browser().Get("AutoLink.aspx"));
        // Sending the domain again with the scheme in capitals must still be refused as a
        // duplicate.
        Assert.Contains("该域名已经存在，请不要重复提交！", new Browser().Apply("好站", "HTTP://www.good.example/", "http://www.good.example/"));
    }

    /// <summary>
    /// Each row is one refusal. Empty fields list every missing field in one message. The next
    /// row's target page is on another domain, and the one after has no link back. The last two
    /// fall below the PR or Alexa limit.
    /// </summary>
    [Theory]
    [InlineData("", "", "", "<li>请先输入贵站的名称！<li>请先输入贵站的网址！<li>请先输入链接我站的页面！")]
    [InlineData("别站", "http://www.good.example/", "http://www.other.example/", "申请域名和链接我站的域名不一致，请重新输入！")]
    [InlineData("无链接", "http://www.nolink.example/", "http://www.nolink.example/", "请先在贵站明显处放上本站的链接！")]
    [InlineData("低PR", "http://www.lowpr.example/", "http://www.lowpr.example/", "贵站页面PR值没有达到我站要求，加油吧！")]
    [InlineData("低排名", "http://www.lowalexa.example/", "http://www.lowalexa.example/", "贵站页面ALEXA排名值没有达到我站要求，加油吧！")]
    public void Apply_RefusedWithMessage(string sName, string sURL, string sTarget, string sMessage)
    {
        // The limits are set again for every row because other tests change them.
        Browser.SignedIn().SaveSettings(3, 50000);
        string s = new Browser().Apply(sName, sURL, sTarget);
        Assert.Contains("出错了", s);
        Assert.Contains(sMessage, s);
    }

    [Fact]
    public void Apply_KnownDomainRefused()
    {
        Browser admin = Browser.SignedIn();
        admin.SaveSettings(3, 50000);
        // Admin additions and visitor applications check against the same domains, so the known
        // domain is refused by both afterwards.
        Assert.Contains("贵站已经成功加入我站链接！", admin.SaveLink("", "已有", "http://www.known.example/", 1));
        Assert.Contains("该域名已经存在，请不要重复提交！", new Browser().Apply("再来", "http://www.known.example/", "http://www.known.example/"));
        Assert.Contains("该域名已经存在，请不要重复提交！", admin.SaveLink("", "再来", "http://www.known.example/", 1));
    }

    // 3 登录
    [Fact]
    public void SignIn_OpensAdminPages_WrongPasswordGoesBack()
    {
        Browser b = new Browser();
        // Without a session, admin.aspx shows the sign-in form. A wrong password redirects back to
        // it, and so does an admin page. The right password redirects to admin.html.
        Assert.Contains("admin.aspx?action=login", b.Get("admin.aspx"));
        AssertRedirect(b.SignIn("wrong"), "admin.aspx");
        AssertRedirect(b.Send("LinkAdminClass.aspx"), "admin.aspx");
        AssertRedirect(b.SignIn(), "admin.html");
        Assert.Contains("LinkAdminList.aspx", b.Get("admin.html"));
        // Category 1 is expected to be 综合网站 in the new database.
        Assert.Contains("setClassRow(1, '综合网站')", b.Get("LinkAdminClass.aspx"));
    }

    [Fact]
    public void AdminPages_WithoutSessionGoToSignIn()
    {
        // Each page gets a new Browser, so no session cookie is sent.
        foreach (string sPage in new string[] { "LinkAdminConfig.aspx", "LinkAdminClass.aspx", "LinkAdminList.aspx", "LinkAdminModify.aspx" })
            AssertRedirect(new Browser().Send(sPage), "admin.aspx");
    }

    // 4 系统设置
    [Fact]
    public void Settings_SavedShownAndCssWritten()
    {
        Browser b = Browser.SignedIn();
        Assert.Contains("恭喜您，设置已经更新成功！", b.SaveSettings(7, 1234));
        string s = b.Get("LinkAdminConfig.aspx");
        Assert.Contains("name=\"pr\" value=\"7\"", s);
        Assert.Contains("name=\"alexa\" value=\"1234\"", s);
        Assert.Contains("name=\"pm\" value=\"测试公告\"", s);
        Assert.Contains("http://www.no-such-code.example\r\nhttp://www.link-exchange.example</textarea>", s);
        // Saving settings must also write the CSS text into css.css, which is read back here.
        Assert.Contains(".test-css { color: red; }", b.Get("css.css"));
    }

    // 5 分类管理
    [Fact]
    public void Categories_AddRenameDelete()
    {
        Browser b = Browser.SignedIn();
        string sID = b.AddClass("测试分类").ToString();
        Assert.Contains("恭喜您，分类信息修改成功！", b.Post("LinkAdminClass.aspx", "action", "mod", "clsid", sID, "clsname", "改名分类"));
        Assert.Contains("setClassRow(" + sID + ", '改名分类')", b.Get("LinkAdminClass.aspx"));
        // Deletion is a plain GET with action=del and the category id.
        Assert.Contains("恭喜您，分类信息删除成功！", b.Get("LinkAdminClass.aspx?action=del&clsid=" + sID));
        Assert.DoesNotContain("setClassRow(" + sID + ",", b.Get("LinkAdminClass.aspx"));
    }

    [Fact]
    public void Categories_EmptyOrTakenNameRefused()
    {
        Browser b = Browser.SignedIn();
        // A name made only of a space must be refused as empty, not saved.
        Assert.Contains("请输入分类名称！", b.Post("LinkAdminClass.aspx", "action", "add", "clsname", " "));
        Assert.Contains("分类名称已经存在，请重新输入！", b.Post("LinkAdminClass.aspx", "action", "add", "clsname", "综合网站"));
        // Renaming category 2 to the name of category 1 is refused, and category 2 keeps its old
        // name 技术网站.
        Assert.Contains("分类名称已经存在，请重新输入！", b.Post("LinkAdminClass.aspx", "action", "mod", "clsid", "2", "clsname", "综合网站"));
        Assert.Contains("setClassRow(2, '技术网站')", b.Get("LinkAdminClass.aspx"));
    }

    // 6 链接管理
    [Fact]
    public void Links_AddLoadSaveDelete()
    {
        Browser b = Browser.SignedIn();
        Assert.Contains("贵站已经成功加入我站链接！", b.SaveLink("", "后台链接", "http://www.admin-added.example/", 2));
        // The new link's id is read from its setDataRow call and then used to open, save and
        // delete the same row.
        string sID = Regex.Match(b.Get("LinkAdminList.aspx"), @"setDataRow\((\d+), '后台链接'").Groups[1].Value;
        string s = b.Get("LinkAdminList.aspx?action=mod&lid=" + sID);
        Assert.Contains("name=\"lnkname\" value=\"后台链接\"", s);
        Assert.Contains("action=save&lid=" + sID, s);
        Assert.Contains("恭喜您，链接信息修改成功！", b.SaveLink(sID, "改过的链接", "http://www.admin-added.example/", 3));
        Assert.Contains("setDataRow(" + sID + ", '改过的链接'", b.Get("LinkAdminList.aspx"));
        Assert.Contains("恭喜您，链接信息删除成功！", b.Get("LinkAdminList.aspx?action=del&lid=" + sID));
        Assert.DoesNotContain("setDataRow(" + sID + ",", b.Get("LinkAdminList.aspx"));
    }

    [Fact]
    public void Links_SecureAddressKeptAsGiven()
    {
        Browser b = Browser.SignedIn();
        Assert.Contains("贵站已经成功加入我站链接！", b.SaveLink("", "安全一", "https://www.secure-one.example/", 1));
        Assert.Contains("贵站已经成功加入我站链接！", b.SaveLink("", "安全二", "https://www.secure-two.example/", 1));
        string sID = Regex.Match(b.Get("LinkAdminList.aspx"), @"setDataRow\((\d+), '安全二'").Groups[1].Value;
        b.SaveLink(sID, "安全二", "HTTPS://www.secure-two.example/", 1);
        Assert.Contains("name=\"lnkurl\" value=\"HTTPS://www.secure-two.example/\"", b.Get("LinkAdminList.aspx?action=mod&lid=" + sID));
    }

    [Fact]
    public void Links_PageTwoAndCategoryFilter()
    {
        Browser b = Browser.SignedIn();
        int iClassID = b.AddClass("分页分类");
        // 25 links in a new category make two pages at 20 per page.
        for (int i = 1; i <= 25; i++) b.SaveLink("", "页" + i, "http://www.page" + i + ".example/", iClassID);

        // The category filter is posted as clsname and carries the category id.
        string s = b.Post("LinkAdminList.aspx", "clsname", iClassID.ToString());
        Assert.Contains("共 25 条，每页 20 条，第 1 / 2 页", s);
        // The list is newest first: page 1 holds 页25 down to 页6, and page 2 the remaining 页5 to
        // 页1.
        Assert.Equal(Enumerable.Range(6, 20).Reverse().Select(i => "页" + i), Browser.LinkNames(s));
        s = b.Post("LinkAdminList.aspx?page=2", "clsname", iClassID.ToString());
        Assert.Equal(new[] { "页5", "页4", "页3", "页2", "页1" }, Browser.LinkNames(s));
    }

    // 7 修改密码
    [Fact]
    public void Password_ChangedThenSignInWithNew()
    {
        Browser b = Browser.SignedIn();
        Assert.Contains("恭喜您，密码已经修改成功！", b.Post("LinkAdminModify.aspx", "action", "save", "oldpw", "admin", "newpw", "secret"));
        // The finally block puts the password back to admin even if an assert fails, so later
        // tests can still sign in with the default.
        try
        {
            AssertRedirect(new Browser().SignIn("admin"), "admin.aspx");
            AssertRedirect(new Browser().SignIn("secret"), "admin.html");
        }
        finally
        {
            b.Post("LinkAdminModify.aspx", "action", "save", "oldpw", "secret", "newpw", "admin");
        }
    }

    [Fact]
    public void Password_WrongOldRefused()
    {
        Browser b = Browser.SignedIn();
        Assert.Contains("老密码不正确，请重新输入！", b.Post("LinkAdminModify.aspx", "action", "save", "oldpw", "wrong", "newpw", "other"));
        // After the refused change, the old password admin must still sign in.
        AssertRedirect(new Browser().SignIn("admin"), "admin.html");
    }
}
