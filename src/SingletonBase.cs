/*
 * An abstract component whose subclasses implement Elect.
 */
using UnityEngine;

public abstract class SingletonBase : MonoBehaviour
{
    public abstract void Elect();
}
