// Small replacement for the SmartFoxServer 2X client (Sfs2X.Entities.Data): SFSArray, an ordered list of typed values; enumerating it yields the values themselves.
using System.Collections;
using System.Collections.Generic;

namespace Sfs2X.Entities.Data
{
    public interface ISFSArray : IEnumerable
    {
        int Count { get; }
        int Size();
        ISFSObject GetSFSObject(int index);
        void AddInt(int value);
        void AddSFSObject(ISFSObject value);
    }

    public class SFSArray : ISFSArray
    {
        readonly List<object> items = new List<object>();

        public int Count { get { return items.Count; } }
        public int Size() { return items.Count; }
        public ISFSObject GetSFSObject(int index) { return (ISFSObject)items[index]; }

        public void AddInt(int value) { items.Add(value); }
        public void AddSFSObject(ISFSObject value) { items.Add(value); }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        internal void Add(object value) { items.Add(value); }

        internal SFSArray Copy()
        {
            var copy = new SFSArray();
            foreach (var item in items) copy.items.Add(SFSObject.CopyValue(item));
            return copy;
        }
    }
}
