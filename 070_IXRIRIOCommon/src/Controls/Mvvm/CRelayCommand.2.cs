namespace IXRIRIO.Common.Controls.Mvvm
{
    using System;
    using System.Diagnostics;
    using System.Windows.Input;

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
