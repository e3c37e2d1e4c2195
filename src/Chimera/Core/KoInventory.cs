using System.Collections.Generic;
using System.Linq;

namespace Chimera.Core
{
    /// <summary>
    /// A named collection of items the player owns.
    /// </summary>
    public class KoInventory
    {
        private readonly List<object> _items = new List<object>();

        public KoInventory(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }

        public void AddItem(object item)
        {
            _items.Add(item);
        }

        public bool RemoveItem(object item)
        {
            return _items.Remove(item);
        }

        /// <summary>
        /// The items that are a T and pass every restriction.
        /// </summary>
        public IList<T> GetItemsOfType<T>(params KoInventoryRestriction[] restrictions)
        {
            return _items.OfType<T>().Where(item => restrictions.All(r => r.Allows(item))).ToList();
        }
    }

    public abstract class KoInventoryRestriction
    {
        public abstract bool Allows(object item);
    }
}
