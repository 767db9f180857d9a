/*
 * Sets up the application's services in the IoC container at startup. One
 * ApplicationPersistenceDevice object is registered under two interfaces, and every other service
 * interface is mapped to a singleton implementation.
 */
using BravaRex.Common;
using BravaRex.HardwareAccess;
using BravaRex.HardwareAccessInterfaces;

namespace BravaRex.XtuApplication
{
    [InitializationFixture]
    internal static class ApplicationUnityInitializer
    {
        /// <summary>
        /// Formally initialize the unity IOC container and its dependants within this service.
        /// </summary>
        [InitializationMethod]
        public static void Initialize()
        {
            // Bind persistence device
            ApplicationPersistenceDevice appPersistence = new ApplicationPersistenceDevice();
            // The same instance is registered again below as IAppPersistenceDevice. Control writes
            // it receives as a hardware device and the load, commit and clear calls therefore
            // share one set of caches.
            IoC.RegisterInstance<IHardwareAccessDevice>("AppPersistence", appPersistence);

            // bind service boundary classes

            IoC.RegisterInstance<IAppPersistenceDevice>(appPersistence);
            IoC.RegisterSingleton<IApplicationPersistence, ApplicationPersistence>();

            // ControlFilter's constructor asserts a non-null IPlatformInformation, so that service
            // must be available when the filter is first built.
            IoC.RegisterSingleton<IControlFilter, ControlFilter>();

            IoC.RegisterSingleton<ITuningAggregation, TuningAggregation>();
            IoC.RegisterSingleton<IDerivedControls, DerivedControls>();
            IoC.RegisterSingleton<IDependencyResolution, DependencyResolution>();
            IoC.RegisterSingleton<IOneWayRunTimeControls, OneWayRunTimeControls>();
            IoC.RegisterSingleton<IActivationOrdering, ActivationOrdering>();

            IoC.RegisterSingleton<ITuning, XtuTuning>();
            IoC.RegisterSingleton<IMonitoring, XtuMonitoring>();
            IoC.RegisterSingleton<IServiceInformation, ServiceInformation>();
            IoC.RegisterSingleton<IGraphicsDriverResetAgent, GraphicsDriverResetAgent>();

            return;
        }
    }
}
