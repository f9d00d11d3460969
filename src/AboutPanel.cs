/*
 * Empty Unity component that adds no fields or behaviour.
 */
using UnityEngine;

public class AboutPanel : MonoBehaviour
{
}
