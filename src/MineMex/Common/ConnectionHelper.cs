using BravaRex.Common;
using BravaRex.Common.Interfaces;
using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;

namespace MineMex.Common
{
    /// <summary>
    /// Class to assist applications in managing connections to service endpoints
    /// </summary>
    internal static class ConnectionHelper
    {
        /// <summary>
        /// Connect to named pipe endpoint. Makes a call with a time and retry count specific to the XTU application and sets the connection in the library that made the call.
        /// </summary>
        /// <typeparam name="T">Service contract interface</typeparam>
        /// <param name="libraryName">Name of the library being connected. Passed for logging purposes</param>
        /// <param name="connectionUri">Uri to target</param>
        /// <param name="connectToObject">Lambda expression to execute targeting an object on the remote process</param>
        /// <param name="binding">Optional named pipe binding object to use.</param>
        /// <param name="modifyChannelFactory">Optional lambda to set additional properties on the channel factory like a client side behavior.</param>
        /// <returns>If connected, the remote interface of type T. Otherwise a null value.</returns>
        public static T ConnectToServiceEndpoint<T>(string libraryName, string connectionUri, Func<T, bool> connectToObject, NetNamedPipeBinding binding = null, Action<ChannelFactory> modifyChannelFactory = null)
             where T : class
        {
            // Each failed attempt waits 100 ms, and the attempt count is derived from the 55000 ms
            // timeout: 55000 / 100 = 550 attempts, not counting the time each call itself takes.
            const int retryDelay = 100; // ms
            const int operationTimeout = 55000; // ms
            const int retryCount = operationTimeout / retryDelay;

            int retries = 0;

            if (binding == null)
            {
                binding = new NetNamedPipeBinding() { };
            }

            // One factory serves every attempt; a fresh channel is created each time, since a
            // channel that faulted cannot be reused.
            ChannelFactory<T> factory = Environment.OSVersion.Platform == PlatformID.Unix
                ? new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), ToUnixUri(connectionUri))
                : new ChannelFactory<T>(binding, connectionUri);
            // Runs before any channel is created, so behaviors added here apply to every attempt.
            modifyChannelFactory?.Invoke(factory);

            while (retries < retryCount)
            {
                try
                {
                    // Under Mono the channel connects when it is created, so a refused connection
                    // is a failed attempt too.
                    T s = factory.CreateChannel();
                    ((IContextChannel)s).OperationTimeout = new TimeSpan(0, 0, operationTimeout / 1000);

                    // A false return counts as a failed attempt and is retried, just like an
                    // exception.
                    if (connectToObject(s))
                    {
                        Log.LogInformation("Connection established for " + libraryName);
                        return s;
                    }
                    else
                    {
                        Log.LogError("Connect call for " + libraryName + " returned false.");
                    }
                }
                catch (Exception e)
                {
                    Log.LogError("Exception occurred attempting to connect " + libraryName + " to XTU server: " + e.Message);
                }

                retries++;
                Thread.Sleep(retryDelay);
            }

            // After all 550 attempts fail, callers get null instead of an exception and must check
            // for it.
            return null;
        }

        /// <summary>
        /// Named pipes do not connect under Mono, so on Unix the service serves the same endpoint
        /// names over TCP on this machine, at the port the XtuTcpPort setting names (default 52800).
        /// </summary>
        /// <param name="connectionUri">The net.pipe endpoint.</param>
        /// <returns>The matching net.tcp endpoint.</returns>
        internal static string ToUnixUri(string connectionUri)
        {
            string port = ConfigurationManager.AppSettings["XtuTcpPort"] ?? DefaultTcpPort;
            return connectionUri.Replace("net.pipe://localhost/", "net.tcp://localhost:" + port + "/");
        }

        /// <summary>
        /// The TCP port used when no XtuTcpPort setting is given.
        /// </summary>
        internal const string DefaultTcpPort = "52800";
    }
}
