using System;
using System.ComponentModel;
using Telerik.WinControls.UI;
using JetBrains.Annotations;
using TaltaTec.Properties;

namespace TaltaTec
{
    /// <summary>Represents an item in the instruments list.</summary>
    public class InstrumentUiDataItem : ListViewDataItem, INotifyPropertyChanged
    {
        private InstrumentUiElement dataItemInstrumentUiElement;
        private TaltaTecInstrument dataItemTaltaTecInstrument;

        private bool inUse;
        public bool InUse			// To keep the MVVM pattern OCD stuff out of the main form it's here
        {
            get => inUse;
            // Changes go through StartUse and EndUse. A notice is raised only when the value
            // actually changes.
            protected set
            {
                if (value == inUse) 
                    return;
                inUse = value;
                OnPropertyChanged("InUse");
            }
        }
        private string inUseMessage;
        public string InUseMessage
        {
            get => inUseMessage;
            protected set
            {
                if (value == inUseMessage) 
                    return;
                inUseMessage = value;
                OnPropertyChanged(nameof(InUseMessage));
            }
        }
        private object inUseBy;
        public object InUseBy
        {
            get => inUseBy; 
            protected set
            {
                // Reference comparison, so an equal but distinct owner object still counts as a
                // change and raises a notice.
                if (value == inUseBy) 
                    return;
                inUseBy = value;
                OnPropertyChanged(nameof(InUseBy));
            }
        }

        /// <summary>
        /// InUse is raised before InUseBy and InUseMessage change, so an InUse handler here still
        /// sees the previous owner and message.
        /// </summary>
        public void StartUse(object incomingInUseBy, string incomingInUseMessage)
        {
            InUse = true;
            InUseBy = incomingInUseBy;
            InUseMessage = incomingInUseMessage;
        }

        public void EndUse()
        {
            // The reverse order of StartUse means that when InUse turns false, owner and message
            // are already cleared.
            InUseMessage = string.Empty;
            InUseBy = null;
            InUse = false;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentUiDataItem"/> class for the given <see cref="TaltaTecInstrument"/>.
        /// </summary>
        /// <param name="taltaTecInstrument">The TaltaTecInstrument (not null).</param>
        /// <exception cref="ArgumentNullException">taltaTecInstrument</exception>
        public InstrumentUiDataItem([NotNull] TaltaTecInstrument taltaTecInstrument)
        {
            if (taltaTecInstrument == null) throw new ArgumentNullException(nameof(taltaTecInstrument));
            DataItemTaltaTecInstrument = taltaTecInstrument;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentUiDataItem"/> class for the given <see cref="InstrumentUiElement"/>.
        /// </summary>
        /// <param name="instrumentUiElement">The UI element (not null).</param>
        /// <exception cref="ArgumentNullException">instrumentUiElement</exception>
        public InstrumentUiDataItem([NotNull] InstrumentUiElement instrumentUiElement)
        {
            if (instrumentUiElement == null) throw new ArgumentNullException(nameof(instrumentUiElement));
            DataItemInstrumentUiElement = instrumentUiElement;
        }

        /// <summary>
        /// Gets or sets the taltatec instrument item item.
        /// </summary>
        /// <value>The plain taltatec instrument item.</value>
        [CanBeNull]
        public TaltaTecInstrument DataItemTaltaTecInstrument
        {
            // When a UI element is attached, its Instrument wins over the stored instrument, so
            // after setting DataItemInstrumentUiElement this getter no longer returns what was
            // assigned here.
            get => dataItemInstrumentUiElement != null ? dataItemInstrumentUiElement.Instrument : dataItemTaltaTecInstrument; 
            set
            {
                dataItemTaltaTecInstrument = value;
                SetInstrumentUiElements();
            }
        }

        /// <summary>
        /// Gets or sets the instrumentIDE item.
        /// </summary>
        /// <value>The instrumentIDE item.</value>
        public InstrumentUiElement DataItemInstrumentUiElement
        {
            get => dataItemInstrumentUiElement; 
            set
            {
                dataItemInstrumentUiElement = value;
                SetInstrumentUiElements();
            }
        }

        private void SetInstrumentUiElements()
        {
            var text = string.Empty;
            string formatStr = null;
            TaltaTecTransport transport = null;
            string productName = TaltaTecInstrument.ProductNameFromProductType(TaltaTecInstrument.TaltaTecProductType.Unknown);
            var productImage = TaltaTecInstrument.ProductImageFromProductType(TaltaTecInstrument.TaltaTecProductType.Unknown);

            // The element is checked first. The instrument branch below runs only without an
            // element, and only then does the getter return the stored field.
            if (DataItemInstrumentUiElement != null)
            {
                productName = DataItemInstrumentUiElement.Name;
                text = GetInstrumentName(DataItemInstrumentUiElement.Instrument);
                productImage = DataItemInstrumentUiElement.Image;
                transport = DataItemInstrumentUiElement.Transport;
                formatStr = Resources.ListItemFormatString_RecorderInstrument;
            }
            else if (DataItemTaltaTecInstrument != null)
            {
                productName = ((DiscoveredDevice)DataItemTaltaTecInstrument).Name;
                productImage = DataItemTaltaTecInstrument.Image;
                transport = DataItemTaltaTecInstrument.Transport;

                // An instrument that is neither a meter nor a recorder leaves formatStr null and
                // falls through to the unknown-instrument format.
                if (DataItemTaltaTecInstrument is MeterInstrument)
                {
                    formatStr = Resources.ListItemFormatString_MeterInstrument;
                }
                else if (DataItemTaltaTecInstrument is RecorderInstrument)
                {
                    text = GetInstrumentName(DataItemTaltaTecInstrument as RecorderInstrument);
                    formatStr = Resources.ListItemFormatString_RecorderInstrument;
                }
            }

            var transportName = transport != null ? ((DiscoveredDevice)transport).Name : Resources.InstrumentUiDataItem_UnknownInstrumentName;

            if (formatStr == null)
                formatStr = Resources.ListItemFormatString_UnknownInstrument;
            
            // Placeholders: {0} is the configured instrument name (empty for meters and
            // unconfigured recorders), {1} the product name, {2} the transport name.
            var itemText = string.Format(formatStr, text, productName, transportName);

            // Text and Image come from ListViewDataItem, so both setters refresh the visible entry
            // right away.
            Text = itemText;
            Image = productImage;

        }

        private string GetInstrumentName(RecorderInstrument recorderInstrument)
        {
            return recorderInstrument != null && recorderInstrument.Configuration != null ? recorderInstrument.Configuration.InstrumentName : string.Empty;
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(InstrumentUiDataItem a, InstrumentUiDataItem b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            // This resolves to the typed Equals overload, which compares the instrument and the UI
            // element.
            return a.Equals(b);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="a">a.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(InstrumentUiDataItem a, InstrumentUiDataItem b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                // With nothing set the hash is 17*23*23 = 8993. Unchecked lets larger values wrap
                // instead of throwing. Both parts are settable, so the hash changes when either
                // setter runs; re-add the item to any hashed collection after changing it.
                hash = hash * 23 + (DataItemTaltaTecInstrument != null ? DataItemTaltaTecInstrument.GetHashCode() : 0);
                hash = hash * 23 + (DataItemInstrumentUiElement?.GetHashCode() ?? 0);
                return hash;
            }
        }

        /// <summary>
        /// Test if this instance is equal to a specified value.
        /// </summary>
        /// <param name="value">The value InstrumentIDE device to test against this instance.</param>
        /// <returns>true if equal, false otherwise</returns>
        public bool Equals(InstrumentUiDataItem value)
        {
            // This goes through the overloaded ==, which settles a null comparison by reference
            // checks alone and does not call back into Equals.
            if (value == null)
            {
                return false;
            }

            if (ReferenceEquals(this, value))
            {
                return true;
            }

            // The instrument side goes through the getter, so two items sharing one UI element
            // compare equal even if their stored instruments differ.
            return Equals(DataItemTaltaTecInstrument, value.DataItemTaltaTecInstrument)
                   && Equals(DataItemInstrumentUiElement, value.DataItemInstrumentUiElement);
        }

        /// <summary>
        /// Test if this instance is equal to a specified object instance.
        /// </summary>
        /// <param name="obj">The object to test against this instance.</param>
        /// <returns>true if equal, false otherwise</returns>
        public override bool Equals(object obj)
        {
            var instrumentUiDataItem = obj as InstrumentUiDataItem;

            if (instrumentUiDataItem == null)
                return false;

            return Equals(instrumentUiDataItem);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed between the null check and the call from
            // turning into a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
