/// <summary>
/// A component on a NodeController's object that decides whether the node is complete.
/// </summary>
public interface INodeCompletionCheck
{
    bool Check();
}
