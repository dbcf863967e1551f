-- 数据库结构和初始数据，start.sh 用 sqlite3 生成 link.db
CREATE TABLE lnk_config (
    [id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [title] TEXT, [meta] TEXT, [desc] TEXT,
    [pr] INTEGER DEFAULT 0, [alexa] INTEGER DEFAULT 0,
    [txtcode] TEXT, [imgcode] TEXT, [verifycode] TEXT,
    [pm] TEXT, [email] TEXT, [css] TEXT
);

CREATE TABLE lnk_class (
    [id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [desc] TEXT
);

CREATE TABLE lnk_data (
    [id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [name] TEXT, [domain] TEXT, [url] TEXT, [logo] TEXT,
    [type] INTEGER DEFAULT 0, [classid] INTEGER DEFAULT 0,
    [desc] TEXT, [target] TEXT,
    [date] DATETIME DEFAULT CURRENT_TIMESTAMP,
    [commend] INTEGER DEFAULT 0
);

CREATE TABLE lnk_user (
    [id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [username] TEXT, [userpass] TEXT
);

INSERT INTO lnk_config([id], [title], [meta], [desc], [pr], [alexa], [txtcode], [imgcode], [verifycode], [pm], [email], [css])
VALUES(1, '自助友情链接', '友情链接,自助链接', '申请前请先在贵站放上本站的链接' || char(13, 10) || '贵站首页的PR值不低于{$PageRank}', 0, 0,
    '<a href="http://www.link-exchange.example/" target="_blank">自助友情链接</a>',
    '<a href="http://www.link-exchange.example/" target="_blank"><img src="http://www.link-exchange.example/logo.gif" width="88" height="31" border="0" /></a>',
    'http://www.link-exchange.example',
    '欢迎交换友情链接', 'admin@link-exchange.example',
    'body { font-size: 12px; } .td { background: #999999; } .td01 { background: #ffffff; } .td02 { background: #eeeeee; font-weight: bold; }');

INSERT INTO lnk_class([desc]) VALUES('综合网站');
INSERT INTO lnk_class([desc]) VALUES('技术网站');
INSERT INTO lnk_class([desc]) VALUES('娱乐休闲');

INSERT INTO lnk_user([username], [userpass]) VALUES('admin', '5AA0B0C2A2EB1C1730726C2CEBD65790');
