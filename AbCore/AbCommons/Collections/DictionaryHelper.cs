using System.Collections.Generic;

namespace AbCommons.Collections
{
    public static class DictionaryHelper<K, V>
    {
        /// <summary>
        /// Copies every entry of the source into the target; a key the target already holds takes
        /// the source's value.
        /// </summary>
        public static void Merge(Dictionary<K, V> source, ref Dictionary<K, V> target)
        {
            foreach (KeyValuePair<K, V> entry in source)
            {
                target[entry.Key] = entry.Value;
            }
        }
    }
}
