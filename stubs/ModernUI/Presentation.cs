// Stand-in for the FirstFloor ModernUI library: the menu links of a window.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// A menu entry: its caption and the content it shows.
    /// </summary>
    public class Link : INotifyPropertyChanged
    {
        private string _displayName;
        private Uri _source;

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public Uri Source
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged("Source");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A captioned group of links.
    /// </summary>
    public class LinkGroup : Link
    {
        private readonly ObservableCollection<Link> _links = new ObservableCollection<Link>();

        public ObservableCollection<Link> Links
        {
            get { return _links; }
        }
    }

    public class LinkGroupCollection : ObservableCollection<LinkGroup>
    {
    }
}
