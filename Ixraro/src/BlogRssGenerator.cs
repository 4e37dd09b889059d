/*
 * Writes an RSS 2.0 file from a blog's loaded posts. A generator holds the blog and the highest
 * number of items; Generate fills one channel from the blog's feed settings, then walks
 * Blog.BlogItems in their stored order, adding an item per post with links built by
 * Blox.GetPostUrl. Links that point into the local resource cache are turned into links under the
 * blog's URL, and the first cached image of a post becomes its enclosure, sized from the local
 * file.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using CookComputing.XmlRpc;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Resources;
using HtmlEddie;
using System.Configuration.Install;
using System.Security.Principal;
using System.Security.Permissions;


namespace Ixraro
{
    internal class BlogRssGenerator
    {
        private BlogInfo Blog = null;
        private int Count;
        public BlogRssGenerator( BlogInfo blog, int count )
        {
            Blog = blog;
            Count = count;
        }
        
        /// <summary>
        /// Builds the feed and saves it to RssFilePath in ISO-8859-2; LocalResourceCacheUrl is the
        /// URL prefix of locally cached files that gets replaced with Blog.Url.
        /// </summary>
        public void Generate( string RssFilePath, string LocalResourceCacheUrl )
        {
            Rss.RssFeed rss = new Rss.RssFeed();
            rss.Version = Rss.RssVersion.RSS20;
            rss.Encoding = Encoding.GetEncoding( "iso-8859-2" );

            Rss.RssChannel chan = new Rss.RssChannel();
            chan.Generator = "Ixraro by BlogAuthor, http://author.example";
            chan.Language = "pl";
            chan.LastBuildDate = DateTime.Now;
            chan.Link = new System.Uri( Blog.Url );
            chan.PubDate = DateTime.Now;
            if ( Blog.RSSBlogTitle == null || Blog.RSSBlogTitle == "" )
                chan.Title = "Unknown";
            else
                chan.Title = Blog.RSSBlogTitle;

            if ( Blog.RSSBlogDescription == null || Blog.RSSBlogDescription == "" )
                chan.Description = "Empty";
            else
                chan.Description = Blog.RSSBlogDescription;
            chan.ManagingEditor = Blog.RSSEmail;
            chan.Copyright = Blog.RSSCopyright;

            Regex reg = new Regex( @"<img (.*?)>", RegexOptions.IgnoreCase );
            Regex regx = new Regex( "src=\"(.*?)\"", RegexOptions.IgnoreCase );

            // cnt counts down after each added item and the loop stops when it reaches 0, so Count
            // 10 yields at most 10 items; a Count of 0 or below never reaches 0, so every post is
            // added.
            int cnt = Count;
            foreach ( BlogItem Item in Blog.BlogItems )
            {
                Rss.RssItem rssitem = new Rss.RssItem();
                Rss.RssCategory categ = new Rss.RssCategory();
                rssitem.Author = Item.Author;
                categ.Domain = Blog.Url;
                categ.Name = Item.Category;
                rssitem.Categories.Add( categ );
                rssitem.Comments = ( Blox.GetPostUrl( Blog, Item ) + "#ListaKomentarzy" );
                Rss.RssGuid guid = new Rss.RssGuid();
                guid.Name = Blox.GetPostUrl( Blog, Item );
                guid.PermaLink = true;
                rssitem.Guid = guid;
                string text = Item.Description;
                // wyciagamy obrazek jesli jest
                MatchCollection mc = reg.Matches( text );
                if ( mc.Count > 0 )
                {
                    Match mmc = mc[ 0 ];
                    if ( mmc.Groups.Count == 2 )
                    {
                        string imgtext = mmc.Groups[ 1 ].Value;
                        // The src keeps its case, so the local file is found and the enclosure
                        // URL names it as it is; the cache prefix is compared ignoring case.
                        Match m = regx.Match( imgtext );
                        if ( m.Groups.Count == 2 )
                        {
                            string Url = m.Groups[ 1 ].Value;
                            if ( Url.StartsWith( LocalResourceCacheUrl, StringComparison.OrdinalIgnoreCase ) )
                            {
                                Uri U = new Uri( Url );
                                // The enclosure length is the size in bytes of the local file
                                // named by the URL's path.
                                FileInfo finfo = new FileInfo( U.LocalPath );
                                Rss.RssEnclosure encl = new Rss.RssEnclosure();
                                encl.Type = "image/jpeg";
                                encl.Length = ( int ) ( finfo.Length ) ;
                                Url = Blog.Url + Url.Substring( LocalResourceCacheUrl.Length );
                                encl.Url = new System.Uri( Url );
                                rssitem.Enclosure = encl;
                            }
                        }
                    }
                }
                // zmieniamy wszystkie linki "weblogowe" zeby nie byly z cache
                text = text.Replace( LocalResourceCacheUrl, Blog.Url );
                // This replacement is case sensitive on the original text, unlike the comparison
                // used for the enclosure.
                rssitem.Description = text;
                rssitem.PubDate = Item.DateCreated;
                rssitem.Title = Item.Title;

                chan.Items.Add( rssitem );
                cnt--;
                if ( cnt == 0 ) break;
            }
            rss.Channels.Add( chan );
            StreamWriter w = new StreamWriter( RssFilePath, false, Encoding.GetEncoding( "iso-8859-2" ) );
            rss.Write( w.BaseStream );
        }
    }
}
