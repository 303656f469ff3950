using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.Trovis5007_TV4.Views.Behaviors
{   
    /// <summary>
    /// Disables Ctrl+A select all on the attached DataGrid.
    /// </summary>
    class CDataGridCommandBindingsBehavior : Microsoft.Xaml.Behaviors.Behavior<DataGrid>
    {   
        protected override void OnAttached()
        {
            base.OnAttached();  
            
            // Catch the select all command of the data grid and suppress it.
            CommandBinding cbCopyCommand = new CommandBinding(ApplicationCommands.SelectAll, this.SelectAllCommandExecuted,  this.SelectAllCommandCanExecute);
            // A binding on the grid itself is found before the grid's built-in handling of the
            // command.
            this.AssociatedObject.CommandBindings.Add(cbCopyCommand);                                     
        }

        private void SelectAllCommandCanExecute(object sender, CanExecuteRoutedEventArgs a_canExecuteEventArgs)
        {
            // Reporting false and handled keeps the command disabled and stops the query from
            // routing further.
            a_canExecuteEventArgs.CanExecute = false;
            a_canExecuteEventArgs.Handled = true;
        }

        /// <summary>
        /// Handles the select all command by marking it as handled without selecting anything.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="a_executedEventArgs">Event args like executedRoutedEventArgs.Parameter</param>
        private void SelectAllCommandExecuted(object sender, ExecutedRoutedEventArgs a_executedEventArgs)
        {
            a_executedEventArgs.Handled = true;
        }
    }
}
