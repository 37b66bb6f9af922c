/*
 * Serializable pair of a UI Graphic and a Unity ColorBlock holding its state colors.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.Desktop
{
    [Serializable]
    public struct GraphicTintContainer
    {
        public Graphic TargetGraphic;
        public ColorBlock ColorBlock;
    }
}
