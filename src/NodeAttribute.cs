/*
 * Class attribute that tags a type with a node category (setup, check or action) and a name; one
 * class may carry several of them.
 */
using System;

[AttributeUsage(AttributeTargets.Class,
 AllowMultiple = true)]  // multiuse attribute
public class NodeAttribute : Attribute
{
    public enum NodeType
    {
        Setup,
        Check,
        Action
    }

    public NodeAttribute(NodeType nodeType, string NodeName)
    {
        this.NodeName = NodeName;
        this.nodeType = nodeType;
    }
    public NodeType nodeType { get; }
    public string NodeName { get; }
}
