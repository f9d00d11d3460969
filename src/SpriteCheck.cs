/*
 * Passes when the displayed sprite is CorrectSprite, reading the UI Image if one is assigned and
 * otherwise the SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片检测（可用于图片显示的节点）
/// </summary>
[NodeAttribute(NodeAttribute.NodeType.Check, "04-密码相关/图片检测")]
public class SpriteCheck : MonoBehaviour, INodeCompletionCheck
{
    public Image image;
    public SpriteRenderer spriteRenderer;
    public Sprite CorrectSprite;

    public bool Check()
    {
        // Unity's bool conversion treats an unassigned or destroyed Image as false.
        if (!image)
        {
            return spriteRenderer.sprite == CorrectSprite;
        }
        return image.sprite == CorrectSprite;
    }
}
