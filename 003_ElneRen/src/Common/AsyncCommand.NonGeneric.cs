/*
 * Wraps an asynchronous delegate as a command that reports itself unavailable while the delegate
 * runs. The awaitable Execute sets a busy flag and raises CanExecuteChanged before awaiting the
 * delegate. It then clears the flag and raises the event again, so CanExecute combines that flag
 * with the caller's predicate.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElneRen.Common
{
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> execute;
        private readonly Func<bool> canExecute;
        private bool isExecuting;

        /// <summary>
        /// With no predicate supplied, availability depends only on whether a previous Execute is
        /// still running.
        /// </summary>
        public AsyncCommand(Func<Task> execute) : this(execute, () => true)
        {
        }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return !isExecuting && canExecute();
        }

        public event EventHandler CanExecuteChanged;

        public async Task Execute(object parameter)
        {
            isExecuting = true;
            OnCanExecuteChanged();
            try
            {
                await execute();
            }
            finally
            {
                // This sits in finally, so it runs even when the delegate throws and the command
                // does not stay disabled after a failure.
                isExecuting = false;
                OnCanExecuteChanged();
            }
        }

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }

        #region ICommand Members  
        void ICommand.Execute(object parameter)
        {
        }
        #endregion

    }
}
