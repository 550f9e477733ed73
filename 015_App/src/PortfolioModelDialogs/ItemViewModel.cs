/*
 * Exposes a PortfolioModel's two text values and a refresh time as bindable properties, raising
 * PropertyChanged on each assignment. Setting Model copies the values through UpdateFromModel,
 * marshalled onto UiHelper.MainInvokeControl's thread when the caller is on another thread.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;
using ControlLayout;

namespace PortfolioModelDialogs
{
    internal partial class ItemViewModel : INamedDocument, INotifyPropertyChanged
    {
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                // CallerMemberName fills in "Name". The event fires even when the new value equals
                // the old one.
                OnPropertyChanged();
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged();
            }
        }

        public DateTime LastUpdate
        {
            get
            {
                return lastUpdate;
            }
            set
            {
                lastUpdate = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the event to a local means a handler removed between the null check and the
            // call cannot cause a null dereference.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public PortfolioModel Model
        {
            get
            {
                return aahv;
            }
            set
            {
                aahv = value;
                if (UiHelper.MainInvokeControl.InvokeRequired)
                {
                    // Invoke blocks until UpdateFromModel finishes on the control's thread, so the
                    // setter returns with the properties already updated. The return prevents a
                    // second update on this thread.
                    UiHelper.MainInvokeControl.Invoke(new Action(() => UpdateFromModel(Model)));
                    return;
                }
                UpdateFromModel(Model);
            }
        }

        public ItemViewModel(PortfolioModel model)
        {
            // Going through the setter fills all three properties at construction.
            Model = model;
        }

        private void UpdateFromModel(PortfolioModel pModel)
        {
            Name = pModel.__n07e9fded7beda5b66f6838c3();
            Description = pModel.__nb7cf30940c56c12473b2e2d9();
            // This is the local time of this copy, not a value read from the model.
            LastUpdate = DateTime.Now;
        }

        private void Refresh()
        {
            UpdateFromModel(Model);
        }

        private string name;

        private string description;

        private DateTime lastUpdate;
    }
}
