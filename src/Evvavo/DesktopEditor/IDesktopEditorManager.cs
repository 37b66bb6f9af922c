namespace Evvavo.DesktopEditor
{
    /// <summary>
    /// Desktop editor manager access interface
    /// </summary>
    public interface IDesktopEditorManager
    {
        /// <summary>
        /// Called with true when the editor state is entered, false when it is left.
        /// </summary>
        void OnStateChange(bool isEditor);
    }
}
