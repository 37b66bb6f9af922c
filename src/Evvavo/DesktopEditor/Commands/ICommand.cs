/*
 * Command contract with two parameterless void methods, Execute and Undo, and no return values.
 */
namespace Evvavo.DesktopEditor.Commands
{
    public interface ICommand
    {
        void Execute();
        void Undo();
    }
}
