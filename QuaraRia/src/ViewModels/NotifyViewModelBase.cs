using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// Change notification and dirty flag shared by the assignment and toolpath view models.
    /// </summary>
    public abstract class NotifyViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Implement for WPF Binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            IsDirty = true;
        }

        /// <summary>Sets the field and notifies only when the value changes.</summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        [JsonIgnore]
        public bool IsDirty { get; set; }

        public void ResetPropertyIsDirty()
        {
            IsDirty = false;
        }
    }
}
