using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Controls;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Base of every view model: change notification named by a property expression, the busy
    /// flag, and the windows that host the view model.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        public ContentControl OwnerWindow { get; set; }

        public ContentControl ViewModelWindow { get; set; }

        /// <summary>
        /// Raises PropertyChanged for the property that the expression names, as in
        /// OnPropertyChanged(() => FlowRate).
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
            }
        }
    }
}
