/*
 * Two command types wrap a delegate that returns a Task, one taking no argument and one casting
 * its parameter to T. CanExecute refuses while no delegate is set or the base reports IsExecuting;
 * otherwise it defers to the optional predicate and defaults to true when none was given.
 */
using System;
using System.Threading.Tasks;

namespace BrasaBex.Common
{
    public class AsyncCommand : AsyncCommandBase
    {
        readonly Func<Task> command;
        readonly Func<bool> canExecute;

        public AsyncCommand(Func<Task> command, Func<bool> canExecute = null)
        {
            this.command = command;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            if (command == null || IsExecuting)
                return false;

            return canExecute?.Invoke() ?? true;
        }

        public override async Task ExecuteAsync(object parameter) => await command?.Invoke();
    }

    public class AsyncCommand<T> : AsyncCommandBase
    {
        readonly Func<T, Task> command;
        readonly Func<T, bool> canExecute;

        public AsyncCommand(Func<T, Task> command, Func<T, bool> canExecute = null)
        {
            this.command = command;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            if (command == null || IsExecuting)
                return false;

            // The cast throws when the parameter is not a T, and a null parameter with a
            // value-type T throws too.
            return canExecute?.Invoke((T) parameter) ?? true;
        }

        public override async Task ExecuteAsync(object parameter) => await command?.Invoke((T) parameter);
    }
}
