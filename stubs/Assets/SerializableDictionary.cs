// Stand-in for the RotaryHeart SerializableDictionary asset: SerializableDictionaryBase, a dictionary that Instantiate copies.
using System;
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue> { }
}
