using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lines of one talk, shown in order.
/// </summary>
public class TalkInfoBase : ScriptableObject
{
    public List<string> Talks = new List<string>();
}
