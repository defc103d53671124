/*
 * Two-level dictionary where a T1 key selects an inner T2-to-T3 dictionary, which the indexer
 * creates empty on first read.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
	public new Dictionary<T2, T3> this[T1 key]
	{
		get
		{
			if(!ContainsKey(key))
			{
				Add(key, new Dictionary<T2, T3>());
			}
			TryGetValue(key, out Dictionary<T2, T3> dictionary);
			return dictionary;
		}
	}

	/// <summary>
	/// Unlike the indexer, this check never adds an inner dictionary for a missing key1.
	/// </summary>
	public bool ContainsKey(T1 key1, T2 key2) {

		TryGetValue(key1, out Dictionary<T2, T3> dictionary);

		if(dictionary == null)
		{
			return false;
		}
		return dictionary.ContainsKey(key2);
	}
}
