/*
 * Adapts a delegate to ICommand, so XAML commands call an Action<T> with the command parameter
 * cast to T.
 */
using System;
using System.Windows.Input;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 把按钮等的命令转给委托执行（命令参数为 T）
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        /// <summary>
        /// 构造：执行命令时调用 execute
        /// </summary>
        public RelayCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// 命令随时可执行，可执行状态不会改变
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Forwarding to CommandManager.RequerySuggested lets WPF query CanExecute again
            // whenever it re-evaluates commands.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Returns false only when the command was built with a null delegate.
            return execute != null;
        }

        public void Execute(object parameter)
        {
            // The parameter must be a T, or null when T is a reference type; anything else makes
            // the cast throw.
            execute((T)parameter);
        }
    }
}
