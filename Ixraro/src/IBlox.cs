/*
 * Declares the data shapes and the remote-call interface for a blogging server spoken to over
 * XML-RPC through the XML-RPC.NET library. The library builds a client proxy from the interface,
 * and each struct's public fields become XML-RPC struct members with the same names. Renaming a
 * field therefore changes what is sent or expected on the wire. Blogger-style calls take an
 * application key first; the metaWeblog calls do not.
 */
using System;
using CookComputing.XmlRpc;


namespace Ixraro
{
    /// <summary>
    /// ToString yields blogName, so the struct shows as its name wherever it is turned into text.
    /// </summary>
    public struct BloxBlogInfo
    {
        public string blogid;
        public string url;
        public string blogName;
        public override string ToString()
        {
            return blogName;
        }

    }

    public struct BloxCategory
    {
        public string htmlUrl;
        public string description;
        public override string ToString()
        {
            return htmlUrl;
        }
    }

    public struct BloxBloggerPost
    {
        public string content;
        public string userid;
        public string postid;
        /// <summary>
        /// DateTime travels as an XML-RPC dateTime.iso8601 value.
        /// </summary>
        public DateTime dateCreated;
    }

    public struct BloxMediaObject
    {
        public string name;
        public string type;
        /// <summary>
        /// A byte array travels as XML-RPC base64.
        /// </summary>
        public Byte[] bits;
    }

    public struct BloxMediaObjectUrl
    {
        public string url;
    }

    /// <summary>
    /// This longer shape is what NewPost and EditPost send. The shorter one below is what
    /// GetRecentPosts and GetPost return, without the home-page flag and publish date.
    /// </summary>
    public struct BloxMetaweblogFullPost
    {
        public bool flNotOnHomePage;
        public string title;
        public string description;
        public string[] categories;
        public DateTime pubDate;
        public string guid;
        public string author;
    }

    public struct BloxMetaweblogPost
    {
        public string title;
        public string description;
        public string[] categories;
        public string guid;
        public string author;
    }
    /// <summary>
    /// The attribute gives proxies a default endpoint. Inheriting IXmlRpcProxy exposes settings
    /// such as Url on the proxy, so the endpoint can be changed at runtime.
    /// </summary>
    [XmlRpcUrl("https://www.blox.pl/xmlrpc")]
    public interface IBlox : IXmlRpcProxy
    {
        /// <summary>
        /// Each attribute string is the remote method name actually called, so C# names can differ,
        /// as with GetRecentPostsSimple versus GetRecentPosts.
        /// </summary>
        [XmlRpcMethod("blogger.getUsersBlogs")]
        BloxBlogInfo[] GetUsersBlogs(string AppKey, string UserName, string Password);

        [XmlRpcMethod("blogger.getRecentPosts")]
        BloxBloggerPost[] GetRecentPostsSimple(string AppKey, string BlogId, string UserName, string Password, int NumberOfPosts);

        [XmlRpcMethod("blogger.getPost")]
        BloxBloggerPost GetPostSimple(string AppKey, string PostId, string UserName, string Password);

        [XmlRpcMethod("blogger.deletePost")]
        bool DeletePost(string AppKey, string PostId, string UserName, string Password, bool Publish);

        [XmlRpcMethod("metaWeblog.getRecentPosts")]
        BloxMetaweblogPost[] GetRecentPosts(string BlogId, string UserName, string Password, int NumberOfPosts);

        [XmlRpcMethod("metaWeblog.newMediaObject")]
        BloxMediaObjectUrl NewMediaObject(string BlogId, string UserName, string Password, BloxMediaObject MediaObject);

        [XmlRpcMethod("metaWeblog.getCategories")]
        BloxCategory[] GetCategories(string BlogId, string UserName, string Password);

        [XmlRpcMethod("metaWeblog.newPost")]
        string NewPost(string BlogId, string Username, string Password, BloxMetaweblogFullPost Post, bool Publish);

        [XmlRpcMethod("metaWeblog.editPost")]
        bool EditPost(string PostId, string Username, string Password, BloxMetaweblogFullPost Post, bool Publish);

        [XmlRpcMethod("metaWeblog.getPost")]
        BloxMetaweblogPost GetPost(string PostId, string Username, string Password);
    }

}
