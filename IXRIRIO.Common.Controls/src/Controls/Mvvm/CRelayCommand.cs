namespace IXRIRIO.Common.Controls.Mvvm
{
    using System;
    using System.Diagnostics;
    using System.Windows.Input;

    /// <summary>
    /// Represents a command bound in the xaml.
    /// </summary>
    /// 
    /// <example>
	/// <para><b>Example</b> of types where this documentation is used:</para>
	/// <p style="margin-left:30px; font-style:italic">
	/// <see cref="CRelayCommand"/> <br />
	/// </p>
	/// </example>
    public class CRelayCommand : ICommand
    {
        /// <summary>
        /// Parameterless relay command. The command parameter is ignored by both CanExecute and
        /// Execute.
        /// </summary>
        private readonly Func<Boolean>              m_canExecuteFunc;
        private readonly System.Action              m_executeAction;

        ///<param name="a_commandAction">Represents the method this command handles.</param>
        ///<param name="a_canExecuteFunc">Offers the possibility to detect whether it is currently possible to execute the command.</param>
        public CRelayCommand(System.Action a_commandAction, Func<Boolean> a_canExecuteFunc = null)
        {
            if (a_commandAction == null)
            {
                throw new ArgumentNullException("The command action may not be null!");
            }

            m_executeAction  = a_commandAction;
            m_canExecuteFunc = a_canExecuteFunc;
        }

        [DebuggerStepThrough]
        public Boolean CanExecute(Object a_param)
        {
            // Without a predicate the command can always run.
            return ((m_canExecuteFunc == null) || m_canExecuteFunc.Invoke());
        }

        public event EventHandler CanExecuteChanged
        {
            // Requery is driven by CommandManager, which re-evaluates CanExecute on input changes
            // rather than on explicit notification.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        [DebuggerStepThrough]
        public void Execute(Object a_param)
        {
            m_executeAction.Invoke();
        }
    }

    /// <example>
    /// <para><b>Example</b> of types where this documentation is used:</para>
	/// <p style="margin-left:30px; font-style:italic">
    /// Example type <br />
    /// </p>
    /// </example>
    public class CRelayCommand<CommandParamType> : ICommand
    {
        /// <summary>
        /// Relay command whose parameter is cast to CommandParamType. A null parameter with a value
        /// type, or a mismatched type, throws at the cast.
        /// </summary>
        private readonly Predicate<CommandParamType> m_canExecutePredicate;
        private readonly Action<CommandParamType> m_executeAction;

        public CRelayCommand(Action<CommandParamType> a_commandAction, Predicate<CommandParamType> a_canExecutePredicate = null)
        {
            if (a_commandAction == null)
            {
                throw new ArgumentNullException("The command action may not be null!");
            }

            m_executeAction         = a_commandAction;
            m_canExecutePredicate   = a_canExecutePredicate;
        }

        [DebuggerStepThrough]
        public Boolean CanExecute(Object a_param)
        {
            // The cast runs only when a predicate exists, so without one any parameter is accepted
            // here.
            return ((m_canExecutePredicate == null) || m_canExecutePredicate((CommandParamType)a_param));
        }

        public event EventHandler CanExecuteChanged
        {
            // Like the parameterless command, change notification relies on CommandManager
            // requery.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        [DebuggerStepThrough]
        public void Execute(Object a_param)
        {
            m_executeAction((CommandParamType)a_param);
        }
    }
}
