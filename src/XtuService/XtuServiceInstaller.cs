namespace XtuService
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Configuration.Install;
  using System.Diagnostics.CodeAnalysis;
  using System.ServiceProcess;

  /// <summary>
  /// XTU Service Installer implementation.
  /// </summary>
  [RunInstaller(true)]
  public sealed class XtuServiceInstaller : ServiceInstaller
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="XtuServiceInstaller"/> class.
    /// </summary>
    public XtuServiceInstaller()
    {
      // Automatic start means the service starts at boot without a manual start command.
      this.ServiceName = "XTUService";
      this.DisplayName = "Intel(R) Extreme Tuning Utility Service";
      this.Description = string.Empty;
      this.StartType = ServiceStartMode.Automatic;
    }

    /// <summary>
    /// Installs the specified undo.
    /// </summary>
    /// <param name="undo">if set to <c>true</c> [undo].</param>
    /// <param name="args">The list of arguments.</param>
    [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.IO.TextWriter.WriteLine(System.String)", Justification = "Reviewed."), SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1130:UseLambdaSyntax", Justification = "Reviewed.")]
    public static void Install(bool undo, string[] args)
    {
      try
      {
        Console.WriteLine(undo ? "uninstalling" : "installing");
        using (var inst = new AssemblyInstaller(typeof(Program).Assembly, args))
        {
          // The same state dictionary is passed to Install, Commit and Rollback, so it holds what
          // has to be undone.
          IDictionary state = new Hashtable();
          // A fresh install context is used rather than reusing a previous one.
          inst.UseNewContext = true;
          try
          {
            if (undo)
            {
              inst.Uninstall(state);
            }
            else
            {
              inst.Install(state);
              // Commit runs only after Install has finished without an exception.
              inst.Commit(state);
            }
          }
          catch (Exception ex)
          {
            Console.Error.WriteLine(ex.ToString());
            // A failing rollback is ignored, so the first exception is the one rethrown.
            try
            {
              inst.Rollback(state);
            }
            catch
            {
            }

            throw;
          }
        }
      }
      catch (Exception e)
      {
        // The message is printed here, and the failure goes on to Main, which returns -1.
        Console.Error.WriteLine(e.Message);
        throw;
      }
    }
  }
}
