namespace Evvavo
{
    /// <summary>
    /// Editor settings
    /// </summary>
    public static class EditorSettings
    {
        /// <summary>
        /// Timeout for the last edit; its unit is not stated here.
        /// </summary>
        public const float LastEditTimeOut = 0.66f;
    }
}
