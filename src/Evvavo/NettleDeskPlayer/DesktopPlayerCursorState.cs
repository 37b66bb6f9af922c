namespace Evvavo.NettleDeskPlayer
{
    /// <summary>
    /// Described current cursor (DesktopPlayerPointer) state
    /// </summary>
    public enum DesktopPlayerCursorState
    {
        /// <summary>
        /// Described default cursor state
        /// </summary>
        Idle,
        
        /// <summary>
        /// OnHoverEnter and OnHoverExit effect process
        /// </summary>
        Touch,
        
        /// <summary>
        /// Used when OnClick happened on LClick
        /// </summary>
        Use,
        
        /// <summary>
        /// Used when OnClick happened on RClick
        /// </summary>
        Grab,
        
        /// <summary>
        /// Using for OnPointer events process (Pointer components must be in gameObjects)
        /// </summary>
        Pointer
    }
}
