/*
 * Bindable model for one notification row; its display values and commands are plain properties
 * that are set when the row is built.
 */
using Prism.Mvvm;
using System;
using System.Windows.Input;

namespace BrasaBex.ViewModels
{
    public class NotificationItemViewModel : BindableBase
    {
        private bool isUnread;

        public Guid Id { get; set; }

        public string Image { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }

        public DateTime Posted { get; set; }

        public ICommand OnViewClickedCommand { get; set; }

        public ICommand OnClearClickedCommand { get; set; }

        /// <summary>
        /// Only IsUnread raises PropertyChanged, so a bound row updates when the read state changes
        /// but not when other properties change. The event is raised on every set, even when the
        /// value is the same.
        /// </summary>
        public bool IsUnread
        {
            get
            {
                return isUnread;
            }

            set
            {
                isUnread = value;
                RaisePropertyChanged("IsUnread");
            }
        }
    }
}
