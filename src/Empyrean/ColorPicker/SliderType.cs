/*
 * Serializable internal enum with one member per slider: Red, Green, Blue, Alpha, Hue, Sat and
 * Val.
 */
namespace Empyrean.ColorPicker
{
    using System;
    
    #region Types
    
    [Serializable]
    internal enum SliderType
    {
        Red,
        Green,
        Blue,
        Alpha,
        Hue,
        Sat,
        Val
    }
    
    #endregion
}
