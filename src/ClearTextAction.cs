/*
 * On node completion, blanks every listed legacy UI and TextMeshPro text, then marks acting as
 * finished.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[NodeAttribute(NodeAttribute.NodeType.Action, "07-密码相关/清空文字")]
public class ClearTextAction : NodeCompleteAction
{
    public List<Text> text;
    public List<TMP_Text> tmpText;

    public override void OnComplete()
    {
        foreach (var item in text)
        {
            item.text = string.Empty;
        }
        foreach (var item in tmpText)
        {
            item.text = string.Empty;
        }
        // This is set only after both lists are blanked, so each text is empty first.
        FinishActing = true;
    }
}
