// Stand-in for the RSS.NET library (namespace Rss).
// It was written because that library is not served on NuGet.
// It holds only the members the project calls: a feed with channels, items,
// categories, guids and enclosures, written out as RSS 2.0 by RssFeed.Write.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Rss
{
    /// <summary>
    /// Only RSS 2.0 is listed here; RSS.NET's RssVersion also names older formats such as RSS 0.91
    /// and RSS 1.0.
    /// </summary>
    public enum RssVersion
    {
        RSS20
    }

    public class RssFeed
    {
        private readonly List<RssChannel> channels = new List<RssChannel>();

        /// <summary>
        /// Write ignores Version and always emits version 2.0, whereas RSS.NET writes the format
        /// that the feed's Version names.
        /// </summary>
        public RssVersion Version { get; set; }

        public Encoding Encoding { get; set; }

        /// <summary>
        /// This is a plain List here; RSS.NET exposes channels through its own RssChannelCollection
        /// type.
        /// </summary>
        public List<RssChannel> Channels
        {
            get { return channels; }
        }

        // Writes the feed as RSS 2.0 and closes the stream.
        public void Write(Stream stream)
        {
            Encoding encoding = Encoding ?? new UTF8Encoding(false);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = encoding;
            settings.Indent = true;
            settings.CloseOutput = true;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                FeedWriter feedWriter = new FeedWriter(writer, encoding);
                writer.WriteStartDocument();
                writer.WriteStartElement("rss");
                writer.WriteAttributeString("version", "2.0");
                foreach (RssChannel channel in channels)
                {
                    feedWriter.WriteChannel(channel);
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        private class FeedWriter
        {
            private readonly XmlWriter writer;

            // Same code page as the output, but drops characters it cannot hold,
            // so a zero byte count tells that a character has to be written as
            // a character reference.
            private readonly Encoding check;

            public FeedWriter(XmlWriter writer, Encoding encoding)
            {
                this.writer = writer;
                check = Encoding.GetEncoding(encoding.CodePage, new EncoderReplacementFallback(""), DecoderFallback.ReplacementFallback);
            }

            public void WriteChannel(RssChannel channel)
            {
                writer.WriteStartElement("channel");
                WriteText("title", channel.Title);
                WriteUri("link", channel.Link);
                WriteText("description", channel.Description);
                WriteText("language", channel.Language);
                WriteText("copyright", channel.Copyright);
                WriteText("managingEditor", channel.ManagingEditor);
                WriteDate("pubDate", channel.PubDate);
                WriteDate("lastBuildDate", channel.LastBuildDate);
                WriteText("generator", channel.Generator);
                foreach (RssItem item in channel.Items)
                {
                    WriteItem(item);
                }
                writer.WriteEndElement();
            }

            private void WriteItem(RssItem item)
            {
                writer.WriteStartElement("item");
                WriteText("title", item.Title);
                WriteText("description", item.Description);
                WriteText("author", item.Author);
                foreach (RssCategory category in item.Categories)
                {
                    if (category == null || category.Name == null)
                    {
                        continue;
                    }
                    writer.WriteStartElement("category");
                    WriteAttribute("domain", category.Domain);
                    WriteEscaped(category.Name);
                    writer.WriteEndElement();
                }
                WriteText("comments", item.Comments);
                if (item.Enclosure != null)
                {
                    writer.WriteStartElement("enclosure");
                    if (item.Enclosure.Url != null)
                    {
                        WriteAttribute("url", UriText(item.Enclosure.Url));
                    }
                    WriteAttribute("length", item.Enclosure.Length.ToString(CultureInfo.InvariantCulture));
                    WriteAttribute("type", item.Enclosure.Type);
                    writer.WriteEndElement();
                }
                if (item.Guid != null && item.Guid.Name != null)
                {
                    writer.WriteStartElement("guid");
                    WriteAttribute("isPermaLink", item.Guid.PermaLink ? "true" : "false");
                    WriteEscaped(item.Guid.Name);
                    writer.WriteEndElement();
                }
                WriteDate("pubDate", item.PubDate);
                writer.WriteEndElement();
            }

            private void WriteText(string name, string value)
            {
                if (value != null)
                {
                    writer.WriteStartElement(name);
                    WriteEscaped(value);
                    writer.WriteEndElement();
                }
            }

            private void WriteAttribute(string name, string value)
            {
                if (value != null)
                {
                    writer.WriteStartAttribute(name);
                    WriteEscaped(value);
                    writer.WriteEndAttribute();
                }
            }

            private void WriteUri(string name, Uri value)
            {
                if (value != null)
                {
                    WriteText(name, UriText(value));
                }
            }

            private void WriteDate(string name, DateTime value)
            {
                if (value != default(DateTime))
                {
                    WriteText(name, value.ToUniversalTime().ToString("r", CultureInfo.InvariantCulture));
                }
            }

            // Writes the text escaped by the XmlWriter; characters the output
            // encoding cannot hold become character references.
            private void WriteEscaped(string text)
            {
                int start = 0;
                int i = 0;
                while (i < text.Length)
                {
                    int length = char.IsSurrogatePair(text, i) ? 2 : 1;
                    if (check.GetByteCount(text.Substring(i, length)) == 0)
                    {
                        if (i > start)
                        {
                            writer.WriteString(text.Substring(start, i - start));
                        }
                        if (length == 2)
                        {
                            writer.WriteSurrogateCharEntity(text[i + 1], text[i]);
                        }
                        else
                        {
                            writer.WriteCharEntity(text[i]);
                        }
                        start = i + length;
                    }
                    i += length;
                }
                if (start < text.Length)
                {
                    writer.WriteString(text.Substring(start));
                }
            }

            private static string UriText(Uri value)
            {
                return value.IsAbsoluteUri ? value.AbsoluteUri : value.OriginalString;
            }
        }
    }

    public class RssChannel
    {
        private readonly List<RssItem> items = new List<RssItem>();

        public string Title { get; set; }

        public Uri Link { get; set; }

        public string Description { get; set; }

        public string Language { get; set; }

        public string Copyright { get; set; }

        public string ManagingEditor { get; set; }

        public DateTime PubDate { get; set; }

        public DateTime LastBuildDate { get; set; }

        public string Generator { get; set; }

        public List<RssItem> Items
        {
            get { return items; }
        }
    }

    public class RssItem
    {
        private readonly List<RssCategory> categories = new List<RssCategory>();

        public string Title { get; set; }

        public string Description { get; set; }

        public string Author { get; set; }

        public List<RssCategory> Categories
        {
            get { return categories; }
        }

        public string Comments { get; set; }

        public RssEnclosure Enclosure { get; set; }

        public RssGuid Guid { get; set; }

        public DateTime PubDate { get; set; }
    }

    public class RssCategory
    {
        public string Domain { get; set; }

        public string Name { get; set; }
    }

    public class RssGuid
    {
        public string Name { get; set; }

        public bool PermaLink { get; set; }
    }

    public class RssEnclosure
    {
        public Uri Url { get; set; }

        public int Length { get; set; }

        public string Type { get; set; }
    }
}
