/*
 * An abstract base that gives each subclass a public SQLIdHolder field named ID.
 */
using UnityEngine;

public abstract class MonoBehaviourWithID : MonoBehaviour
{
    public SQLIdHolder ID;
}
