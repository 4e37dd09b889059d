/*
 * Pairs a username with a password; its text is the username alone.
 */
namespace Ixraro
{
  public class BlogUser
  {
    public string Username;
    public string Password;

    public override string ToString()
    {
      return Username;
    }
  }
}
