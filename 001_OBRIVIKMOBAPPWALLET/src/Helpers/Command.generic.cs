/*
 * Typed ICommand variant that casts the command parameter to T before invoking its action. It is
 * gated by the same navigation check and optional always-true predicate as the non-generic
 * version.
 */
using System;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    public class Command<T> : ICommand where T : class
    {
        public event EventHandler CanExecuteChanged;

        private readonly Action<T> execute;
        private readonly Predicate<object> canExecute;

        public Command(Action<T> execute)
            : this(execute, null)
        {

        }

        public Command(Action<T> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute ?? (obj => true);
        }

        /// <summary>
        /// The predicate receives the raw object, not the value cast to T.
        /// </summary>
        public virtual bool CanExecute(object parameter) => !ServiceLocator.Get<INavigationService>().IsNavigating && canExecute(parameter);

        public virtual void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                // A parameter that is not a T becomes null through the as-cast, so the action gets
                // null rather than an exception being thrown.
                execute?.Invoke(parameter as T);
            }
        }

        public void OnCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
