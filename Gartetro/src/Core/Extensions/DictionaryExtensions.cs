/*
 * Extension methods that set or remove a dictionary entry without throwing, whether or not the key
 * is already present.
 */
using System.Collections.Generic;

namespace Gartetro.Core.Extensions {
    public static class DictionaryExtensions {
	    public static void TryAddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
	    {
		    if (dict.ContainsKey(key))
		    {
			    if (dict.TryGetValue(key, out var outVal))
			    {
				    // An equal value leaves the entry as it is; a different one is replaced by
				    // removing the key and adding it again.
				    if (!outVal.Equals(value))
				    {
					    dict.TryRemove(key);
					    dict.Add(key, value);
				    }
			    }
			    else
			    {
				    dict.TryRemove(key);
				    dict.Add(key, value);
			    }
		    }
		    else
		    {
			    dict.Add(key, value);
		    }
	    }
	    
	    /// <summary>
	    /// Removing a key that is absent does nothing.
	    /// </summary>
	    public static void TryRemove<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
	    {
		    if (dict.ContainsKey(key))
		    {
			    dict.Remove(key);
		    }
	    }
    }
}
