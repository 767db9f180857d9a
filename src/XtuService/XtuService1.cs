namespace XtuService
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.ServiceProcess;
  using Microsoft.Win32;
  using global::BravaRex.Common;
  using global::BravaRex.Core.Server;

  /// <summary>
  /// XTU service implementation.
  /// </summary>
  public class XtuService1 : ServiceBase
  {
    /// <summary>
    /// The core server
    /// </summary>
    private static CoreServer coreServer;

    /// <summary>
    /// The default library configuration.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Considered harmful.")]
    private static List<ConfigurationParameter> defaultLibraryConfiguration;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Runs once per process, so every XtuService1 instance shares one server and its start
    /// configuration.
    /// </summary>
    static XtuService1()
    {
      coreServer = new CoreServer();
      defaultLibraryConfiguration = new List<ConfigurationParameter>
        {
          new ConfigurationParameter
          {
            LibraryName = null,
            ParameterName = "runningAsService",
            ParameterValue = true
          }
        };
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XtuService1"/> class.
    /// </summary>
    public XtuService1()
    {
      // Lets the server end the service itself; Stop goes through the Service Control Manager,
      // which then calls OnStop.
      coreServer.ServiceStopRequested += () => this.Stop();
      this.InitializeComponent();
    }

    /// <summary>
    /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
    /// </summary>
    /// <param name="args">Data passed by the start command.</param>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1131:UseReadableConditions", Justification = "Needed to assure QA.")]
    protected override void OnStart(string[] args)
    {
      // The server is initialized with the service flag before Start, and SessionEnded is hooked
      // before the server starts.
      coreServer.Initialize(defaultLibraryConfiguration);
      SystemEvents.SessionEnded += this.SessionEnded;

      coreServer.Start();
    }

    /// <summary>
    /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
    /// </summary>
    protected override void OnStop()
    {
      // The server is stopped before it is disposed. OnStop is reached from the Service Control
      // Manager, also when ServiceStopRequested or SessionEnded asks it to Stop.
      coreServer.Stop();
      coreServer.Dispose();
      this.Dispose();
    }

    /// <summary>
    /// Raises the <see cref="E:SessionEnded" /> event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="SessionEndedEventArgs"/> instance containing the event data.</param>
    private void SessionEnded(object sender, SessionEndedEventArgs e)
    {
      // Unhooks first, so a repeated SessionEnded event does not run the stop and dispose sequence
      // again; Stop tells the Service Control Manager, which then calls OnStop.
      SystemEvents.SessionEnded -= this.SessionEnded;
      this.Stop();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// Disposes of the specified disposing.
    /// </summary>
    /// <param name="disposing">
    /// true if managed resources should be disposed;
    /// otherwise, false.
    /// </param>
    /// <remarks>
    /// Dispose the unmanaged resources plus the components if disposing is true.
    /// </remarks>
    protected override void Dispose(bool disposing)
    {
      // Managed components are released only on an explicit Dispose call, not from a finalizer.
      if (disposing)
      {
        if (this.components != null)
        {
          this.components.Dispose();
        }
      }

      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.ServiceName = "XTUService";
    }
    #endregion
  }
}
