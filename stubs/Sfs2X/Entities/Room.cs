// Small replacement for the SmartFoxServer 2X client (Sfs2X.Entities): a Room the client has joined.
namespace Sfs2X.Entities
{
    public class Room
    {
        public string Name { get; private set; }

        internal Room(string name) { Name = name; }
    }
}
