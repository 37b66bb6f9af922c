/*
 * Keeps the editor's undo and redo history as two lists used as stacks, with the last element on
 * top, shared by the whole program. A new command goes on the undo stack and empties the redo
 * stack. Undo moves the top command from undo to redo after reverting it, and Redo moves it back
 * after executing it. Every change raises HistoryChanged, after OnUndo or OnRedo where there is
 * one.
 */
using System;
using System.Collections.Generic;

namespace Evvavo.DesktopEditor.Commands
{
    /// <summary>The undo history. Commands add themselves when made; a new one drops what could be redone.</summary>
    public static class CommandsManager
    {
        private static readonly List<Command> UndoStack = new List<Command>();
        private static readonly List<Command> RedoStack = new List<Command>();

        public static event Action HistoryChanged;
        public static event Action OnUndo;
        public static event Action OnRedo;

        public static bool CanUndo() => UndoStack.Count > 0;
        public static bool CanRedo() => RedoStack.Count > 0;

        public static void AddCommand(Command command)
        {
            UndoStack.Add(command);
            RedoStack.Clear();
            HistoryChanged?.Invoke();
        }

        public static void RemoveCommand(Command command)
        {
            // The non-short-circuit | searches both stacks even when the first removal succeeds,
            // and the event is raised only if either list held the command.
            if (UndoStack.Remove(command) | RedoStack.Remove(command))
            {
                HistoryChanged?.Invoke();
            }
        }

        /// <summary>
        /// For example, undo [A, B] and redo [] become undo [A] and redo [B]; a new command C then
        /// gives undo [A, C] and redo [].
        /// </summary>
        public static void Undo()
        {
            if (!CanUndo())
            {
                return;
            }
            Command command = Pop(UndoStack);
            ((ICommand)command).Undo();
            RedoStack.Add(command);
            OnUndo?.Invoke();
            HistoryChanged?.Invoke();
        }

        public static void Redo()
        {
            if (!CanRedo())
            {
                return;
            }
            Command command = Pop(RedoStack);
            ((ICommand)command).Execute();
            UndoStack.Add(command);
            OnRedo?.Invoke();
            HistoryChanged?.Invoke();
        }

        /// <summary>Forgets the whole history (a new scene).</summary>
        public static void Clear()
        {
            UndoStack.Clear();
            RedoStack.Clear();
            HistoryChanged?.Invoke();
        }

        private static Command Pop(List<Command> stack)
        {
            Command command = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return command;
        }
    }
}
