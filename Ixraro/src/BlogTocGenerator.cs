/*
 * Builds a complete HTML contents page, as one string, listing a blog's posts as links, grouped
 * either by year and month or by category. TocHeader writes the charset and stylesheet, plus the
 * tree script and mktree list class when the expandable option is on. TocRoot adds the "Spis
 * treści" entry. Each group helper opens an LI and a nested UL that the two Generate methods close
 * themselves. Post titles and URLs come from BlogInfo.BlogItems and Blox.GetPostUrl.
 */
using System;
using System.Net;

namespace Ixraro
{
    class BlogTocGenerator
    {
        BlogInfo Blog;
        bool ExpandableToc;

        /// <summary>
        /// When expandableToc is true, the page loads mktree.js and marks the top list so the
        /// script can fold its branches.
        /// </summary>
        public BlogTocGenerator(BlogInfo blog, bool expandableToc)
        {
            Blog = blog;
            ExpandableToc = expandableToc;
        }

        private string TocHeader()
        {
            string result = "<HTML><HEAD>\r\n";

            result += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-2\" />";
            result += "<LINK REL=\"stylesheet\" HREF=\"/resource/bloxtoc.css\">\r\n";
            if (ExpandableToc)
            {
                result += "<SCRIPT LANGUAGE=\"JavaScript\" SRC=\"/resource/mktree.js\"></SCRIPT>\r\n";
            }


            result += "</HEAD><BODY>\r\n";

            if (ExpandableToc)
                result += "<UL class=\"mktree\">\r\n";
            else
                result += "<UL>\r\n";
            

            return result;
        }

        private string TocRoot()
        {
            string result = "<LI class=\"liOpen\">";

            result += "<B>Spis treści</B>";
            result += "<UL>\r\n";
 

            return result;
        }

        private string TocYear(string itemYear)
        {
            string result = "<LI class=\"liOpen\">";

            result += itemYear;
            result += "<UL>\r\n";

            return result;
        }

        private string TocCategory(string itemCategory)
        {
            string result = "<LI class=\"liOpen\">";

            // Category names are HTML-encoded here, while years and month names are inserted as
            // they are.
            result += WebUtility.HtmlEncode(itemCategory);
            result += "<UL>\r\n";

            return result;
        }

        private string TocMonth(string itemMonth)
        {
            string result = "<LI>";

            result += itemMonth;
            result += "<UL>\r\n";

            return result;
        }

        private string TocItem(string itemName, string itemPath)
        {
            string result = "<LI>";

            // Both the URL and the title are HTML-encoded; target _top opens the post in the whole
            // window rather than inside a frame.
            result += "<a target=\"_top\" href=\"" + WebUtility.HtmlEncode(itemPath) + "\">" + WebUtility.HtmlEncode(itemName) + "</a>";
            result += "</LI>\r\n";

            return result;
        }

        private string TocFooter()
        {
            return "</BODY></HTML>";
        }

        private string GenerateCategory(string CategoryName)
        {
            string result = "";

            foreach (BlogItem Item in Blog.BlogItems)
            {
                // Uses an exact, case-sensitive string match and keeps the order of
                // Blog.BlogItems; an empty result means the category has no posts.
                if (Item.Category == CategoryName)
                {
                    result += TocItem(Item.Title, Blox.GetPostUrl(Blog, Item));
                }
            }

            return result;
        }

        private string MonthPL(int monthNr)
        {
            // Index 0 holds the unknown-month label and 1 to 12 hold the months; any other number
            // throws IndexOutOfRangeException.
            string[] MonthNames = { "Nieznany miesiąc", "Styczeń", "Luty", "Marzec", "Kwiecień", "Maj", "Czerwiec", "Lipiec", "Sierpień", "Wrzesień", "Październik", "Listopad", "Grudzień" };

            return MonthNames[monthNr];
        }
        public string GenerateByTime()
        {
            string result = TocHeader();

            result += TocRoot();
	
            // Zero means no group is open yet, so the first item opens its year and month without
            // closing anything.
            int currentYear = 0;
            int currentMonth = 0;

            // Groups only consecutive items, so a year or month that shows up again later in the
            // list gets a second heading.
            foreach (BlogItem Item in Blog.BlogItems)
            {
                if (currentYear != Item.DateCreated.Year)
                {
                    if (currentYear != 0)
                        result += "</UL></UL>";

                    currentYear = Item.DateCreated.Year;
                    result += TocYear(currentYear.ToString());
                    // Resetting the month forces a new month heading even when the number repeats,
                    // for example January 2021 straight after January 2020.
                    currentMonth = 0;
                }

                if (currentMonth != Item.DateCreated.Month)
                {
                    if (currentMonth != 0)
                        result += "</UL>";
                    currentMonth = Item.DateCreated.Month;
                    result += TocMonth(MonthPL(currentMonth));
                }

                result += TocItem(Item.Title, Blox.GetPostUrl(Blog, Item));
            }


            // The final closing tags cover the last month, last year and root lists.
            result += "</UL></UL></UL>" + TocFooter();
            return result;
        }


        public string GenerateByCategory()
        {
            string result = TocHeader();

            result += TocRoot();

            foreach (string categoryName in Blog.Categories)
            {
                string categoryItems = GenerateCategory(categoryName);

                // Categories with no matching posts get no heading at all.
                if (categoryItems != "")
                {
                    result += TocCategory(categoryName);
                    result += categoryItems;
                    result += "</UL>";
                }
            }

            result += "</UL></UL></UL>" + TocFooter();
            return result;
        }
    }
}
