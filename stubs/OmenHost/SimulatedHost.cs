// Stand-in for the Windows host of the updates module (011): records program requests, runs none.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace IXVEVO.Omen.CommonLib
{
    /// <summary>
    /// Stands in for the Windows host where the installer runs elsewhere: every program request is
    /// recorded and nothing runs, so no firmware is flashed, no task is created and nothing
    /// restarts. schtasks keeps its task names here, so a query finds a task created before; any
    /// other program ends with exit code 0.
    /// </summary>
    public class SimulatedHost
    {
        private readonly List<string> requests = new List<string>();
        private readonly HashSet<string> tasks = new HashSet<string>();

        /// <summary>
        /// Gets the requests made, each as "program arguments", in order.
        /// </summary>
        public IReadOnlyList<string> Requests
        {
            get { lock (requests) { return requests.ToArray(); } }
        }

        public int Run(string fileName, string arguments)
        {
            lock (requests)
            {
                requests.Add(fileName + " " + arguments);
                if (Path.GetFileNameWithoutExtension(fileName) != "schtasks")
                {
                    return 0;
                }

                var task = Regex.Match(arguments, "/TN \"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value;
                var action = arguments.Split(' ')[0].ToLowerInvariant();
                if (action == "/create")
                {
                    tasks.Add(task);
                    return 0;
                }

                return (action == "/delete" ? tasks.Remove(task) : tasks.Contains(task)) ? 0 : 1;
            }
        }
    }
}
