/*
 * One collectible entry: index, unlock flag, name, description and two sprites, starting locked
 * with empty texts.
 */
using UnityEngine;

public class BaseCollection
{
    public int nIndex;
    public bool bIsUnlock;
    public string strName;
    public string strDescribe;
    public Sprite spCollection;
    public Sprite spDes;
    public BaseCollection()
    {
        nIndex = 0;
        bIsUnlock = false;
        strName = "";
        strDescribe = "";
    }
}
