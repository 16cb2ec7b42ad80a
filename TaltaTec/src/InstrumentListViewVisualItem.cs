/*
 * Draws one instrument row in a Telerik list view: an icon beside a vertical stack holding the
 * item text, a dark red status message and refresh, download and configure buttons.
 * CreateChildElements builds that layout once. SynchronizeProperties runs from the base list view
 * code and again when the bound item's InUse property changes. It moves the base text and image
 * into the child elements, recomputes message and button state, and subscribes to the bound item.
 * The cached data item and the notificationsEnabled flag track that single subscription, and
 * button clicks hand the bound item to the InstrumentDisplayForm instance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JetBrains.Annotations;
using Telerik.WinControls;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using Size = System.Drawing.Size;

namespace TaltaTec
{
    internal class InstrumentListViewVisualItem : SimpleListViewVisualItem
    {
        #region Public Properties
        /// <summary>
        /// Resolved from Data and cached; re-resolved when the row is reassigned to a different
        /// item. Throws rather than returning null.
        /// </summary>
        public InstrumentUiDataItem GetInstrumentUiDataItem
        {
            // When the list view reuses this row for another data item, the handler on the old
            // item is removed and the flag cleared, so SetUpReceivedNotifications can subscribe to
            // the new one. If Data is not an InstrumentUiDataItem, the previously cached item is
            // kept.
            get
            {
                var currentDataItem = Data as InstrumentUiDataItem;
                if (currentDataItem != null && !ReferenceEquals(currentDataItem, instrumentUiDataItem))
                {
                    if (instrumentUiDataItem != null && notificationsEnabled)
                    {
                        instrumentUiDataItem.PropertyChanged -= InUsePropertyChanged;
                        notificationsEnabled = false;
                    }

                    // Get
                    instrumentUiDataItem = currentDataItem;
                }

                if (instrumentUiDataItem == null)
                {
                    // Reached when Data was never an InstrumentUiDataItem; any member that reads
                    // this property then throws, the click handlers included.
                    throw new TaltaTecUnexpectedNullValueException("instrumentUiDataItem");
                }

                return instrumentUiDataItem;
            }
        }

        /// <summary>
        /// Makes the theme style this subclass with the settings defined for
        /// SimpleListViewVisualItem.
        /// </summary>
        protected override Type ThemeEffectiveType
        {
            get { return typeof(SimpleListViewVisualItem); }
        }
        #endregion

        #region Init Methods
        /// <summary>
        /// The flag is checked and set before subscribing, so repeated SynchronizeProperties calls
        /// add only one handler per bound item; the getter clears it when the item changes.
        /// </summary>
        private void SetUpReceivedNotifications()
        {
            if (!notificationsEnabled)
            {
                // Set the flag preventive measures
                notificationsEnabled = true;

                // Subscribe
                GetInstrumentUiDataItem.PropertyChanged += InUsePropertyChanged;
            }
        }
        #endregion

        #region UI Event Handlers
        /// <summary>
        /// Only InUse changes refresh the row. The event may be raised on any thread, and
        /// SetFieldValues moves the work onto the form's thread.
        /// </summary>
        private void InUsePropertyChanged([NotNull] object sender, [NotNull] PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }
            if (propertyChangedEventArgs == null)
            {
                throw new ArgumentNullException("propertyChangedEventArgs");
            }

            // Test for InUse property changed
            if (propertyChangedEventArgs.PropertyName == "InUse")
            {
                // Refresh the UI
                SynchronizeProperties();
            }
        }
        #endregion

        #region UI Creation/Synchronization Methods
        protected override void SynchronizeProperties()
        {
            // The base call fills Text and Image from the data item. They are then moved into the
            // child elements and cleared on the item itself, so they appear only in textElement
            // and instrumentIconElement.
            base.SynchronizeProperties();

            // Assign the image based on instrument type, and move the value to the TextPrimitive
            this.textElement.Text = Text;
            this.instrumentIconElement.Image = this.Image;
            this.Image = null;
            this.Text = string.Empty;

            // Also hide any borders or backgrounds
            this.DrawFill = false;
            this.DrawBorder = false;

            // Update values that might have changed
            SetFieldValues();

            // Subscribe to events
            SetUpReceivedNotifications();
        }

        /// <summary>
        /// Returns without changes while the display form doesn't exist. Otherwise it runs on the
        /// form's UI thread, re-entering itself through Invoke, which waits for that call to
        /// finish.
        /// </summary>
        private void SetFieldValues()
        {
            if (InstrumentDisplayForm.GetInstance == null)
            {
                return;
            }

            // Check for invokation
            if (InstrumentDisplayForm.GetInstance.InvokeRequired)
            {
                // Invoke the calling method
                InstrumentDisplayForm.GetInstance.Invoke(new MethodInvoker(SetFieldValues));
            }
            else
            {
                // Get status
                var instrumentWasRecentlyConnected = GetInstrumentUiDataItem != null && (GetInstrumentUiDataItem.InUse);

                // Set the initial in-use message
                var inUseMessage = string.Empty;

                // Check if the instrument data is loaded yet
                if (IsValidInstrument)
                {
                    // Get the in use message
                    if (instrumentWasRecentlyConnected)
                    {
                        // A blank InUseMessage leaves the buttons showing, but they are still
                        // disabled by the InUse check below.
                        inUseMessage = GetInstrumentUiDataItem.InUseMessage;
                    }
                }
                else
                {
                    // Until the instrument object is loaded this message always shows, which hides
                    // all three buttons.
                    inUseMessage = "Loading device information";
                }

                // Check for serial IR alignment issue
                var irTransport = GetInstrumentUiDataItem?.DataItemInstrumentUiElement?.Transport as IrSerialPortDevice;
                // The IR warning replaces any other message once discovery has failed at least
                // twice. For example, 3 failures give "CHECK IR ALIGNMENT", a new line, then
                // "(Attempt #3)".
                if (irTransport != null && irTransport.NumberOfDiscoveryFailures > 1)
                {
                    inUseMessage = "CHECK IR ALIGNMENT";
                    inUseMessage += Environment.NewLine;
                    inUseMessage += string.Format("(Attempt #{0})", irTransport.NumberOfDiscoveryFailures);
                }

                // Check the in-use flag / message
                if (!string.IsNullOrWhiteSpace(inUseMessage))
                {
                    // Configure the UI accordingly
                    refreshButtonElement.Visibility = downloadButtonElement.Visibility = configureButtonElement.Visibility = ElementVisibility.Collapsed;
                    // Any non-blank message collapses all three buttons and shows the text in the
                    // dark red element.
                    loadingMessageTextElement.Text = inUseMessage;
                    loadingMessageTextElement.Visibility = ElementVisibility.Visible;
                }
                else
                {
                    // Set the refresh button visibility
                    refreshButtonElement.Visibility = RefreshButtonVisible ? ElementVisibility.Visible : ElementVisibility.Collapsed;

                    // Set the download button visibility
                    downloadButtonElement.Visibility = DownloadButtonVisible ? ElementVisibility.Visible : ElementVisibility.Collapsed;

                    // Set the configure button visibility
                    configureButtonElement.Visibility = ConfigureButtonVisible ? ElementVisibility.Visible : ElementVisibility.Collapsed;
                    loadingMessageTextElement.Text = string.Empty;
                    loadingMessageTextElement.Visibility = ElementVisibility.Collapsed;
                }

                // Enabled buttons to reflect when instrument could potentially disconnect
                refreshButtonElement.Enabled = downloadButtonElement.Enabled = configureButtonElement.Enabled = !instrumentWasRecentlyConnected;
            }
        }

        /// <summary>
        /// True once the data item has its instrument object; this drives both the loading message
        /// and the download button.
        /// </summary>
        private bool IsValidInstrument
        {
            get
            {
                // Return value depends on whether or not the instrument is loaded
                return GetInstrumentUiDataItem?.DataItemTaltaTecInstrument != null;
            }
        }

        /// <summary>
        /// True only when the loaded instrument's transport is an IrSerialPortDevice; false while
        /// the instrument is not loaded.
        /// </summary>
        private bool IsIrInstrument
        {
            get
            {
                var retVal = false;
                var irDevice = GetInstrumentUiDataItem?.DataItemTaltaTecInstrument?.Transport as IrSerialPortDevice;
                if (irDevice != null)
                {
                    retVal = true;
                }

                return retVal;
            }
        }

        private bool RefreshButtonVisible
        {
            get
            {
                // Visible for IR instruments only
                return IsIrInstrument;
            }
        }

        /// <summary>
        /// Hidden only for RadioOhmstikUi instruments; an unloaded instrument gives null, which
        /// counts as visible.
        /// </summary>
        private bool ConfigureButtonVisible
        {
            get
            {
                // Return value depends on device type
                return (GetInstrumentUiDataItem?.DataItemTaltaTecInstrument as RadioOhmstikUi) == null;
            }
        }

        private bool DownloadButtonVisible
        {
            get { return IsValidInstrument; }
        }

        /// <summary>
        /// Builds the tree once. The root horizontal panel holds the icon and a vertical group of
        /// the text, the loading message and a horizontal row of the three equal-width buttons. The
        /// root has a right margin and a right padding of 30 each. Mouse input on the panels and
        /// the icon is passed to the parent element.
        /// </summary>
        protected override void CreateChildElements()
        {
            // Create main elements
            instrumentIconElement = new LightVisualElement
            {
                StretchHorizontally = true,
                ShouldHandleMouseInput = false,
                NotifyParentOnMouseInput = true,
                Size = new Size(100, 60)
            };

            this.textElement = new TextPrimitive
            {
                Alignment = ContentAlignment.MiddleLeft,
                TextAlignment = ContentAlignment.MiddleLeft,
                Size = new Size(100, 60)
            };

            this.loadingMessageTextElement = new TextPrimitive
            {
                Alignment = ContentAlignment.MiddleLeft,
                TextAlignment = ContentAlignment.MiddleLeft,
                Size = new Size(100, 60),
                ForeColor = Color.DarkRed
            };

            // Create buttons
            refreshButtonElement = new IconButtonElement("icon_reload_") { ImageAlignment = ContentAlignment.MiddleLeft, Size = new Size(60, 60) };
            // SizeToFit scales each icon to fit its 60 by 60 button.
            refreshButtonElement.ImagePrimitive.ImageScaling = ImageScaling.SizeToFit;
            refreshButtonElement.Click += RefreshButtonElementOnClick;
            refreshButtonElement.ToolTipText = Properties.Resources.InstrumentListViewVisualItem_Refresh;

            downloadButtonElement = new IconButtonElement("icon_arrowdown_") { ImageAlignment = ContentAlignment.MiddleLeft, Size = new Size(60, 60) };
            downloadButtonElement.ImagePrimitive.ImageScaling = ImageScaling.SizeToFit;
            downloadButtonElement.Click += DownloadButtonElementOnClick;
            downloadButtonElement.ToolTipText = Properties.Resources.InstrumentListViewVisualItem_Download_Data;

            configureButtonElement = new IconButtonElement("icon_preferences_") { ImageAlignment = ContentAlignment.MiddleLeft, Size = new Size(60, 60) };
            configureButtonElement.ImagePrimitive.ImageScaling = ImageScaling.SizeToFit;
            configureButtonElement.Click += ConfigureButtonElementOnClick;
            configureButtonElement.ToolTipText = Properties.Resources.InstrumentListViewVisualItem_Configure;

            var rootLayout = new StackLayoutPanel
            {
                Orientation = Orientation.Horizontal,
                EqualChildrenWidth = false,
                ShouldHandleMouseInput = false,
                NotifyParentOnMouseInput = true,
                Margin = new Padding(0, 0, 30, 0),
                Padding = new Padding(0, 0, 30, 0)
            };

            var buttonLayoutGroup = new StackLayoutPanel
            {
                Orientation = Orientation.Horizontal,
                EqualChildrenWidth = true,
                ShouldHandleMouseInput = false,
                NotifyParentOnMouseInput = true
            };
            this.textAndButtonsLayoutGroup = new StackLayoutPanel
            {
                Orientation = Orientation.Vertical,
                EqualChildrenWidth = false,
                ShouldHandleMouseInput = false,
                NotifyParentOnMouseInput = true
            };

            // Add to layout panel
            buttonLayoutGroup.Children.Add(refreshButtonElement);
            buttonLayoutGroup.Children.Add(downloadButtonElement);
            buttonLayoutGroup.Children.Add(configureButtonElement);
            this.textAndButtonsLayoutGroup.Children.Add(this.textElement);
            this.textAndButtonsLayoutGroup.Children.Add(this.loadingMessageTextElement);
            this.textAndButtonsLayoutGroup.Children.Add(buttonLayoutGroup);
            rootLayout.Children.Add(instrumentIconElement);
            rootLayout.Children.Add(this.textAndButtonsLayoutGroup);

            // Add stuff to 'this' ViewElement
            this.Children.Add(rootLayout);

            // Call base method
            base.CreateChildElements();
        }
        #endregion

        #region Button Event Handlers
        /// <summary>
        /// Each click handler passes the bound item to the form's matching action and does nothing
        /// when no form instance exists.
        /// </summary>
        private void DownloadButtonElementOnClick(object sender, EventArgs eventArgs)
        {
            InstrumentDisplayForm.GetInstance?.HandleDownloadAction(GetInstrumentUiDataItem);
        }

        private void ConfigureButtonElementOnClick(object sender, EventArgs eventArgs)
        {
            InstrumentDisplayForm.GetInstance?.HandleConfigurationAction(GetInstrumentUiDataItem);
        }

        private void RefreshButtonElementOnClick(object sender, EventArgs eventArgs)
        {
            InstrumentDisplayForm.GetInstance?.HandleRefreshAction(GetInstrumentUiDataItem);
        }
        #endregion

        #region Instance Fields
        #region UI Elements
        private IconButtonElement configureButtonElement;
        private LightVisualElement instrumentIconElement;
        private IconButtonElement downloadButtonElement;
        #endregion

        #region Other Fields
        /// <summary>
        /// The item currently subscribed to, kept apart from Data so the getter can detect
        /// reassignment and unsubscribe from the old item.
        /// </summary>
        private InstrumentUiDataItem instrumentUiDataItem;

        /// <summary>
        /// True while InUsePropertyChanged is attached to instrumentUiDataItem.
        /// </summary>
        private bool notificationsEnabled = false;

        private IconButtonElement refreshButtonElement;
        private TextPrimitive textElement;

        // Loading screen mod./ repair
        private TextPrimitive loadingMessageTextElement;

        private StackLayoutPanel textAndButtonsLayoutGroup;
        #endregion
        #endregion
    }
}
