/// <summary>
/// A component on a NodeController's object that the node hands itself to in Awake.
/// </summary>
public interface INodeSetup
{
    void Setup(NodeController nc);
}
