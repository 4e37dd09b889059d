/*
 * Signs a user in to the blog service's web site and downloads its pages with that session's
 * cookies. The site is the one Blox.ServiceUrl names, or the service's own host.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Ixraro;

namespace BloxResMan
{
    public class BloxResourceManager
    {
        private string BlogId;
        private string User;
        private string Password;
        private CookieContainer Cookies = new CookieContainer();

        public BloxResourceManager(string blogId, string user, string password)
        {
            BlogId = blogId;
            User = user;
            Password = password;
        }

        private string SiteUrl
        {
            get
            {
                if (String.IsNullOrEmpty(Blox.ServiceUrl))
                    return "https://" + Ixraro.Properties.Resources.msgBloxServername;
                return Blox.ServiceUrl.TrimEnd('/');
            }
        }

        /// <summary>
        /// Posts the login form; a refused login throws the WebException of the answer.
        /// </summary>
        public void Login()
        {
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(SiteUrl + "/login");
            httpReq.Method = "POST";
            httpReq.Timeout = 10000;
            httpReq.UserAgent = "Ixraro";
            httpReq.ContentType = "application/x-www-form-urlencoded";
            httpReq.CookieContainer = Cookies;

            byte[] form = Encoding.UTF8.GetBytes("login=" + Uri.EscapeDataString(User) +
                "&password=" + Uri.EscapeDataString(Password) + "&blog=" + Uri.EscapeDataString(BlogId));
            using (Stream reqStream = httpReq.GetRequestStream())
                reqStream.Write(form, 0, form.Length);

            httpReq.GetResponse().Close();
        }

        public string GetPage(string url)
        {
            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(url);
            httpReq.Timeout = 10000;
            httpReq.UserAgent = "Ixraro";
            httpReq.CookieContainer = Cookies;

            using (HttpWebResponse webRes = (HttpWebResponse)httpReq.GetResponse())
            {
                Encoding ec = String.IsNullOrEmpty(webRes.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(webRes.CharacterSet);
                using (StreamReader sr = new StreamReader(webRes.GetResponseStream(), ec))
                    return sr.ReadToEnd();
            }
        }
    }
}
