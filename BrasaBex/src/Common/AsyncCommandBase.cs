/*
 * Runs an asynchronous subclass operation behind the synchronous ICommand interface. Execute
 * starts ExecuteAsync, turns away calls made while a run is in progress, logs any exception, and
 * resets the running flag, which raises CanExecuteChanged.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrasaBex.Common
{
    public abstract class AsyncCommandBase : ICommand
    {
        public abstract Task ExecuteAsync(object parameter);
        public abstract bool CanExecute(object parameter = null);
        private bool isExecuting;
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Bound views are told on each change, so they show the command as unavailable while it
        /// runs.
        /// </summary>
        protected bool IsExecuting
        {
            get => isExecuting;
            private set
            {
                isExecuting = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public async void Execute(object parameter)
        {
            // A second Execute during a run returns at once, so the operation never overlaps
            // itself.
            if (IsExecuting)
                return;
            try
            {
                IsExecuting = true;
                await ExecuteAsync(parameter);
            }
            catch (Exception ex)
            {
                // The exception is caught here because an async void method gives its caller
                // nothing to await or catch.
                Log.Error("AsyncCommand error " + ex.Message, ex);
            }
            finally
            {
                // This runs in finally so the command is released even after a failure.
                IsExecuting = false;
            }
        }
    }
}
