/*
 * Component base holding the entry list that subclasses fill and search.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseCollections : MonoBehaviour
{    
    public List<BaseCollection> listCollection;    
    public BaseCollections()
    {
        listCollection = new List<BaseCollection>();
    }
}
