/*
 * Passes when the displayed string exactly matches CorrectText, reading the legacy UI Text if
 * assigned and otherwise the TextMeshPro text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文字检测（可用于文字显示的节点）
/// </summary>
[NodeAttribute(NodeAttribute.NodeType.Check, "04-密码相关/文字检测")]
public class TextCheck : MonoBehaviour, INodeCompletionCheck
{
    public Text text;
    public TMP_Text tmpText;
    public string CorrectText;

    public bool Check()
    {
        if (!text)
        {
            // String equality is ordinal and case-sensitive, so differing case or extra spaces
            // fail.
            return tmpText.text == CorrectText;
        }
        return text.text == CorrectText;
    }
}
