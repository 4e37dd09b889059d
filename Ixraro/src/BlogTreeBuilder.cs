/*
 * Builds a navigation tree for one blog: a root node with the blog URL, then year and month nodes,
 * then one leaf per post with that post's URL. Grouping compares each post's date with the
 * previous post's date, so it relies on posts arriving in date order. A year or month that
 * reappears out of sequence gets a new node.
 */
namespace Ixraro
{
    class UrlTreeNode: System.Windows.Forms.TreeNode
    {
        public string Url = null;

        public UrlTreeNode(string name, string url) : base(name)
        {
            Url = url;
        }    
    }

    class BlogTreeBuilder
    {
        public BlogTreeBuilder()
        {            
        }

        public void BuildTree(System.Windows.Forms.TreeNodeCollection Nodes, BlogInfo Blog)
        {
            UrlTreeNode X = new UrlTreeNode(Blog.Name, Blog.Url);
            Nodes.Add(X);

            int LastYear = -1;
            int LastMonth = -1;
            System.Windows.Forms.TreeNode YearNode = null;
            System.Windows.Forms.TreeNode MonthNode = null;

            foreach (BlogItem Item in Blog.BlogItems)
            {
                if (Item.Id != "")
                {
                    int Year = Item.DateCreated.Year;
                    int Month = Item.DateCreated.Month;

                    if (Year != LastYear)
                    {
                        YearNode = new UrlTreeNode(Year.ToString(), Blog.Url);
                        X.Nodes.Add(YearNode);
                        LastYear = Year;
                        // Resetting the month forces a new month node under each new year, even
                        // when the month number matches the last one.
                        LastMonth = -1;
                    }

                    if (Month != LastMonth)
                    {
                        MonthNode = new UrlTreeNode(Item.DateCreated.ToString("MMMM"), Blog.Url);
                        YearNode.Nodes.Add(MonthNode);
                        LastMonth = Month;
                    }

                    MonthNode.Nodes.Add(new UrlTreeNode(Item.Title, Blox.GetPostUrl(Blog, Item)));
                }
            }

            X.ExpandAll();                
        }
    }
}
