namespace MineMex
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using MineMex.Profile;

    /// <summary>
    /// This class launches HWBOT url fetching in the profile
    /// </summary>
    public partial class HwbotControl : UserControl
    {
        /// <summary>
        /// The profile name
        /// </summary>
        private string setProfileName;

        /// <summary>
        /// Occurs when [profile upload status].
        /// </summary>
        public event System.Action<HwbotProfileUploadStatus> ProfileUploadStatus = delegate { };

        /// <summary>
        /// Initializes a new instance of the <see cref="HwbotControl"/> class. 
        /// </summary>
        public HwbotControl()
        {
            // InitializeComponent creates HwbotButton and HwbotButtontext, so it must run before
            // any of the button properties below are read or set.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the name of the set profile.
        /// </summary>
        /// <value>
        /// The name of the set profile.
        /// </value>
        public string SetProfileName
        {
            // Write-only; CompareOnline passes whatever value was last set here, or null if it was
            // never set.
            set { this.setProfileName = value; }
        }

        /// <summary>
        /// Gets or sets the hw bot button style.
        /// </summary>
        /// <value>
        /// The hw bot button style.
        /// </value>
        public Style HwBotButtonStyle 
        { 
            get
            {
                // The button properties keep no state of their own, so reading one returns the
                // button's current value.
                return this.HwbotButton.Style;
            }
            
            set
            {
                this.HwbotButton.Style = value;
            }
        }

        /// <summary>
        /// Gets or sets the hw bot button visibility.
        /// </summary>
        /// <value>
        /// The hw bot button visibility.
        /// </value>
        public Visibility HwBotButtonVisibility
        {
            get
            {
                return this.HwbotButton.Visibility;
            }

            set
            {
                this.HwbotButton.Visibility = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hw bot button is enable].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hw bot button is enable]; otherwise, <c>false</c>.
        /// </value>
        public bool HwBotButtonIsEnable
        {
            get
            {
                return this.HwbotButton.IsEnabled;
            }

            set
            {
                this.HwbotButton.IsEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the hw bot run button text.
        /// </summary>
        /// <value>
        /// The hw bot run button text.
        /// </value>
        public string HwBotRunButtonText
        {
            get
            {
                // The text lives in the HwbotButtontext element, not in the button's Content.
                return this.HwbotButtontext.Text;
            }

            set            
            {
                this.HwbotButtontext.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the hw bot button.
        /// </summary>
        /// <value>
        /// The height of the hw bot button.
        /// </value>
        public double HwBotButtonHeight
        {
            get
            {
                return this.HwbotButton.Height;
            }

            set
            {
                this.HwbotButton.Height = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the hw bot button.
        /// </summary>
        /// <value>
        /// The width of the hw bot button.
        /// </value>
        public double HwBotButtonWidth
        {
            get
            {
                return this.HwbotButton.Width;
            }

            set
            {
                this.HwbotButton.Width = value;
            }
        }

        /// <summary>
        /// Launches HWBOT with the benchmark data
        /// </summary>
        /// <param name="sender">sender identifier</param>
        /// <param name="e">Routed event arguments</param>
        private void CompareOnline(object sender, RoutedEventArgs e)
        {
            // The shared library instance is used, so every control uploads through the same
            // object.
            BenchMarkControlLibrary benchmarkControlLibrary = BenchMarkControlLibrary.Instance;

            // This call completes before the status is raised, so subscribers only ever receive a
            // finished result.
            HwbotProfileUploadStatus uploadHwBotStatus = benchmarkControlLibrary.CompareOnline(this.setProfileName);

            // The event starts with an empty handler, so it is not null when no subscriber has
            // been added.
            if (this.ProfileUploadStatus != null)
            {
                this.ProfileUploadStatus(uploadHwBotStatus);
            }
        }
    }
}
