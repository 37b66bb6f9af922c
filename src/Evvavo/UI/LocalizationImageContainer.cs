/*
 * Serializable pair that maps a Unity SystemLanguage to the sprite for that language.
 */
using System;
using UnityEngine;

namespace Evvavo.UI
{
    [Serializable]
    public struct LocalizationImageContainer
    {
        public SystemLanguage LocalizationKey;
        public Sprite Image;
    }
}
