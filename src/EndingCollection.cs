/*
 * An ending entry keyed by its id; its two sprites load from Resources paths ending in that id.
 */
using UnityEngine;

public class EndingCollection : BaseCollection
{
	public string strId;
    public EndingCollection(string strIdTmp)
	{
		strId = strIdTmp;
		strName = "";
		strDescribe = "";
	    spCollection = Resources.Load<Sprite>("Endings/小图/" + strIdTmp);
	    spDes = Resources.Load<Sprite>("Endings/大图/" + strIdTmp);
    }
}
