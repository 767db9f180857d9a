/*
 * Reads command-line flags, then either installs or uninstalls the service through
 * XtuServiceInstaller, or, with no flags, hands an XtuService1 to the Service Control Manager; the
 * exit code is 0 on success and -1 when an exception escapes.
 */
namespace XtuService
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.ServiceProcess;

  /// <summary>
  /// Main program implementation of XTU Service.
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// Main app.
    /// </summary>
    /// <param name="args">Command line arguments.</param>
    /// <returns>Status code.</returns>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1128:PutConstructorInitializersOnOwnLine", Justification = "Reviewed.")]
    public static int Main(string[] args)
    {
      bool shouldInstall = false, shouldUninstall = false;
      bool rethrow = false;

      int returnCode;
      try
      {
        if (args != null)
        {
          foreach (string t in args)
          {
            // An unknown argument stops at once with exit code 0, before any install or uninstall
            // starts, so "-i -x" installs nothing.
            switch (t)
            {
              case "-i":
              case "-install":
                shouldInstall = true;
                break;

              case "-u":
              case "-uninstall":
                shouldUninstall = true;
                break;

              default:
                Console.Error.WriteLine("Argument not expected: " + t);
                return 0;
            }
          }
        }

        // Uninstall takes precedence, so "-i -u" only uninstalls; the full argument array is also
        // passed on to the installer.
        if (shouldUninstall)
        {
          XtuServiceInstaller.Install(true, args);
        }
        else if (shouldInstall)
        {
          XtuServiceInstaller.Install(false, args);
        }
        else
        {
          // With null or empty args this call blocks until the service stops.
          ServiceBase.Run(new XtuService1());
        }

        returnCode = 0;
      }
      catch (Exception e)
      {
        if (rethrow)
        {
          throw;
        }

        Console.Error.WriteLine(e.Message);
        // A failing install or uninstall reaches here too.
        returnCode = -1;
      }

      return returnCode;
    }
  }
}
