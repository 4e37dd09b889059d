/*
 * Holds one post's fields; a new item starts with resource texts and with Changed and New both
 * true.
 */
using System;

namespace Ixraro
{
  public class BlogItem
  {
    public int Uid = 0;
    public string Id = "";
    public string Title = Ixraro.Properties.Resources.msgNewPost;
    public string Description = Ixraro.Properties.Resources.msgPostText;
    public string Category = Ixraro.Properties.Resources.msgAllCategory;
    public string Author = "";
    public DateTime DateCreated;
    public bool Changed = true;
    public bool New = true;

    public override string ToString()
    {
      // Tree node text is the title with HTML removed.
      return IxraroMainForm.RemoveHTML(Title);
    }
  }
}
