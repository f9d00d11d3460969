using System.Collections.Generic;
using System.Linq;
using UniRx;

/// <summary>
/// Complete once every key in NeedKeys is checked. Checked keys are saved at once under ID, so
/// the state survives restarts; the Check that completes it publishes ChickpointCompleteAction.
/// </summary>
public class Checkpoint : Condition
{
    public SQLIdHolder ID;
    public List<int> NeedKeys = new List<int>();

    public class ChickpointCompleteAction
    {
        public Checkpoint cp;
    }

    public override bool IsComplete => IsCompleteWith(CheckedKeys);

    private List<int> CheckedKeys => ReferenceHandler.SaveHandler.GetValue(ID, new List<int>());

    private bool IsCompleteWith(List<int> keys)
    {
        return NeedKeys.All(keys.Contains);
    }

    public void Check(int key)
    {
        var keys = CheckedKeys;
        if (keys.Contains(key)) return;
        var wasComplete = IsCompleteWith(keys);
        keys.Add(key);
        ReferenceHandler.SaveHandler.SetValue(ID, keys, true);
        if (!wasComplete && IsCompleteWith(keys))
        {
            MessageBroker.Default.Publish(new ChickpointCompleteAction { cp = this });
        }
    }

    public void UnCheck(int key)
    {
        var keys = CheckedKeys;
        if (keys.Remove(key))
        {
            ReferenceHandler.SaveHandler.SetValue(ID, keys, true);
        }
    }
}
