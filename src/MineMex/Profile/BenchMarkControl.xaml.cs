/*
 * A WPF user control that starts and stops benchmarks through the shared BenchMarkControlLibrary
 * singleton. It passes that library's start, progress, completion and failure events on to its own
 * events for the hosting view. The constructor prepares the library, binds the markup to it and
 * hooks its events, and the two click handlers call MultipleRun and StopBench(true). The public
 * properties let a host restyle, resize, relabel, enable or hide the run and stop buttons without
 * reaching into the markup.
 */
namespace MineMex.Profile
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BenchmarkingControl.xaml
    /// </summary>
    public partial class BenchMarkControl : UserControl
    {
        /// <summary>
        /// Every control instance gets the same singleton, so run state and results are shared by
        /// all controls that exist at once.
        /// </summary>
        private IBenchMarkControlLibrary benchMarkControlLib = BenchMarkControlLibrary.Instance;

        public BenchMarkControl()
        {
            // Initialize runs before InitializeComponent, so RunBenchEnabled is already true and
            // StopBenchEnabled collapsed when the markup is built and bound; the library hooks the
            // underlying benchmark events only on its first call.
            benchMarkControlLib.Initialize();
            this.InitializeComponent();
            // Bindings in the markup resolve against the shared library, so its PropertyChanged
            // notifications drive the buttons' state.
            this.DataContext = benchMarkControlLib;
            // Each handler below only forwards to this control's event of the same kind. Every
            // constructed control adds its own hooks, so each one forwards library events to its
            // own subscribers.
            benchMarkControlLib.BenchmarkStarted += this.OnBenchStart;
            benchMarkControlLib.BenchmarkfullRunCompleted += this.OnBenchmarkfullRunCompleted;
            benchMarkControlLib.BenchmarkFailed += this.OnBenchmarkingLibFailed;
            benchMarkControlLib.BenchMarkPercentDone += this.OnBenchMarkPercentDone;
        }

        /// <summary>
        /// Raised after the library has started the first run of a benchmark.
        /// </summary>
        public event Action OnBenchmarkRunStarted;

        /// <summary>
        /// Carries the best score, peak frequency and peak temperature saved when all runs of a
        /// benchmark completed.
        /// </summary>
        public event Action<XtuBenchmarkData> OnBenchMarkingRunCompleted;

        /// <summary>
        /// Carries BenchmarkCanceledByUser after the stop button, or BenchmarkFailed when a run
        /// fails to start or the benchmark library reports a failure.
        /// </summary>
        public event Action<BenchMarkFailure> OnBenchmarkRunFailed;

        /// <summary>
        /// Carries percent done: 0 at start or stop, then 5, 10 and on up to 95 for a 20-run
        /// benchmark. 100 is never sent; the completion event follows instead.
        /// </summary>
        public event Action<double> OnBenchMarkRunProgress;

        /// <summary>
        /// This property and the ones that follow pass straight through to the run or stop button
        /// or its text element, and each getter reads that element's current value.
        /// </summary>
        public Style BenchMarkRunButtonStyle
        {
            get
            {
                return this.RunBenchmark.Style;
            }

            set
            {
                this.RunBenchmark.Style = value;
            }
        }

        public string BenchMarkRunButtonText
        {
            get
            {
                return this.BenchMarkRunButtontext.Text;
            }

            set
            {
                this.BenchMarkRunButtontext.Text = value;
            }
        }

        public double BenchMarkRunButtonHeight
        {
            get
            {
                return this.RunBenchmark.Height;
            }

            set
            {
                this.RunBenchmark.Height = value;
            }
        }

        public double BenchMarkRunButtonWidth
        {
            get
            {
                return this.RunBenchmark.Width;
            }

            set
            {
                this.RunBenchmark.Width = value;
            }
        }

        public bool BenchMarkRunButtonIsEnabled
        {
            get
            {
                return this.RunBenchmark.IsEnabled;
            }

            set
            {
                // The icon image follows the button's enabled state, but the getter reports only
                // the button's.
                this.RunBenchmark.IsEnabled = value;
                this.XtuRunIconImage.IsEnabled = value;
            }
        }

        public bool BenchMarkStopButtonIsEnabled
        {
            get
            {
                return this.StopBenchmark.IsEnabled;
            }

            set
            {
                this.StopBenchmark.IsEnabled = value;
                this.XtuStopIconImage.IsEnabled = value;
            }
        }

        public Visibility BenchMarkRunButtonVisibility
        {
            get
            {
                return this.RunBenchmark.Visibility;
            }

            set
            {
                // The icon image is shown or hidden along with the button.
                this.RunBenchmark.Visibility = value;
                this.XtuRunIconImage.Visibility = value;
            }
        }

        public Visibility BenchMarkStopButtonVisibility
        {
            get
            {
                return this.StopBenchmark.Visibility;
            }

            set
            {
                this.StopBenchmark.Visibility = value;
                this.XtuStopIconImage.Visibility = value;
            }
        }

        public Style BenchMarkStopButtonStyle
        {
            get
            {
                return this.StopBenchmark.Style;
            }

            set
            {
                this.StopBenchmark.Style = value;
            }
        }

        public string BenchMarkStopButtonText
        {
            get
            {
                return this.BenchMarkStopButtontext.Text;
            }

            set
            {
                this.BenchMarkStopButtontext.Text = value;
            }
        }

        public double BenchMarkStopButtonHeight
        {
            get
            {
                return this.StopBenchmark.Height;
            }

            set
            {
                this.StopBenchmark.Height = value;
            }
        }

        public double BenchMarkStopButtonWidth
        {
            get
            {
                return this.StopBenchmark.Width;
            }

            set
            {
                this.StopBenchmark.Width = value;
            }
        }

        private void OnBenchStart()
        {
            // The library event is dropped when no host has subscribed.
            if (this.OnBenchmarkRunStarted != null)
            {
                this.OnBenchmarkRunStarted();
            }
        }

        private void OnBenchmarkfullRunCompleted(XtuBenchmarkData benchResults)
        {
            if (this.OnBenchMarkingRunCompleted != null)
            {
                this.OnBenchMarkingRunCompleted(benchResults);
            }
        }

        private void OnBenchmarkingLibFailed(BenchMarkFailure failure)
        {
            if (this.OnBenchmarkRunFailed != null)
            {
                this.OnBenchmarkRunFailed(failure);
            }
        }

        private void RunBenchmark_Click(object sender, RoutedEventArgs e)
        {
            // Only the first run starts here; each later run is chained from the library's
            // completion callback.
            benchMarkControlLib.MultipleRun();
        }

        private void StopBenchmark_Click(object sender, RoutedEventArgs e)
        {
            // Passing true makes the library report BenchmarkCanceledByUser rather than
            // BenchmarkFailed. The call blocks until the monitor thread ends and any p95-bench
            // process has exited.
            benchMarkControlLib.StopBench(true);
        }

        private void OnBenchMarkPercentDone(double progressDone)
        {
            if (this.OnBenchMarkRunProgress != null)
            {
                this.OnBenchMarkRunProgress(progressDone);
            }
        }
    }
}
