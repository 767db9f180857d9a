/*
 * Provides version strings for the service, SDK, driver and client, along with a session Guid, an
 * interface level and the available system info items. IsEngineeringSample returns a string, not a
 * bool.
 */
using System;
using System.Collections.Generic;

namespace MineMex.ServiceInfo
{
    public interface IOverclockingServiceInfo
    {
        string GetOverclockingServiceVersion();
        string GetOverclockingSdkVersion();
        string GetOverclockingDriverVersion();
        Guid GetOverclockingServiceSessionId();
        string GetOverclockingClientVersion();
        string IsEngineeringSample();
        List<ClientSystemInfoItem> GetAvailableSystemInfo();
        uint GetInterfaceLevel();
    }
}
