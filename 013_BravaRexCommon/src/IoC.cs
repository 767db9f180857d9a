namespace BravaRex.Common
{
    using System.Collections.Generic;
    using System.Linq;
    using Unity;
    using Unity.Lifetime;

    /// <summary>
    /// The service's one Unity container, behind static calls.
    /// </summary>
    public static class IoC
    {
        private static readonly IUnityContainer Container = new UnityContainer();

        /// <summary>
        /// Registers an instance as the default one of its type.
        /// </summary>
        /// <typeparam name="T">The registered type.</typeparam>
        /// <param name="instance">The instance.</param>
        public static void RegisterInstance<T>(T instance)
        {
            Container.RegisterInstance<T>(instance);
        }

        /// <summary>
        /// Registers an instance under a name.
        /// </summary>
        /// <typeparam name="T">The registered type.</typeparam>
        /// <param name="name">The name.</param>
        /// <param name="instance">The instance.</param>
        public static void RegisterInstance<T>(string name, T instance)
        {
            Container.RegisterInstance<T>(name, instance);
        }

        /// <summary>
        /// Registers a type that is built once, on first resolution, for an interface.
        /// </summary>
        /// <typeparam name="TFrom">The interface.</typeparam>
        /// <typeparam name="TTo">The implementing type.</typeparam>
        public static void RegisterSingleton<TFrom, TTo>()
            where TTo : TFrom
        {
            Container.RegisterType<TFrom, TTo>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Resolves the default registration of a type.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <returns>The instance.</returns>
        public static T Resolve<T>()
        {
            return Container.Resolve<T>();
        }

        /// <summary>
        /// Resolves every named registration of a type; none gives an empty sequence.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <returns>The instances.</returns>
        public static IEnumerable<T> TryResolveAll<T>()
        {
            return Container.ResolveAll<T>().ToList();
        }
    }
}
