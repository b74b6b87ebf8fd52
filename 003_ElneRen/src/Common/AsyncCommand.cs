/*
 * Wraps an asynchronous delegate as an ICommand that disables itself while a run is in progress.
 * Execute sets isExecuting and raises CanExecuteChanged, so CanExecute returns false until the
 * awaited task finishes. The finally block clears the flag and raises the event again, even when
 * the task throws.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ElneRen.Common
{
    public class AsyncCommand<T> : ICommand
    {
        private readonly Func<T, Task> execute;
        private readonly Func<bool> canExecute;
        private bool isExecuting;

        public AsyncCommand(Func<T, Task> execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return !this.isExecuting && this.canExecute();
        }


        public event EventHandler CanExecuteChanged;

        public async void Execute(object parameter)
        {
            this.isExecuting = true;
            this.OnCanExecuteChanged();

            try
            {
                // The cast throws InvalidCastException when the parameter is not a T.
                await this.execute((T)parameter);
            }
            finally
            {
                this.isExecuting = false;
                this.OnCanExecuteChanged();
            }
        }

        protected virtual void OnCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
