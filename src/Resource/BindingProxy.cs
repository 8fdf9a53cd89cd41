/*
 * A Freezable that holds one object in its DataContext dependency property, so an instance placed
 * among resources can carry a bound value to elements that reach it by resource lookup.
 */
namespace IXTATIX.Client.Resource

{

    using System.Windows;



    public class BindingProxy : Freezable

    {

        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));

        /// <summary>
        /// Freezable requires this override; WPF calls it when cloning, so it must return a new
        /// BindingProxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()

        {

            return new BindingProxy();

        }



        public object DataContext
        {
            get { return base.GetValue(DataContextProperty); }

            set { base.SetValue(DataContextProperty, value); }
        }
    }
}
