/*
 * Holds one blog's address, login, RSS and table-of-contents settings together with its posts and
 * category names.
 */
using System.Collections.Generic;

namespace Ixraro
{
  public class BlogInfo
  {
    public string Id;
    public string Url;
    public string Name;
    public string CSS;
    public string User;

    public string Password;

    public bool LinkInstalled = false;

    public bool GenerateRSS = false;
    public bool GenerateToc = false;
    public bool TocByCategory = false;

    public bool AutoUpload = false;

    public int RSScount = 10;
    public string RSSBlogTitle = "";
    public string RSSBlogDescription = "";
    public string RSSCopyright = "";
    public string RSSEmail = "";


    /// <summary>
    /// Posts keep the order AddItem appended them; ClearItems empties this list but leaves
    /// Categories untouched.
    /// </summary>
    public LinkedList<BlogItem> BlogItems = new LinkedList<BlogItem>();
    public LinkedList<string> Categories = new LinkedList<string>();

    public override string ToString()
    {
      return Name;
    }

    public void AddItem(BlogItem NewItem)
    {
      BlogItems.AddLast(NewItem);
    }
    public void ClearItems()
    {
      BlogItems.Clear();
    }
  }
}
