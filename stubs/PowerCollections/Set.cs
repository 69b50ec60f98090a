// Stand-in for Wintellect's PowerCollections, which no registry here serves: only the members
// of Set<T> that Pylor calls, handing the work on to HashSet<T>.
using System.Collections.Generic;

namespace Wintellect.PowerCollections {
    /// <summary>
    /// A set of distinct items, compared with a given <see cref="IEqualityComparer{T}"/>.
    /// </summary>
    public class Set<T> {
        private readonly HashSet<T> items;

        /// <summary>
        /// Creates an empty set that compares its items with <paramref name="equalityComparer"/>.
        /// </summary>
        public Set(IEqualityComparer<T> equalityComparer) {
            items = new HashSet<T>(equalityComparer);
        }

        /// <summary>
        /// The number of items in the set.
        /// </summary>
        public int Count {
            get {
                return items.Count;
            }
        }

        /// <summary>
        /// Adds an item, unless an equal one is already in the set.
        /// </summary>
        public void Add(T item) {
            items.Add(item);
        }

        /// <summary>
        /// Adds each of the given items.
        /// </summary>
        public void AddMany(IEnumerable<T> collection) {
            items.UnionWith(collection);
        }

        /// <summary>
        /// Returns a new set of the items that are in both this set and <paramref name="otherSet"/>.
        /// </summary>
        public Set<T> Intersection(Set<T> otherSet) {
            Set<T> result = new Set<T>(items.Comparer);
            result.AddMany(items);
            // Unlike PowerCollections, which throws InvalidOperationException, this accepts sets
            // with different comparers.
            result.items.IntersectWith(otherSet.items);
            return result;
        }
    }
}
