/*
 * Base class for view models: derived setters call OnPropertyChanged with a property name, which
 * raises PropertyChanged for any WPF bindings that listen.
 */
using System.ComponentModel;

namespace IXTATIX.Client.Common
{
    /// <summary>
    /// 视图模型基类：按属性名发出属性变更通知
    /// </summary>
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性变更事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知绑定：名为 propertyName 的属性已改变
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance even if a handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
