/*
 * A serializable UnityEvent that passes the clicked GizmoComponent to its listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace RuntimeSceneGizmo
{
    [Serializable] public class ComponentClickedEvent : UnityEvent<GizmoComponent> { }
}
