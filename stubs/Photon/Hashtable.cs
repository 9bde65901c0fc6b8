// Stand-in for ExitGames.Client.Photon.Hashtable, the table of Photon's custom properties: a
// Dictionary<object, object> whose indexer answers null for a missing key, as Photon's does.
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int x) : base(x)
        {
        }

        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        public override string ToString() => "{" + string.Join(", ", this.Select(p => $"({p.Key.GetType().Name}){p.Key}=({p.Value?.GetType().Name}){p.Value}")) + "}";

        /// <summary>A copy that keeps only the string keys, as Photon does for custom properties; optionally without null values.</summary>
        internal static Hashtable CopyStringKeys(Hashtable source, bool withoutNulls)
        {
            var copy = new Hashtable();
            if (source == null) return copy;
            foreach (var pair in source)
                if (pair.Key is string && (!withoutNulls || pair.Value != null))
                    copy[pair.Key] = pair.Value;
            return copy;
        }
    }
}
