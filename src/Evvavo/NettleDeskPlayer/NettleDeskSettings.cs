/*
 * Holds the stylus-support setting, persisted in PlayerPrefs and cached after the first read.
 * Setting it writes the pref, updates the cache and raises SettingsChanged.
 */
using System;
using UnityEngine;

namespace Evvavo.NettleDeskPlayer
{
    public static class NettleDeskSettings
    {
        public static event Action SettingsChanged;
        const string UseStylusSettingsKey = "NettleDeskUseStylus";

        static bool _initialized = false;
        static bool _useStylus = false;

        public static bool StylusSupport
        {
            get
            {
                if( _initialized ) return _useStylus;

                // GetInt returns 0 for a missing key, so support defaults to false.
                _useStylus = PlayerPrefs.GetInt( UseStylusSettingsKey ) == 1;
                _initialized = true;

                return _useStylus;
            }
            set
            {
                PlayerPrefs.SetInt( UseStylusSettingsKey, value ? 1 : 0 );

                _useStylus = value;
                SettingsChanged?.Invoke();
            }
        }
    }
}
