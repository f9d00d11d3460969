// Stand-in for the serializable dictionary helper (an inspector-visible Dictionary), written for this build.
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
