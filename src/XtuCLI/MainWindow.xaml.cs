/*
 * A topmost WPF window that runs a benchmark through BenchMarkControl, shows its score, peak CPU
 * frequency and peak temperature, and lets the user upload the result through HwbotControl. The
 * constructor wires the control events. A run start swaps the score grid for a spinner and
 * disables CloseButton. Completion or failure writes the labels, sets whether upload is allowed
 * and swaps the grids back. Each label or grid change is posted through Dispatcher.BeginInvoke, so
 * the handlers can be raised from any thread. The title-bar close is greyed out, so the window
 * closes through Exit_onClick or a message hooked in WndProc.
 */
namespace XtuCLI
{
    using MineMex.Profile;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Interop;
    using MessageBox = System.Windows.MessageBox;

    /// <summary>
    /// Defines the <see cref="MainWindow" />
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Message number that WndProc treats as a close request when it reaches this window's
        /// hook.
        /// </summary>
        private const int WM_XTUBENCHMARK_CLOSE = 0x0801;
        /// <summary>
        /// System-menu command id of the Close entry, passed to EnableMenuItem in Window_Loaded.
        /// </summary>
        private const uint SC_CLOSE = 0xF060;
        /// <summary>
        /// MF_BYCOMMAND makes EnableMenuItem read SC_CLOSE as a command id rather than a menu
        /// position. The other two flags are OR-ed with it to grey out and disable the item.
        /// </summary>
        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_GRAYED = 0x00000001;
        private const uint MF_DISABLED = 0x00000002;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Must run first, because it creates the named controls that the following lines size,
            // toggle and subscribe to.
            this.InitializeComponent();
            Topmost = true;
            HwbotControl.HwBotButtonWidth = 200;
            HwbotControl.HwBotButtonHeight = 25;

            this.BenchMarkControl.Width = 200;
            this.BenchMarkControl.Height = 25;

            // Hide Grid on Main Window
            this.ScoreGrid.Visibility = System.Windows.Visibility.Visible;
            // Starts in the same grid state that UpdateSpinnerVisibility(false) produces: scores
            // visible, spinner hidden.
            this.SpinnerGrid.Visibility = System.Windows.Visibility.Hidden;

            // Upload stays off until a run completes. CaptureBenchResults turns it on and every
            // failure path turns it off again.
            this.HwbotControl.IsEnabled = false;
            this.BenchMarkControl.IsEnabled = true;

            // Start, completion and failure events drive the spinner and the result labels. Upload
            // status comes back through uploadBenchMarkResult.
            this.BenchMarkControl.OnBenchmarkRunStarted += this.OnBenchControlStart;
            this.BenchMarkControl.OnBenchMarkingRunCompleted += this.CaptureBenchResults;
            this.BenchMarkControl.OnBenchmarkRunFailed += this.OnBenchmarkingRunningFail;
            this.HwbotControl.ProfileUploadStatus += this.uploadBenchMarkResult;
            // SourceInitialized fires once the window handle exists, which the HwndSource hook
            // needs. Loaded fires later and is used for the system-menu change.
            this.SourceInitialized += this.win_SourceInitialized;

            this.Loaded += this.Window_Loaded;
        }

        /// <summary>
        /// Win32 imports used only by Window_Loaded to grey out the Close command.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hwnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        /// <summary>
        /// Static, so it is shared by every MainWindow instance. CaptureBenchResults copies the
        /// latest completed run's three values into it.
        /// </summary>
        private static XtuBenchmarkData benchmarkRunResult;

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Disable Close button
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Passing false returns the window's own system menu for changing, not a reset copy. A
            // zero handle skips the change, and the title-bar X then stays usable.
            IntPtr hmenu = GetSystemMenu(hwnd, false);
            if (hmenu != IntPtr.Zero)
            {
                // Greying SC_CLOSE by command disables the system-menu Close entry and the
                // title-bar X together. Nothing re-enables it, so the window closes
                // only through CloseButton or WM_XTUBENCHMARK_CLOSE.
                EnableMenuItem(hmenu, SC_CLOSE, MF_BYCOMMAND | MF_GRAYED | MF_DISABLED);
            }
        }

        /// <summary>
        /// Only shows the spinner. The labels keep their previous values behind the hidden score
        /// grid until the run ends.
        /// </summary>
        private void OnBenchControlStart()
        {
            this.UpdateSpinnerVisibility(true);
        }

        /// <summary>
        /// Updates the visibility property of the grid controls.
        /// </summary>
        /// <param name="spinnerVisible">Whether the spinner is visible or not.</param>
        private void UpdateSpinnerVisibility(bool spinnerVisible)
        {
            if (spinnerVisible)
            {
                // The dispatcher runs posted work in order. So in CaptureBenchResults and
                // OnBenchmarkingRunningFail, the label updates posted earlier run before the grids
                // swap back.
                this.Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
                {
                    // Hide Grid on Main Window
                    this.ScoreGrid.Visibility = System.Windows.Visibility.Hidden;
                    this.SpinnerGrid.Visibility = System.Windows.Visibility.Visible;
                    // Disable Close button
                    this.CloseButton.IsEnabled = false;
                });
            }
            else
            {
                this.Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
                {
                    // Hide Grid on Main Window
                    this.ScoreGrid.Visibility = System.Windows.Visibility.Visible;
                    this.SpinnerGrid.Visibility = System.Windows.Visibility.Hidden;
                    // Enable Close button
                    this.CloseButton.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Resets or marks the three labels, disables upload, then always restores the score grid
        /// and re-enables CloseButton.
        /// </summary>
        private void OnBenchmarkingRunningFail(BenchMarkFailure failure)
        {
            switch (failure)
            {
                // Only BenchmarkFailed shows "Error". Every other failure resets
                // the fields to the initial "--".
                case BenchMarkFailure.BenchmarkCanceledByUser:
                    this.Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
                    {
                        this.benchmarkingScore.Text = "--";
                        this.maximumFrequency.Text = "--";
                        this.highestCpuTemperature.Text = "--";
                        this.HwbotControl.IsEnabled = false;
                    });
                    break;
                case BenchMarkFailure.BenchmarkFailed:
                    this.Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
                    {
                        this.benchmarkingScore.Text = "Error";
                        this.maximumFrequency.Text = "Error";
                        this.highestCpuTemperature.Text = "Error";
                        this.HwbotControl.IsEnabled = false;
                    });
                    break;
                default:
                    this.Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
                    {
                        this.benchmarkingScore.Text = "--";
                        this.maximumFrequency.Text = "--";
                        this.highestCpuTemperature.Text = "--";
                        this.HwbotControl.IsEnabled = false;
                    });
                    break;
            }

            // Runs after every case, so a failed or cancelled run never leaves the spinner
            // showing.
            this.UpdateSpinnerVisibility(false);
        }

        /// <summary>
        /// Updates the score in the labels
        /// </summary>
        /// <param name="benchResults">The XtuBenchmarkData amd score results after the run ends</param>
        private void CaptureBenchResults(XtuBenchmarkData benchResults)
        {
            this.Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
            {
                // Score is shown as is; frequency and temperature are rounded to two decimals. For
                // example, 4321.456 becomes "4321.46 MHz" and 78.3 becomes "78.3 °C", because
                // trailing zeros are not padded.
                this.benchmarkingScore.Text = benchResults.BenchmarkScore+ " Marks";
                this.maximumFrequency.Text = Math.Round(benchResults.MaxCpuFrequency, 2) + " MHz";
                this.highestCpuTemperature.Text = Math.Round(benchResults.HighestCpuTemperature, 2) + " °C";
                // Upload becomes possible only after a successful run.
                this.HwbotControl.IsEnabled = true;
            });

            // These copies run at once on the raising thread, not inside the posted delegate, so
            // they can finish before the labels change.
            benchmarkRunResult.BenchmarkScore = benchResults.BenchmarkScore;
            benchmarkRunResult.MaxCpuFrequency = benchResults.MaxCpuFrequency;
            benchmarkRunResult.HighestCpuTemperature = benchResults.HighestCpuTemperature;

            this.UpdateSpinnerVisibility(false);
        }

        /// <summary>
        /// raised CLI app close event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Exit_onClick(object sender, RoutedEventArgs e)
        {
            // Close() works here even though the title-bar Close is greyed out; greying only
            // affects the system menu.
            this.Close();
        }

        /// <summary>
        /// Gets the selected profiles in the file directory.
        /// </summary>
        /// <param name="sender">The caller.</param>
        /// <param name="e">The events arguments</param>
        private void ImportTextBlock_OnClick(object sender, RoutedEventArgs e)
        {
            // WinForms dialog used from WPF. Multiple selection is allowed, but only one path is
            // kept, as the loop below shows.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = true;
            // No Filter is set, so every file type is listed. DefaultExt is only appended when a
            // typed name has no extension.
            ofd.DefaultExt = ".xtu";
            // Opens in an "Intel XTU Profiles" folder under the user's Documents folder.
            ofd.InitialDirectory =
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "Intel XTU Profiles");

            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.None)
            {
                foreach (string filePath in ofd.FileNames)
                {
                    // Each selected path overwrites the text, so with several files chosen the
                    // last one in FileNames is what remains.
                    this.ImportTextBlock.Text = Path.GetFullPath(filePath);
                }
            }
        }

        /// <summary>
        /// Called directly on the thread that raises ProfileUploadStatus, without the dispatcher.
        /// The modal box blocks that thread until it is dismissed.
        /// </summary>
        private void uploadBenchMarkResult(HwbotProfileUploadStatus statuscode)
        {
            string message = "";
            string title = "";
            // Every status except HWBOT_UPLOAD_SUCCESSFUL shares the same message and differs only in the
            // title.
            switch (statuscode)
            {
                case HwbotProfileUploadStatus.HWBOT_UPLOAD_SUCCESSFUL:
                    message = "The profile has been uploaded to HWBOT.Please check your open browser to view this submission.";
                    title = "Upload Succeeded";
                    break;
                case HwbotProfileUploadStatus.HWBOT_UPLOAD_INVALID_PROFILE:
                    message = "Upload the profile to HWBOT has been failed. Please check your network or browser setting.";
                    title = "Invalid Profile";
                    break;
                case HwbotProfileUploadStatus.HWBOT_UPLOAD_INVALID_URL:
                    message = "Upload the profile to HWBOT has been failed. Please check your network or browser setting.";
                    title = "Invalid URL";
                    break;
                case HwbotProfileUploadStatus.HWBOT_UPLOAD_NO_DEFAULT_BROWSER:
                    message = "Upload the profile to HWBOT has been failed. Please check your network or browser setting.";
                    title = "HWBOT Upload NO Default Browser";
                    break;
                case HwbotProfileUploadStatus.HWBOT_UPLOAD_EXCEPTION:
                    message = "Upload the profile to HWBOT has been failed. Please check your network or browser setting.";
                    title = "Upload Exception";
                    break;
                case HwbotProfileUploadStatus.HWBOT_UPLOAD_FAILED:
                    message = "Upload the profile to HWBOT has been failed. Please check your network or browser setting.";
                    title = "Upload Failed";
                    break;
                // Status values not listed above get the same title as HWBOT_UPLOAD_FAILED.
                default:
                    message = "Upload the profile to HWBOT has been failed. Please check your network or browser setting.";
                    title = "Upload Failed";
                    break;
            }
            MessageBox.Show(message, title);
        }

        /// <summary>
        /// admin right requires the app quit, it is not support by Win7
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void win_SourceInitialized(object sender, EventArgs e)
        {
            // The cast gives null if the window has no Win32-backed presentation source, and then
            // no hook is installed.
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                // Added once, when the handle is created, so WndProc sees every message for the
                // lifetime of the window.
                source.AddHook(this.WndProc);
            }
        }

        /// <summary>
        /// admin right requires the app quit, it is not support by Win7
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only WM_XTUBENCHMARK_CLOSE is acted on. handled is never set, so WPF's normal
            // processing still runs for every message, including this one.
            switch (msg)
            {
                case WM_XTUBENCHMARK_CLOSE:
                    {
                        this.Close();
                        break;
                    }
            }

            // A zero return is used for every message.
            return IntPtr.Zero;
        }
    }
}
