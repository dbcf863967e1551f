// 替身：申请站点的页面、rankwhere.com 的 PR 页面和 www.alexa.com 的排名页面在这里都不可用，由它代替。
// 它是 127.0.0.1 上的 HTTP 代理（端口默认 8081），start.sh 用 http_proxy 让 Mono 服务器的请求都经过它。
// 用法：mono WebStandIn.exe <目录> [端口]
// <目录>/ranks.txt 每行一个 "域名 PR值 ALEXA排名"；其他主机的页面是 <目录>/<主机>/<路径>。
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class WebStandIn
{
    const string ALEXA_DATA = "<!--Did you know? Alexa offers this data programmatically.  Visit http://aws.amazon.com/awis for more information about the Alexa Web Information Service.-->";

    static string sFolder;

    public static void Main(string[] args)
    {
        sFolder = Path.GetFullPath(args[0]);
        int iPort = args.Length > 1 ? Convert.ToInt32(args[1]) : 8081;
        TcpListener listener = new TcpListener(IPAddress.Loopback, iPort);
        listener.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            ThreadPool.QueueUserWorkItem(delegate { Answer(client); });
        }
    }

    // 回答一个代理请求，请求行的第二项是完整的 URL
    static void Answer(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            // Unlike a usual web server, it reads only the request line and skips the headers,
            // ignores the method, and never reads a request body, so every request is answered as
            // if it were a GET.
            string sLine = reader.ReadLine();
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            Uri url = new Uri(sLine.Split(' ')[1]);

            string sStatus = "200 OK";
            byte[] body;
            if (url.Host == "rankwhere.com")
            {
                string sTarget = getQuery(url, "url");
                body = Encoding.UTF8.GetBytes(string.Format("<p><a href=\"{0}\">{0}</a> has Google PageRank {1} out of 10</p>",
                    sTarget, Math.Max(getRank(getDomain(sTarget), 1), 0)));
            }
            else if (url.Host == "www.alexa.com")
            {
                int iRank = getRank(getDomain(getQuery(url, "url")), 2);
                string sData = "";
                if (iRank >= 0)
                {
                    // 每一位数字放在一个标签里
                    foreach (char c in iRank.ToString()) sData += "<i>" + c + "</i>";
                    sData = ALEXA_DATA + sData;
                }
                body = Encoding.UTF8.GetBytes("<p>Traffic Rank: <span>" + sData + "</span></p>");
            }
            else
            {
                string sPath = Uri.UnescapeDataString(url.AbsolutePath).TrimStart('/');
                string sFile = Path.Combine(Path.Combine(sFolder, url.Host), sPath == "" ? "index.html" : sPath);
                if (File.Exists(sFile))
                {
                    body = File.ReadAllBytes(sFile);
                }
                else
                {
                    sStatus = "404 Not Found";
                    body = Encoding.UTF8.GetBytes("Not Found");
                }
            }

            // Unlike a usual web server, it labels every answer text/html in UTF-8, whatever the
            // file holds, and closes the connection after each one.
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + sStatus + "\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: "
                + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            // 像网上较慢的服务器那样，页面的第一行先到，其余的稍后才到
            int iFirst = Array.IndexOf(body, (byte)'\n') + 1;
            stream.Write(body, 0, iFirst);
            if (iFirst > 0 && iFirst < body.Length) Thread.Sleep(100);
            stream.Write(body, iFirst, body.Length - iFirst);
        }
    }

    // 取查询串中的参数
    static string getQuery(Uri url, string sName)
    {
        foreach (string s in url.Query.TrimStart('?').Split('&'))
        {
            if (s.StartsWith(sName + "=")) return Uri.UnescapeDataString(s.Substring(sName.Length + 1).Replace('+', ' '));
        }
        return "";
    }

    // 从URL中获取域名
    static string getDomain(string sURL)
    {
        int pos = sURL.IndexOf("://");
        if (pos >= 0) sURL = sURL.Substring(pos + 3);
        return sURL.Split('/')[0];
    }

    // 从 ranks.txt 取域名的排名，iColumn 为 1 是PR值，2 是ALEXA排名；没有时为 -1
    static int getRank(string sDomain, int iColumn)
    {
        string sFile = Path.Combine(sFolder, "ranks.txt");
        if (!File.Exists(sFile)) return -1;
        foreach (string sLine in File.ReadAllLines(sFile))
        {
            string[] v = sLine.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (v.Length > iColumn && string.Equals(v[0], sDomain, StringComparison.OrdinalIgnoreCase)) return Convert.ToInt32(v[iColumn]);
        }
        return -1;
    }
}
