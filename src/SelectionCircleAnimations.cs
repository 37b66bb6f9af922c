/*
 * Fires the animator's "Show" trigger, using a hash computed once.
 */
using UnityEngine;

public class SelectionCircleAnimations : MonoBehaviour
{
    [SerializeField] private Animator _animator;

    public void TriggerAnimation()
    {
        _animator.SetTrigger(StartAnimationParam);
    }

    private static readonly int StartAnimationParam = Animator.StringToHash("Show");
}
