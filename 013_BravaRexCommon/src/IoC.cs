namespace BravaRex.Common
{
    using Unity;

    /// <summary>
    /// The program's one container: registrations and resolution.
    /// </summary>
    public static partial class IoC
    {
        private static readonly IUnityContainer Container = new UnityContainer();

        /// <summary>
        /// Registers one shared instance of TTo for TFrom.
        /// </summary>
        public static void RegisterSingleton<TFrom, TTo>()
            where TTo : TFrom
        {
            Container.RegisterSingleton<TFrom, TTo>();
        }

        /// <summary>
        /// Resolves a type.
        /// </summary>
        public static T Resolve<T>()
        {
            return Container.Resolve<T>();
        }
    }
}
