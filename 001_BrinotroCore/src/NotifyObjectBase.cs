/*
 * Raises PropertyChanged notifications for derived classes; the shared setter helper stores a new
 * value, announces it, then marks the object modified.
 */
using System;
using System.ComponentModel;

namespace Brinotro.Core
{
    public class NotifyObjectBase : INotifyPropertyChanged
    {
        bool _isModified = false;

        public virtual bool IsModified
        {
            get { return _isModified; }
            // The setter raises the event on every assignment, even when the value is unchanged.
            set 
            {
                _isModified = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsModified")); 
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanging(PropertyChangedEventArgs e)
        {
        }

        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this,e);
            }
        }

        protected void _SetProperty<T>(ref T propertyObject, T value, string propertyName)
        {
            // Null to null is no change; null to a value always is; a value to null is unless the
            // stored object's Equals accepts null.
            if((propertyObject == null && value != null) ||
                (propertyObject != null && !propertyObject.Equals(value)))
            {
                propertyObject = value;
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
                // Each real change therefore raises two events, first for the property, then for
                // IsModified.
                IsModified=true;
            }
        }
        #endregion

    }
}
