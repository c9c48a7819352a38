using System.ComponentModel;
using System.Windows;

namespace TelriRa.Common.DragDrop
{
    /// <summary>
    /// Base of the data contexts of the drop target's visual feedback: the image and the help text,
    /// which the drag source updates on each drag over event.
    /// </summary>
    public abstract class DragDataContext : IDragDataContext, INotifyPropertyChanged
    {
        private string m_HelpText;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Plain property: changing ImageUrl raises no PropertyChanged, unlike HelpText.
        /// </summary>
        public string ImageUrl { get; set; }

        public string HelpText
        {
            get { return m_HelpText; }
            protected set
            {
                m_HelpText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HelpText)));
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to react to the dragged data.
        /// </summary>
        public virtual void Update(IDataObject data)
        {
        }
    }
}
