/*
 * Wraps either a parameterless or a parameter-taking delegate as an ICommand for binding actions
 * to UI. Every public constructor funnels into the private one, which leaves at most one action
 * field non-null. Both CanExecute and Execute refuse to run while the navigation service reports
 * that it is navigating.
 */
using System;
using System.Windows.Input;
using OBRIVIK.MOB.APP.WALLET.Services;

namespace OBRIVIK.MOB.APP.WALLET.Helpers
{
    public class Command : ICommand
    {
        private readonly Action executeWithoutParameters;
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public Command(Action execute)
            : this(execute, null, null)
        {

        }

        public Command(Action execute, Predicate<object> canExecute)
            : this(execute, null, canExecute)
        {

        }

        public Command(Action<object> execute)
            : this(null, execute, null)
        {

        }

        public Command(Action<object> execute, Predicate<object> canExecute)
            : this(null, execute, canExecute)
        {

        }

        private Command(Action executeWithoutParameters, Action<object> execute, Predicate<object> canExecute)
        {
            this.executeWithoutParameters = executeWithoutParameters;
            this.execute = execute;
            // A null predicate becomes always-true, so CanExecute can call it without a null
            // check.
            this.canExecute = canExecute ?? (obj => true);
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The navigation check comes first, so while IsNavigating is true the predicate is not
        /// evaluated and the command reports disabled.
        /// </summary>
        public virtual bool CanExecute(object parameter) => !ServiceLocator.Get<INavigationService>().IsNavigating && canExecute(parameter);

        public virtual void Execute(object parameter)
        {
            // Checking again here also gates callers that invoke Execute directly without asking
            // CanExecute first.
            if (CanExecute(parameter))
            {
                executeWithoutParameters?.Invoke();
                execute?.Invoke(parameter);
            }
        }

        /// <summary>
        /// Bound controls re-query CanExecute only when this is called, and nothing in this class
        /// calls it when the navigation state changes.
        /// </summary>
        public void OnCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
