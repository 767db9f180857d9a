namespace XtuCLI
{
    using System;
    using System.Windows;

    /// <summary>
    /// Starts the window.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the main window until it closes.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            new Application().Run(new MainWindow());
        }
    }
}
