namespace BravaRex.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unity;

    /// <summary>
    /// The process-wide Unity container behind the start-up initializers and the services that
    /// resolve their collaborators.
    /// </summary>
    public static class IoC
    {
        private static readonly IUnityContainer Container = new UnityContainer();

        /// <summary>
        /// Registers an existing instance as the default implementation of T.
        /// </summary>
        /// <typeparam name="T">The registered type.</typeparam>
        /// <param name="instance">The instance.</param>
        public static void RegisterInstance<T>(T instance)
        {
            Container.RegisterInstance<T>(instance);
        }

        /// <summary>
        /// Registers an existing instance of T under a name.
        /// </summary>
        /// <typeparam name="T">The registered type.</typeparam>
        /// <param name="name">The registration name.</param>
        /// <param name="instance">The instance.</param>
        public static void RegisterInstance<T>(string name, T instance)
        {
            Container.RegisterInstance<T>(name, instance);
        }

        /// <summary>
        /// Registers TTo as the single instance handed out for TFrom.
        /// </summary>
        /// <typeparam name="TFrom">The registered type.</typeparam>
        /// <typeparam name="TTo">The implementation, built on first resolve.</typeparam>
        public static void RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            Container.RegisterSingleton<TFrom, TTo>();
        }

        /// <summary>
        /// Registers <paramref name="to"/> as the single instance handed out for <paramref name="from"/>.
        /// </summary>
        /// <param name="from">The registered type.</param>
        /// <param name="to">The implementation, built on first resolve.</param>
        public static void RegisterSingleton(Type from, Type to)
        {
            Container.RegisterSingleton(from, to);
        }

        /// <summary>
        /// Resolves the default registration of T.
        /// </summary>
        /// <typeparam name="T">The requested type.</typeparam>
        /// <returns>The instance.</returns>
        public static T Resolve<T>()
        {
            return Container.Resolve<T>();
        }

        /// <summary>
        /// Resolves the registration of T with the given name.
        /// </summary>
        /// <typeparam name="T">The requested type.</typeparam>
        /// <param name="name">The registration name.</param>
        /// <returns>The instance.</returns>
        public static T Resolve<T>(string name)
        {
            return Container.Resolve<T>(name);
        }

        /// <summary>
        /// Resolves every registration of T, the default one included, skipping those that fail
        /// to build.
        /// </summary>
        /// <typeparam name="T">The requested type.</typeparam>
        /// <returns>The instances; empty when none is registered.</returns>
        public static IEnumerable<T> TryResolveAll<T>()
        {
            var output = new List<T>();
            foreach (var registration in Container.Registrations.Where(r => r.RegisteredType == typeof(T)).ToList())
            {
                try
                {
                    output.Add(Container.Resolve<T>(registration.Name));
                }
                catch (ResolutionFailedException e)
                {
                    Log.LogWarning(e);
                }
            }

            return output;
        }
    }
}
