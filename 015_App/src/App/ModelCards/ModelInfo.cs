using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace App.ModelCards
{
    /// <summary>
    /// What a model card shows of a portfolio model: its name, its description and when it was last updated.
    /// The card binds its labels to these, so a change is announced.
    /// </summary>
    public class ModelInfo : INotifyPropertyChanged
    {
        private string name;
        private string description;
        private DateTime lastUpdate;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged();
            }
        }

        public DateTime LastUpdate
        {
            get { return lastUpdate; }
            set
            {
                lastUpdate = value;
                OnPropertyChanged();
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
