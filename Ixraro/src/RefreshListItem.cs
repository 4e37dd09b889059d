/*
 * Pairs a number with a name; ToString returns the name, so list controls display only it.
 */
namespace Ixraro
{
    class RefreshListItem
    {
        public int Number;
        public string Name;
        public RefreshListItem(int number, string name)
        {
            Number = number;
            Name = name;
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
