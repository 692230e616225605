/*
 * Adds a dictionary lookup that returns the stored value, or the type's default (null for
 * reference types) when the key is absent.
 */
using System.Collections.Generic;
public static class DictionaryExtension {
    public static Tvalue TryGet<Tkey, Tvalue>(this Dictionary<Tkey, Tvalue> dict, Tkey key) {
        Tvalue result;
        result = default(Tvalue);
        dict.TryGetValue(key, out result);
        return result;
    }
}
