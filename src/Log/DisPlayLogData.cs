/*
 * Holds one line of log text and the brush it is drawn with, as a bindable item for a grid: each
 * setter stores the value and then raises PropertyChanged with the property's name so bound cells
 * refresh. The colour starts as black until a caller sets it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace IXTATIX.Client.Log
{
    /// <summary>
    /// 为Grid Binding使用的相关属性
    /// </summary>
    public class DisPlayLogData : INotifyPropertyChanged
    {
        private string disPlayInfo;

        private SolidColorBrush displayColour;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DisPlayLogData()
        {
            displayColour = Brushes.Black;
        }

        public string DisPlayInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return disPlayInfo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                disPlayInfo = value;
                // The name string must match the property name exactly, or bindings will not pick
                // up the change.
                OnPropertyChanged("DisPlayInfo");
            }
        }

        public SolidColorBrush DisPlayColour
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return displayColour;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                displayColour = value;
                OnPropertyChanged("DisPlayColour");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
