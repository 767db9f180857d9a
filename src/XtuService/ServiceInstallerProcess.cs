namespace XtuService
{
  using System.ComponentModel;
  using System.ServiceProcess;

  /// <summary>
  /// Installer class of XTU service.
  /// </summary>
  [RunInstaller(true)]
  public sealed class ServiceInstallerProcess : ServiceProcessInstaller
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceInstallerProcess"/> class.
    /// </summary>
    public ServiceInstallerProcess()
    {
      // LocalSystem means installation asks for no user name or password, and the service runs
      // with full local rights.
      this.Account = ServiceAccount.LocalSystem;
    }
  }
}
