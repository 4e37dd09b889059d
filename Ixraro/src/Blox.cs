/*
 * Links a local blog store to a remote blog service over XML-RPC. The constructor merges the
 * server's blog list with the one in the local database. ReadBlogs and OpenBlogFromWeb copy posts,
 * images and the front-page stylesheet into an offline folder for each user and blog, rewriting
 * their links to file URIs under OfflinePath. PublishUpdate sends a post back and uses
 * ProcessPhoto to turn those file URIs into blog URLs again, uploading resized images on the way.
 * Slow server and database calls run on a worker thread while the UI thread pumps messages every
 * 100 ms, so each call returns only when its work is done; results pass back through shared
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Collections;
using CookComputing.XmlRpc;
using System.Drawing.Imaging;
using System.Drawing;

namespace Ixraro
{
    public class Blox
    {
        /// <summary>
        /// The wininet function used by IsConnectedToInternet; the connection flags it writes out
        /// are ignored there.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// The service's address from the IXRARO_SERVICE_URL setting (e.g. http://127.0.0.1:8765); when
        /// it is not given, the addresses in IBlox and msgBloxServername are used.
        /// </summary>
        public static string ServiceUrl = Environment.GetEnvironmentVariable("IXRARO_SERVICE_URL");

        /// <summary>
        /// File URI of OfflinePath, set in the constructor; RefreshBlogFiles appends the blog name
        /// to it as the base link of the RSS file.
        /// </summary>
        public Uri OfflineUrl = null;

        /// <summary>
        /// The XML-RPC proxy built in the constructor, which every server call in this class goes
        /// through; it points at ServiceUrl plus /xmlrpc when that setting is present.
        /// </summary>
        private IBlox BloxInterface = null;

        public IxraroBase Base = null;

        /// <summary>
        /// Filled in the constructor, first from the database when AutoRefresh is false and then
        /// with server blogs whose ids are not in it yet; ReadBlogs walks it.
        /// </summary>
        public LinkedList<BlogInfo> UserBlogs = null;

        /// <summary>
        /// Controls owned by the calling form: methods switch the bar to marquee while busy and
        /// back to blocks with the idle text when done, calling Application.DoEvents so each change
        /// shows at once.
        /// </summary>
        private ToolStripStatusLabel StatusLabel=null;
        private ToolStripProgressBar StatusProgres=null;

        /// <summary>
        /// Background downloader shared by CacheImages and the stylesheet step; OpenBlogFromWeb
        /// polls IsReady so that all queued files finish before it saves the blog.
        /// </summary>
        private WebFileDownloader Downloader = new WebFileDownloader();

        /// <summary>
        /// Written by GetPostsThread and read by OpenBlogFromWeb once the worker has ended; the two
        /// arrays are paired by index, element x of each describing the same post.
        /// </summary>
        BloxMetaweblogPost[] MetaweblogPosts;
        BloxBloggerPost[] BloggerPosts;
        /// <summary>
        /// Hands the post count to a worker thread, because Thread.Start takes only one object and
        /// that slot carries the blog.
        /// </summary>
        int ItemCount = 0;

        /// <summary>
        /// Set by ReadBlogs; while true, OpenBlogFromWeb skips the front page and stylesheet step
        /// for any blog that already has a CSS path.
        /// </summary>
        bool QuickRefresh = true;

        /// <summary>
        /// Constructor credentials, used for the blog list and by GetPostsThread; the other server
        /// calls take User and Password from the BlogInfo they are given.
        /// </summary>
        private string Username;
        private string Password;
        /// <summary>
        /// BasePath is the database file, TempPath holds resized images until they are uploaded,
        /// and OfflinePath is the root of this user's offline blog copies.
        /// </summary>
        public string BasePath;
        public string TempPath;
        public string OfflinePath;
        string LocalAppPath = null;

        /// <summary>
        /// Creates the temp and offline folders and the database under localAppPath, then builds
        /// UserBlogs. When AutoRefresh is false the stored blogs are loaded first, so a blog the
        /// server also lists is not added twice.
        /// </summary>
        public Blox(string username, string password, bool AutoRefresh, string localAppPath, ToolStripStatusLabel statusLabel, ToolStripProgressBar statusProgres)
        {
            StatusLabel = statusLabel;
            StatusProgres = statusProgres;
            LocalAppPath = localAppPath;
            Username = username;
            Password = password; 
            BloxInterface = XmlRpcProxyGen.Create<IBlox>();
            if (!String.IsNullOrEmpty(ServiceUrl))
                BloxInterface.Url = ServiceUrl.TrimEnd('/') + "/xmlrpc";
            UserBlogs = new LinkedList<BlogInfo>();

            TempPath = Path.Combine(LocalAppPath, "temp");
            if (!Directory.Exists(TempPath))
                Directory.CreateDirectory(TempPath);

            OfflinePath = LocalAppPath + "\\offline\\"+username;
            if (!Directory.Exists(OfflinePath))
                Directory.CreateDirectory(OfflinePath);
            OfflineUrl = new Uri(OfflinePath);

            BasePath = Path.Combine(LocalAppPath, "IxraroBase.fdb");
            // The database object is built before the file check, and CreateDatabase runs only
            // when the file is absent, as on a first start.
            Base = new IxraroBase(BasePath);

            if(!File.Exists(BasePath))
            {
                Base.CreateDatabase();
            }


            if (!AutoRefresh)
            {
                Base.ReadUserBlogs(username, ref UserBlogs);
            }

            // Any failure of the server call, for example with no connection, is swallowed, so the
            // object is still built from the stored blogs alone.
            try
            {
                BloxBlogInfo[] blistresult = BloxInterface.GetUsersBlogs("Ixraro", Username, Password);

                foreach (BloxBlogInfo bib in blistresult)
                {
                    // Linear search by blog id: a server blog whose id is already in UserBlogs is
                    // skipped, whatever its name.
                    bool blognew = true;
                    foreach (BlogInfo bi in UserBlogs)
                    {
                        if (bib.blogid == bi.Id)
                        {
                            blognew = false;
                            break;
                        }
                    }

                    if (blognew)
                    {
                        BlogInfo bi = new BlogInfo();

                        bi.Id = bib.blogid;
                        // A blog the local database already holds keeps its saved settings.
                        bool stored = Base.ReadBlog(ref bi);
                        // Server name and URL replace stored values and CSS is cleared here;
                        // ReadBlogs later copies the stored CSS path back when the database holds
                        // the blog.
                        bi.Name = bib.blogName;
                        bi.Url = bib.url;
                        bi.CSS = "";
                        bi.User = username;
                        bi.Password = password;

                        UserBlogs.AddLast(bi);

                        // Only a blog the database did not hold is written now; a stored one keeps
                        // its database row as it was.
                        if (!stored)
                            Base.InsertUpdateBlog(bi);
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// A blog counts as present when the database holds at least one post for it, so a stored
        /// blog with no posts gives false.
        /// </summary>
        public bool BlogExists(BlogInfo b)
        {
            return Base.GetBlogItemCount(b.Id) != 0;
        }

        public void InsertUpdatePost(BlogInfo b, ref BlogItem i)
        {
            Base.InsertUpdatePost(ref i, b.Id);
        }

        public void InsertUpdateBlog(BlogInfo P)
        {
            Base.InsertUpdateBlog(P);
        }

        /// <summary>
        /// The server copy is deleted only for a post that has a server id and only after the user
        /// confirms, with No as the default button; the local row is deleted in every case.
        /// </summary>
        public void DeletePostComplete(BlogInfo b, BlogItem i)
        {
            if (i.Id!="")
                if (MessageBox.Show(Ixraro.Properties.Resources.msgDeleteFromBlogWarning, Ixraro.Properties.Resources.msgCaution, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    DeletePost(b, i);

            Base.DeletePost(i);
        }

        /// <summary>
        /// Shows an error dialog and returns null when the call fails, so callers need to handle
        /// null.
        /// </summary>
        public BloxCategory[] GetCategories(BlogInfo b)
        {
            try
            {
                return BloxInterface.GetCategories(b.Id, b.User, b.Password);
            }
            catch (Exception)
            {
                MessageBox.Show(Ixraro.Properties.Resources.msgCannotLoadCategories, Ixraro.Properties.Resources.msgError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// For each blog: makes its offline folders, reloads stored settings, refreshes posts from
        /// the server when needed and finally reloads the post list from the database.
        /// </summary>
        public void ReadBlogs(int itemCount, bool quickRefresh, bool AutoRefresh, bool RefreshPictures)
        {
            StatusProgres.Style = ProgressBarStyle.Marquee;
            StatusLabel.Text = Ixraro.Properties.Resources.msgOpeningBlogs;
            Application.DoEvents();

            foreach (BlogInfo bi in UserBlogs)
            {
                // The blog folder and its resource folder, where CacheImages stores downloaded
                // images.
                if (!Directory.Exists(OfflinePath + "\\" + bi.Name))
                    Directory.CreateDirectory(OfflinePath + "\\" + bi.Name);

                if (!Directory.Exists(OfflinePath + "\\" + bi.Name + "\\resource"))
                    Directory.CreateDirectory(OfflinePath + "\\" + bi.Name + "\\resource");

                QuickRefresh = quickRefresh;
                bi.ClearItems();

                // A fresh object lets ReadBlog fill in only the stored settings without touching
                // the server name and URL already in bi.
                BlogInfo BI = new BlogInfo();
                BI.Id = bi.Id;
                BI.User = bi.User;

                Application.DoEvents();

                // A known blog is refreshed from the server only when AutoRefresh is set, and then
                // limited to itemCount posts; an unknown blog always gets a full pull of up to
                // 1000 posts.
                if (Base.ReadBlog(ref BI))
                {
                    bi.CSS = BI.CSS;
                    bi.Categories = BI.Categories;
                    bi.AutoUpload = BI.AutoUpload;
                    bi.GenerateRSS = BI.GenerateRSS;
                    bi.GenerateToc = BI.GenerateToc;
                    bi.RSScount = BI.RSScount;
                    bi.TocByCategory = BI.TocByCategory;
                    bi.RSSBlogTitle = BI.RSSBlogTitle;
                    bi.RSSBlogDescription = BI.RSSBlogDescription;
                    bi.RSSCopyright = BI.RSSCopyright;
                    bi.RSSEmail = BI.RSSEmail;

                    if (AutoRefresh)
                        OpenBlogFromWeb(bi, itemCount, RefreshPictures);
                }
                else
                {
                    OpenBlogFromWeb(bi, 1000, RefreshPictures);
                }
                // Runs in every case, so the list shows the stored posts, including those
                // OpenBlogFromWeb has just written.
                OpenBlogFromBase(bi, 1000);
            }

            StatusLabel.Text = Ixraro.Properties.Resources.msgIdle;
            StatusProgres.Style = ProgressBarStyle.Blocks;
        }

        /// <summary>
        /// Runs Base.ReadItems on a worker thread and pumps UI messages every 100 ms until it ends;
        /// the caller blocks, but the window keeps repainting meanwhile.
        /// </summary>
        public void OpenBlogFromBase(BlogInfo CurrentBlog, int itemCount)
        {
            Thread OpenBlogBaseThread = new Thread(OpenBlogFromBaseThread);
            ItemCount = itemCount;
            OpenBlogBaseThread.Start(CurrentBlog);

            while (OpenBlogBaseThread.IsAlive)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
        }

        private void OpenBlogFromBaseThread(object CurrentBlog)
        {
            Base.ReadItems((BlogInfo)CurrentBlog, ItemCount);
        }

        /// <summary>
        /// Downloads Url to DestPath with a 10 second timeout, asking Retry or Cancel on most
        /// errors; DestPath is passed by ref because a rejected file name is changed here.
        /// </summary>
        private void CacheFile(string Url, ref string DestPath, bool ForceRefresh)
        {
            bool retry = false;

            // Without ForceRefresh an existing file is kept as it is and nothing is fetched.
            if (!ForceRefresh)
                if (File.Exists(DestPath))
                    return;

            Directory.CreateDirectory(Path.GetDirectoryName(DestPath));
            do
            {
                Stream remoteStream = null;
                Stream localStream = null;
                HttpWebRequest httpReq = null;
                HttpWebResponse webRes = null;
                try
                {
                    int rByte;
                    StatusLabel.Text = Ixraro.Properties.Resources.msgDownloadingFile+": "+Url;
                    Application.DoEvents();
                    httpReq = (HttpWebRequest)WebRequest.Create(Url);
                    httpReq.Timeout = 10000;
                    httpReq.UserAgent = "Ixraro";
                    webRes = (HttpWebResponse)httpReq.GetResponse();
                    remoteStream = webRes.GetResponseStream();
                    localStream= File.OpenWrite(DestPath);
         
                    // Copies one byte at a time until ReadByte returns -1 at the end of the
                    // stream.
                    while ( (rByte = remoteStream.ReadByte()) != -1)
                        localStream.WriteByte((Byte)rByte);
                    retry = false;

                }
                catch (WebException we)
                {
                    // A 403 or 404 reply gives up silently and leaves no file; every other network
                    // error asks the user whether to retry.
                    if ((we.Status == WebExceptionStatus.ProtocolError) && (we.Message.Contains("(403)") || we.Message.Contains("(404)")))
                        retry = false;
                    else
                    {
                        DialogResult dr=MessageBox.Show(Ixraro.Properties.Resources.msgNetworkErrorDownloadingFile + Url + "\n-->\n" + DestPath+"\n"+we.Message, Ixraro.Properties.Resources.msgError, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        if (dr == DialogResult.Retry)
                            retry = true;
                        else
                            retry = false;
                    }
                }
                catch (ArgumentException)
                {
                    // A path the file system rejects gets a prefix and is tried again, for example
                    // C:\x\a.jpg becomes C:\x\$$$IXRARO$$$_a.jpg; NewPost and EditPost strip that
                    // prefix from descriptions before sending.
                    DestPath=Path.GetDirectoryName(DestPath)+"\\$$$IXRARO$$$_"+Path.GetFileName(DestPath);
                    retry = true;
                }
                catch (Exception ex)
                {
                    DialogResult dr = MessageBox.Show(Ixraro.Properties.Resources.msgErrorDownloadingFile + Url + "\n-->\n" + DestPath + "\n" + ex.Message, Ixraro.Properties.Resources.msgError, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.Retry)
                        retry = true;
                    else
                        retry = false;
                }
                finally
                {
                    // Closed in finally, so a failed attempt leaves no open handles or locked file
                    // behind before the next try.
                    if (webRes != null) webRes.Close();
                    if (remoteStream != null) remoteStream.Close();
                    if (localStream != null) localStream.Close();
                }
            }
            while (retry);
        }


        /// <summary>
        /// Rewrites every src in Descr that points into a server resource folder so that it names a
        /// file URI under the offline blog folder, and queues each image for download.
        /// </summary>
        private void CacheImages(BlogInfo CurrentBlog, ref string Descr, bool RefreshPictures)
        {
            // Group 1 runs from http up to and including /resource/, group 2 is the rest of the
            // path up to the closing quote.
            Regex ImgRe = new Regex("src=\"(http[^\"]*?/resource/)(.*?)\"", RegexOptions.IgnoreCase);

            Match m=null;
            bool Success=false;
            int SearchFrom = 0;
            string BlogDir = OfflinePath + "\\" + CurrentBlog.Name;
            do
            {
                Success=false;
                m = ImgRe.Match(Descr, SearchFrom);
                // Groups.Count is three for this pattern even when nothing matches; a failed match
                // leaves group 1 empty, so the Length test ends the loop.
                if (m.Groups.Count == 3)
                {
                    int Start = m.Groups[1].Index;
                    int Length = m.Groups[1].Length;

                    if (Length > 0)
                    {
                        string NewImgFile;
                        NewImgFile = OfflinePath + "/" + CurrentBlog.Name + "/resource/" + m.Groups[2].Value;

                        // A name that climbs out of the blog folder with .. is left as it is;
                        // continue goes to the while test with Success true, so the search resumes
                        // after this match.
                        if (!IsInsideFolder(BlogDir, NewImgFile))
                        {
                            SearchFrom = m.Index + m.Length;
                            Success = true;
                            continue;
                        }

                        Downloader.DownloadFile(m.Groups[1].Value + m.Groups[2].Value, NewImgFile, RefreshPictures);

                        Descr = Descr.Remove(Start, Length + m.Groups[2].Length);
                        Uri NewImgUri= new Uri(NewImgFile);
                        string newUrl = NewImgUri.ToString();
                        Descr = Descr.Insert(Start, newUrl);
                        // The search resumes after the inserted URI, which does not begin with
                        // http and so is never matched again.
                        SearchFrom = Start + newUrl.Length;
                        Success = true;
                    }
                }
            }
            while (Success);
        }

        private static bool IsInsideFolder(string baseDir, string path)
        {
            try
            {
                string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Worker body for OpenBlogFromWeb: fetches the same recent posts in both forms, with the
        /// count taken from the ItemCount field.
        /// </summary>
        private void GetPostsThread(object currentBlog)
        {
            BlogInfo CurrentBlog = (BlogInfo)currentBlog;
            bool retry = false;

            do
            {
                try
                {
                    retry = false;
                    MetaweblogPosts = BloxInterface.GetRecentPosts(CurrentBlog.Id, Username, Password, ItemCount);
                    BloggerPosts = BloxInterface.GetRecentPostsSimple("Ixraro", CurrentBlog.Id, Username, Password, ItemCount);
                }
                catch (Exception ex)
                {
                    DialogResult dr = MessageBox.Show(Ixraro.Properties.Resources.msgErrorDownloadingBlog + ex.Message, Ixraro.Properties.Resources.msgError, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.Retry)
                        retry = true;
                    else
                    {
                        // Cancelled: this blog gets no posts, not those of the blog fetched before it
                        MetaweblogPosts = new BloxMetaweblogPost[0];
                        BloggerPosts = new BloxBloggerPost[0];
                        break;
                    }
                }
            } while (retry);
        }

        /// <summary>
        /// Fetches recent posts on a worker, stores those that pass Base.IsChanged with their
        /// images cached, waits for downloads, optionally refreshes stylesheet, link flag and
        /// categories, and saves the blog; any failure offers to redo the whole blog.
        /// </summary>
        public void OpenBlogFromWeb(BlogInfo CurrentBlog, int ItemCount, bool RefreshPictures)
        {
            bool retry = false;

            do
            {
                retry = false;
                try
                {
                    StatusLabel.Text = Ixraro.Properties.Resources.msgDownloadingBlog+": " + CurrentBlog.Name; Application.DoEvents();
                    
                    Thread GetPostsT = new Thread(GetPostsThread);
                    
                    // The field must be set before the thread starts, since GetPostsThread reads
                    // it from there.
                    this.ItemCount = ItemCount;
                    GetPostsT.Start(CurrentBlog);
                    while (GetPostsT.IsAlive)
                    {
                        Application.DoEvents();
                        Thread.Sleep(100);
                    }
                    
                    StatusProgres.Style = ProgressBarStyle.Blocks;
                    StatusProgres.Maximum = MetaweblogPosts.Length;

                    for (int x = 0; x < MetaweblogPosts.Length; x++)
                    {
                        StatusProgres.Value = x;
                        StatusLabel.Text = Ixraro.Properties.Resources.msgDownloadingPostNo + " " + x;
                        Application.DoEvents();

                        BlogItem I = new BlogItem();

                        I.Author = MetaweblogPosts[x].author;
                        // A post with no categories gets the all-categories label; otherwise only
                        // the first category is kept.
                        if (MetaweblogPosts[x].categories.Length == 0)
                            I.Category = Ixraro.Properties.Resources.msgAllCategory;
                        else
                            I.Category = MetaweblogPosts[x].categories[0];
                        // The creation date comes from the simple post form at the same index.
                        I.DateCreated = BloggerPosts[x].dateCreated;
                        I.Description = MetaweblogPosts[x].description;
                        I.Id = MetaweblogPosts[x].guid;
                        I.Title = MetaweblogPosts[x].title;
                        I.Changed = false;
                        I.New = false;

                        // Only posts for which Base.IsChanged returns false are cached and
                        // written; the others stay as the database holds them.
                        if (!Base.IsChanged(CurrentBlog, I))
                        {
                            CacheImages(CurrentBlog, ref I.Description, RefreshPictures);
                            Base.InsertUpdatePost(ref I, CurrentBlog.Id);
                        }
                    }

                    StatusProgres.Style = ProgressBarStyle.Marquee;

                    while (!Downloader.IsReady())
                    {
                        Application.DoEvents();
                        StatusLabel.Text = "Pobieranie plików. Pozostało ich jeszcze " + Downloader.GetFilesPending() + "...";
                        Thread.Sleep(100);
                    }

                    // Runs on a full refresh, or when no stylesheet path is stored yet.
                    if (!QuickRefresh || CurrentBlog.CSS == "")
                    {
                        StatusLabel.Text = Ixraro.Properties.Resources.msgDownloadingBlogFrontpage;
                        Application.DoEvents();

                        string block = "";
                        BloxResMan.BloxResourceManager si = new BloxResMan.BloxResourceManager(CurrentBlog.Id, CurrentBlog.User, CurrentBlog.Password);
                        si.Login();
                        block = si.GetPage(CurrentBlog.Url);

                        // LinkInstalled records whether the front page carries an anchor with the
                        // text IXRARO pointing at one particular address.
                        Regex FPBloxRe = new Regex(@"<a .*?href=""http://author-blog.example"".*?>IXRARO</a>", RegexOptions.IgnoreCase);
                        if (FPBloxRe.IsMatch(block))
                            CurrentBlog.LinkInstalled = true;
                        else
                            CurrentBlog.LinkInstalled = false;

                        // Takes the first stylesheet link written with single quotes; a href not
                        // starting with http: is joined to the blog URL.
                        Regex CSSRe = new Regex(@".*<link href='(.*?)' type='text/css' rel='stylesheet'.*", RegexOptions.IgnoreCase);
                        Match m = CSSRe.Match(block);
                        string url = "";
                        string CSSFile = "";
                        if (m.Success)
                        {
                            url = m.Groups[1].Value;
                            if (!url.StartsWith("http:"))
                                url = CurrentBlog.Url + url;

                            Uri u = new Uri(url);
                            // Example: a path of /css/main.css gives -css-main.css, and CSSFile
                            // becomes /Blog/-css-main.css, relative to OfflinePath.
                            string fname = u.AbsolutePath;
                            fname = fname.Replace("/", "-");
                            CSSFile = "/" + CurrentBlog.Name + "/" + fname;

                            HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(url);
                            httpReq.Timeout = 10000;
                            httpReq.UserAgent = "Ixraro";
                            string CSS;
                            using (HttpWebResponse webRes = (HttpWebResponse)httpReq.GetResponse())
                            {
                                // The stylesheet is decoded with code page 1250.
                                Encoding ec = Encoding.GetEncoding(1250);
                                using (StreamReader sr = new StreamReader(webRes.GetResponseStream(), ec))
                                    CSS = sr.ReadToEnd();
                            }

                            Regex CSSFiles = new Regex("url\\((.*?)\\)", RegexOptions.IgnoreCase);
                            MatchCollection mc = CSSFiles.Matches(CSS);
                            Stack<string> sp = new Stack<string>();

                            string downloadUri;
                            foreach (Match m2 in mc)
                            {
                                downloadUri=m2.Groups[1].Value;
                                downloadUri = downloadUri.Trim(new char[] { '\'', '"' });

                                // Only relative references are fetched. Example: /img/bg.png is
                                // saved as OfflinePath/Blog/img/bg.png from the blog URL plus
                                // /img/bg.png; img/bg.png without a leading slash would give
                                // Blogimg/bg.png beside the folder, which IsInsideFolder rejects.
                                if (!downloadUri.StartsWith("http:"))
                                {
                                    string newdownloadUri = OfflinePath + "/" + CurrentBlog.Name + downloadUri;
                                    if (!IsInsideFolder(OfflinePath + "\\" + CurrentBlog.Name, newdownloadUri))
                                        continue;
                                    Downloader.DownloadFile(CurrentBlog.Url + downloadUri, newdownloadUri, RefreshPictures);
                                    sp.Push(newdownloadUri);
                                }
                            }

                            // The stack yields the matches last first, so edits from the end keep
                            // earlier indices valid; sp pops the saved paths in the same reverse
                            // order because both loops skip references by the same test.
                            Stack ms = new Stack(mc);
                            foreach (Match m2 in ms)
                            {
                                downloadUri = m2.Groups[1].Value;
                                downloadUri = downloadUri.Trim(new char[] { '\'', '"' });

                                if (!downloadUri.StartsWith("http:") && IsInsideFolder(OfflinePath + "\\" + CurrentBlog.Name, OfflinePath + "/" + CurrentBlog.Name + downloadUri))
                                {
                                    Uri NewUri = new Uri(sp.Pop());
                                    CSS = CSS.Remove(m2.Groups[1].Index, m2.Groups[1].Length);
                                    CSS = CSS.Insert(m2.Groups[1].Index, NewUri.ToString());
                                }
                            }

                            File.WriteAllText(OfflinePath + CSSFile, CSS);
                        }
                        else
                        {
                            url = "";
                        }
                        // Stays empty when no stylesheet link was found, so the next quick refresh
                        // runs this step again.
                        CurrentBlog.CSS = CSSFile;

                        // Categories are replaced by the htmlUrl values the server returns now.
                        CurrentBlog.Categories.Clear();
                        BloxCategory[] cats = BloxInterface.GetCategories(CurrentBlog.Id, CurrentBlog.User, CurrentBlog.Password);
                        if (cats != null)
                        {
                            foreach (BloxCategory bc in cats)
                            {
                                CurrentBlog.Categories.AddLast(bc.htmlUrl);
                            }
                        }
                    }
                    Base.InsertUpdateBlog(CurrentBlog);
                    
                }
                catch (Exception ex)
                {
                    // Retry reruns everything for this blog; Cancel returns at once and leaves the
                    // status bar as it was.
                    DialogResult dr = MessageBox.Show(Ixraro.Properties.Resources.msgErrorDownloadingBlog + ex.Message, Ixraro.Properties.Resources.msgError, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.Retry)
                        retry = true;
                    else
                        return;
                }
            }
            while (retry);

            StatusProgres.Style = ProgressBarStyle.Blocks;
            StatusProgres.Value = 0;
            StatusLabel.Text = Ixraro.Properties.Resources.msgIdle;
        }

        /// <summary>
        /// Uploads a local file as a media object and returns the URL the server gives it.
        /// </summary>
        public string NewImage(BlogInfo currentBlog, string ImageUrl)
        {
            byte[] Image = File.ReadAllBytes(ImageUrl);

            BloxMediaObject MediaObject = new BloxMediaObject();

            MediaObject.bits = Image;
            MediaObject.name = Path.GetFileName(ImageUrl);

            string ImageExtension = Path.GetExtension(ImageUrl).ToLower();

            // MIME type is chosen from the lower-cased extension; any extension other than jpg,
            // jpeg, gif or png is sent as JPEG.
            switch (Path.GetExtension(ImageExtension))
            {
                case ".jpg":
                case ".jpeg": MediaObject.type = "image/jpeg"; break;

                case ".gif": MediaObject.type = "image/gif"; break;

                case ".png": MediaObject.type = "image/png"; break;

                default: MediaObject.type = "image/jpeg"; break;
            }

            try
            {
                BloxMediaObjectUrl URL = BloxInterface.NewMediaObject(
                    currentBlog.Id, currentBlog.User, currentBlog.Password, MediaObject);

                return URL.url;
            }
            catch (Exception)
            {
                // On failure no dialog is shown: the URL the file would have in the blog's
                // resource folder is returned instead.
                return currentBlog.Url + "/resource/" + MediaObject.name;
            }
        }
        /// <summary>
        /// Returns a blog URL for the photo at Width by Height; PhotoFile is a file URI such as
        /// those CacheImages writes into descriptions.
        /// </summary>
        private string ProcessPhoto(BlogInfo currentBlog, string PhotoFile, int Width, int Height)
        {
            Uri tmpUri = new Uri(PhotoFile);

            Bitmap imgFile = new Bitmap(tmpUri.LocalPath);

            bool wasResized = (imgFile.Width != Width || imgFile.Height != Height);

            string offlineBlogDir = OfflinePath + "\\" + currentBlog.Name;

            if (!wasResized && tmpUri.LocalPath.ToLower().StartsWith(offlineBlogDir.ToLower()))
            {
                string localUrl=tmpUri.LocalPath.Substring(offlineBlogDir.Length);
                localUrl = localUrl.Replace('\\', '/');
                imgFile.Dispose();
                return currentBlog.Url+localUrl;
            }

            // Otherwise the image is redrawn at the requested size with high-quality scaling.
            Bitmap newPhoto = new Bitmap(Width, Height);
            Graphics gPhoto = Graphics.FromImage(newPhoto);


            gPhoto.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            gPhoto.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            gPhoto.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            gPhoto.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            gPhoto.DrawImage(imgFile, new Rectangle(0, 0, Width, Height),
            0, 0, imgFile.Width, imgFile.Height, GraphicsUnit.Pixel);
            gPhoto.Dispose();
            imgFile.Dispose();

            string sExt = Path.GetExtension(PhotoFile).ToLower();

            // Joined with the platform's separator: the image is saved by native code.
            string NewName = Path.Combine(TempPath, Width + "x" + Height + "_" + Path.GetFileName(PhotoFile));

            if (sExt == ".jpg" || sExt == ".jpeg")
            {

                // The last encoder reporting image/jpeg is used, with quality 85.
                ImageCodecInfo[] CodecInfoArray = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo jpegCodecInfo = null;
                foreach(ImageCodecInfo ici in CodecInfoArray)
                {
                    if (ici.MimeType == "image/jpeg")
                        jpegCodecInfo = ici;
                }
                EncoderParameters ep = new EncoderParameters();
                ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 85L);

                newPhoto.Save(NewName, jpegCodecInfo, ep);
            }
            else if (sExt == ".gif")
            {
                newPhoto.Save(NewName, ImageFormat.Gif);
            }
            else if (sExt == ".png")
            {
                newPhoto.Save(NewName, ImageFormat.Png);
            }
            newPhoto.Dispose();

            // The temporary file is deleted once uploaded; the result is whatever NewImage
            // returns.
            string result = NewImage(currentBlog, NewName);
            File.Delete(NewName);

            return result;
        }

        /// <summary>
        /// Deletes the post on the server only and returns the server's answer; DeletePostComplete
        /// handles the local row.
        /// </summary>
        public bool DeletePost(BlogInfo currentBlog, BlogItem Item)
        {
            StatusProgres.Style = ProgressBarStyle.Marquee;
            StatusLabel.Text = Ixraro.Properties.Resources.msgDeletingPost; Application.DoEvents();
            bool x = BloxInterface.DeletePost("Ixraro", Item.Id, currentBlog.User, currentBlog.Password, false);
            StatusProgres.Style = ProgressBarStyle.Blocks;
            StatusLabel.Text = Ixraro.Properties.Resources.msgIdle;
            return x;
        }

        /// <summary>
        /// Creates the post on the server and returns the id it assigns; the guid is left empty and
        /// the publish date is the current time.
        /// </summary>
        public string NewPost(BlogInfo currentBlog, BlogItem Item, bool Publish)
        {
            StatusProgres.Style = ProgressBarStyle.Marquee;
            StatusLabel.Text = Ixraro.Properties.Resources.msgAddingPost; Application.DoEvents();

            BloxMetaweblogFullPost NewItem = new BloxMetaweblogFullPost();

            NewItem.author = Item.Author;
            NewItem.categories = new string[] { Item.Category };
            NewItem.description = Item.Description.Replace("$$$IXRARO$$$_", "");
            NewItem.flNotOnHomePage = false;

            NewItem.title = Item.Title;
            NewItem.guid = "";
            NewItem.pubDate = DateTime.Now;

            string I = BloxInterface.NewPost(currentBlog.Id, currentBlog.User, currentBlog.Password, NewItem, Publish);
            StatusProgres.Style = ProgressBarStyle.Blocks;
            StatusLabel.Text = Ixraro.Properties.Resources.msgIdle;

            return I;
        }


        /// <summary>
        /// Sends the post under Item.Id; the publish date is reset to the current time on every
        /// edit.
        /// </summary>
        public bool EditPost(BlogInfo currentBlog, BlogItem Item, bool Publish)
        {
            StatusLabel.Text = Ixraro.Properties.Resources.msgUpdatingPost; Application.DoEvents();
            BloxMetaweblogFullPost NewItem = new BloxMetaweblogFullPost();

            NewItem.author = Item.Author;
            NewItem.categories = new string[] { Item.Category };
            NewItem.description = Item.Description.Replace("$$$IXRARO$$$_", "");
            NewItem.flNotOnHomePage = false;
            NewItem.title = Item.Title;
            NewItem.guid = Item.Id;
            NewItem.pubDate = DateTime.Now;

            bool x= BloxInterface.EditPost(Item.Id, currentBlog.User, currentBlog.Password, NewItem, Publish);
            StatusProgres.Style = ProgressBarStyle.Blocks;
            StatusLabel.Text = Ixraro.Properties.Resources.msgIdle;

            return x;
        }

        /// <summary>
        /// Refills Item from both server forms and caches its images with a forced refresh; returns
        /// true on success and false when the user cancels.
        /// </summary>
        public bool GetPost(BlogInfo currentBlog, ref BlogItem Item)
        {
            StatusProgres.Style = ProgressBarStyle.Marquee;
            StatusLabel.Text = Ixraro.Properties.Resources.msgDownloadingPost; Application.DoEvents();
            bool retry = false;

            do
            {
                try
                {
                    BloxMetaweblogPost SingleItem = BloxInterface.GetPost(Item.Id, currentBlog.User, currentBlog.Password);
                    BloxBloggerPost SingleItemS = BloxInterface.GetPostSimple("Ixraro", Item.Id, currentBlog.User, currentBlog.Password);

                    Item.Author = SingleItem.author;
                    if (SingleItem.categories.Length == 0)
                        Item.Category = Ixraro.Properties.Resources.msgAllCategory;
                    else
                        Item.Category = SingleItem.categories[0];
                    Item.DateCreated = SingleItemS.dateCreated;
                    Item.Changed = false;
                    Item.Description = SingleItem.description;
                    Item.New = false;
                    Item.Title = SingleItem.title;

                    CacheImages(currentBlog, ref Item.Description, true);

                    StatusProgres.Style = ProgressBarStyle.Blocks;
                    return true;
                }
                catch (Exception ex)
                {
                    DialogResult dr = MessageBox.Show(ex.Message, Ixraro.Properties.Resources.msgErrorDownloadingPost, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.Retry)
                        retry = true;
                    else
                    {
                        StatusProgres.Style = ProgressBarStyle.Blocks;
                        return false;
                    }
                }
            }
            while (retry);

            StatusProgres.Style = ProgressBarStyle.Blocks;
            StatusProgres.Value = 0;
            StatusLabel.Text = Ixraro.Properties.Resources.msgIdle;
            return false;
        }


        /// <summary>
        /// Regenerates the table of contents and RSS files in the offline blog folder when enabled,
        /// then uploads them when AutoUpload or ForceUpload is set; returns false only when an
        /// upload fails.
        /// </summary>
        public bool RefreshBlogFiles(BlogInfo currentBlog, bool ForceUpload)
        {
            string tocFile=OfflinePath+"\\" + currentBlog.Name + "\\toc.html";
            string rssFile = OfflinePath + "\\" + currentBlog.Name + "\\bloxrss.xml";

            if (currentBlog.GenerateToc)
            {
                BlogTocGenerator bg = new BlogTocGenerator(currentBlog, false);
                // Overwrites any earlier file, written in iso-8859-2.
                TextWriter writer = new StreamWriter(tocFile, false, Encoding.GetEncoding("iso-8859-2"));

                if (currentBlog.TocByCategory)
                    writer.Write(bg.GenerateByCategory());
                else
                    writer.Write(bg.GenerateByTime());

                writer.Close();
                writer.Dispose();

            }

            if (currentBlog.GenerateRSS)
            {
                BlogRssGenerator rssG = new BlogRssGenerator(currentBlog, currentBlog.RSScount);
                rssG.Generate(rssFile, OfflineUrl.ToString()+"/"+currentBlog.Name);
            }

            // Files are read back from disk, so a disabled generator means that file is not
            // uploaded.
            if (currentBlog.AutoUpload || ForceUpload)
            {
                try
                {
                    if (currentBlog.GenerateToc)
                    {

                        byte[] toc = File.ReadAllBytes(tocFile);
                        BloxMediaObject tocObj = new BloxMediaObject();
                        tocObj.bits = toc;
                        tocObj.name = Path.GetFileName(tocFile);
                        tocObj.type = "text/html";

                        BloxInterface.NewMediaObject(currentBlog.Id,
                            currentBlog.User, currentBlog.Password, tocObj);

                    }
                    if (currentBlog.GenerateRSS)
                    {
                        byte[] rss = File.ReadAllBytes(rssFile);
                        BloxMediaObject rssObj = new BloxMediaObject();
                        rssObj.bits = rss;
                        rssObj.name = Path.GetFileName(rssFile);
                        rssObj.type = "text/xml";

                        BloxInterface.NewMediaObject(currentBlog.Id,
                            currentBlog.User, currentBlog.Password, rssObj);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Ixraro.Properties.Resources.msgErrorUpdatingBlogFiles, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces local images by uploaded URLs, creates or edits the post on the server, caches
        /// its images, stores it locally and refreshes the blog files; returns false only when the
        /// user cancels after an error.
        /// </summary>
        public bool PublishUpdate(BlogInfo currentBlog, ref BlogItem Item, bool Publish, bool NoRefreshBlogFiles)
        {
            StatusProgres.Style = ProgressBarStyle.Marquee;
            StatusLabel.Text = Ixraro.Properties.Resources.msgPublishingPost; Application.DoEvents();

            bool retry = false;

            do
            {
                retry = false;
                try
                {
                    Regex ImgRe = new Regex(@"<img (.*?)>", RegexOptions.IgnoreCase);
                    Regex SrcRe = new Regex("src=\"(.*?)\"", RegexOptions.IgnoreCase);
                    Regex WidthRe = new Regex("width=\"?([0-9]*)\"?", RegexOptions.IgnoreCase);
                    Regex HeightRe = new Regex("height=\"?([0-9]*)\"?", RegexOptions.IgnoreCase);

                    bool repeat = false;

                    // One image per pass: after a src is replaced the offsets in the match
                    // collection are stale, so the scan starts over until a pass replaces nothing.
                    do
                    {
                        Application.DoEvents();
                        MatchCollection ImgMatch = ImgRe.Matches(Item.Description);
                        repeat = false;
                        foreach (Match ImgMach in ImgMatch)
                        {
                            if (ImgMach.Groups.Count == 2)
                            {
                                string tagImg = ImgMach.Groups[1].Value;

                                // The lowercased copy is used only to find attributes and their
                                // offsets.
                                tagImg = tagImg.ToLower();

                                Match SrcMach = SrcRe.Match(tagImg);
                                if (SrcMach.Groups.Count == 2)
                                {
                                    // The lowercased tag finds the attributes; the file keeps its case.
                                    string PhotoFile = ImgMach.Groups[1].Value.Substring(SrcMach.Groups[1].Index, SrcMach.Groups[1].Length);
                                    if (!PhotoFile.StartsWith("http://"))
                                    {
                                        int Width = -1;
                                        int Height = -1;
                                        Match WidthMatch = WidthRe.Match(tagImg);
                                        // Both sizes must be present, with -1 marking a missing
                                        // one; an attribute with no digits, such as width="auto",
                                        // makes int.Parse throw and leads to the retry dialog.
                                        if (WidthMatch.Groups.Count == 2)
                                        {
                                            Width = int.Parse(WidthMatch.Groups[1].Value);
                                            Match HeightMatch = HeightRe.Match(tagImg);
                                            if (HeightMatch.Groups.Count == 2)
                                            {
                                                Height = int.Parse(HeightMatch.Groups[1].Value);
                                            }
                                        }

                                        if (Width != -1 && Height != -1)
                                        {
                                            string NewPhoto = ProcessPhoto(currentBlog, PhotoFile, Width, Height);

                                            // Offset in the description: where the tag's
                                            // attributes start plus where the src value starts
                                            // inside them, for example 10 + 5 = 15.
                                            int Start = ImgMach.Groups[1].Index + SrcMach.Groups[1].Index;
                                            int Length = SrcMach.Groups[1].Length;

                                            Item.Description = Item.Description.Remove(Start, Length);
                                            Item.Description = Item.Description.Insert(Start, NewPhoto);

                                            repeat = true;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    } while (repeat);

                    // A post without an id is created, then read back so Item holds the server's
                    // fields, and moved to the front of the list.
                    if (Item.Id == "")
                    {
                        Item.Id = NewPost(currentBlog, Item, Publish);
                        GetPost(currentBlog, ref Item);
                        // A post read from the local database is in the list already: it moves first.
                        currentBlog.BlogItems.Remove(Item);
                        currentBlog.BlogItems.AddFirst(Item);

                    }
                    else
                    {
                        EditPost(currentBlog, Item, Publish);
                    }
                    // CacheImages turns resource URLs back into file URIs before the local copy is
                    // saved.
                    Item.New = false;
                    Item.Changed = false;
                    CacheImages(currentBlog, ref Item.Description, false);
                    InsertUpdatePost(currentBlog, ref Item);

                    if (!NoRefreshBlogFiles)
                        RefreshBlogFiles(currentBlog, false);

                }
                catch (Exception ex)
                {
                    // Retry repeats the whole publish, image uploads included.
                    DialogResult dr = MessageBox.Show(ex.Message, Ixraro.Properties.Resources.msgErrorDownloadingPost, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.Retry)
                    {
                        retry = true;
                    }
                    else
                    {
                        StatusProgres.Style = ProgressBarStyle.Blocks;
                        StatusProgres.Value = 0;
                        StatusLabel.Text = Ixraro.Properties.Resources.msgIdle;
                        return false;
                    }
                }
            }
            while (retry);

            StatusProgres.Style = ProgressBarStyle.Blocks;
            StatusProgres.Value = 0;
            StatusLabel.Text = Ixraro.Properties.Resources.msgIdle;
            return true;
        }

        /// <summary>
        /// Returns the wininet answer as it is.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            int Desc;
            return InternetGetConnectedState(out Desc, 0);
        }

        /// <summary>
        /// Link made of the blog URL, a fixed page path and the post id as query string.
        /// </summary>
        public static string GetPostUrl(BlogInfo B, BlogItem I)
        {
            string url = B.Url + "/html/1310721,262146,13.html?";
            url += I.Id;
            return url;
        }
    }
}
