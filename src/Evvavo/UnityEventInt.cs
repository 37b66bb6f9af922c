/*
 * Serializable int UnityEvent; RadioButtonGroup raises it with the selected index.
 */
using System;
using UnityEngine.Events;

namespace Evvavo
{
    [Serializable]
    public class UnityEventInt : UnityEvent<int>
    {
        
    }
}
