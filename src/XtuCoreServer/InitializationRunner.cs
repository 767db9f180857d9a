namespace BravaRex.Core.Server
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using BravaRex.Common;

    /// <summary>
    /// Runs the <see cref="InitializationMethodAttribute"/> methods of every
    /// <see cref="InitializationFixtureAttribute"/> class in the host's assemblies, in dependency
    /// order, with their parameters bound by name.
    /// </summary>
    public static class InitializationRunner
    {
        /// <summary>
        /// Runs the initialization methods of the assemblies in the host's directory.
        /// </summary>
        /// <param name="configList">The configuration parameters.</param>
        /// <param name="libraryName">The library the parameters are for; null for any.</param>
        /// <param name="appSettings">The host's settings, read for a name the list lacks.</param>
        public static void Run(IList<ConfigurationParameter> configList, string libraryName, NameValueCollection appSettings)
        {
            Run(HostAssemblies(), configList, libraryName, appSettings);
        }

        /// <summary>
        /// Runs the initialization methods of the given assemblies. An assembly runs after the
        /// assemblies it references, and after those that implement the interfaces of an assembly
        /// it references but does not implement itself (the services before their users).
        /// </summary>
        /// <param name="assemblies">The assemblies to look in.</param>
        /// <param name="configList">The configuration parameters.</param>
        /// <param name="libraryName">The library the parameters are for; null for any.</param>
        /// <param name="appSettings">The host's settings, read for a name the list lacks.</param>
        public static void Run(IEnumerable<Assembly> assemblies, IList<ConfigurationParameter> configList, string libraryName, NameValueCollection appSettings)
        {
            var fixtures = assemblies.Distinct().ToDictionary(a => a, a => LoadableTypes(a).Where(t => t.IsDefined(typeof(InitializationFixtureAttribute), false)).ToList());
            fixtures = fixtures.Where(f => f.Value.Any()).ToDictionary(f => f.Key, f => f.Value);

            foreach (Assembly assembly in DependencyOrder(fixtures.Keys.ToList()))
            {
                foreach (MethodInfo method in fixtures[assembly].OrderBy(t => t.FullName).SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                    .Where(m => m.IsDefined(typeof(InitializationMethodAttribute), false)))
                {
                    Log.LogImportant("Running initialization method {0}.{1}", method.DeclaringType.FullName, method.Name);
                    object[] arguments = method.GetParameters().Select(p => Bind(p, configList, libraryName, appSettings)).ToArray();
                    try
                    {
                        method.Invoke(null, arguments);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                }
            }
        }

        /// <summary>
        /// Gives a parameter the value of the same name from the list, else from the settings,
        /// else its default.
        /// </summary>
        private static object Bind(ParameterInfo parameter, IList<ConfigurationParameter> configList, string libraryName, NameValueCollection appSettings)
        {
            ConfigurationParameter given = (configList ?? new List<ConfigurationParameter>()).LastOrDefault(c => c.ParameterName == parameter.Name
                && (c.LibraryName == null || libraryName == null || c.LibraryName == libraryName));
            object value = given != null ? given.ParameterValue : appSettings?[parameter.Name];
            if (value == null && given == null)
            {
                return parameter.HasDefaultValue ? parameter.DefaultValue
                    : parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
            }

            return value == null || parameter.ParameterType.IsInstanceOfType(value) ? value
                : Convert.ChangeType(value, parameter.ParameterType, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Orders the assemblies so that each comes after those it depends on; a cycle falls back
        /// to name order.
        /// </summary>
        private static IEnumerable<Assembly> DependencyOrder(IList<Assembly> assemblies)
        {
            var references = assemblies.ToDictionary(a => a, a => new HashSet<string>(a.GetReferencedAssemblies().Select(n => n.Name)));
            // Only the interfaces of the host's own assemblies count, not the framework's.
            var implemented = assemblies.ToDictionary(a => a, a => new HashSet<string>(LoadableTypes(a).Where(t => !t.IsInterface)
                .SelectMany(t => t.GetInterfaces()).Select(i => i.Assembly).Where(i => i != a && Path.GetDirectoryName(i.Location) == Path.GetDirectoryName(a.Location))
                .Select(i => i.GetName().Name)));
            Func<Assembly, Assembly, bool> dependsOn = (a, b) => references[a].Contains(b.GetName().Name)
                || (!references[b].Contains(a.GetName().Name) && implemented[b].Any(r => references[a].Contains(r) && !implemented[a].Contains(r)));

            var left = assemblies.OrderBy(a => a.GetName().Name, StringComparer.Ordinal).ToList();
            while (left.Any())
            {
                Assembly next = left.FirstOrDefault(a => !left.Any(b => b != a && dependsOn(a, b))) ?? left[0];
                left.Remove(next);
                yield return next;
            }
        }

        /// <summary>
        /// Loads the assemblies beside the host that use the initialization attributes.
        /// </summary>
        private static IEnumerable<Assembly> HostAssemblies()
        {
            string common = typeof(InitializationFixtureAttribute).Assembly.GetName().Name;
            var found = new List<Assembly>();
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    Assembly assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    if (assembly.GetReferencedAssemblies().Any(n => n.Name == common))
                    {
                        found.Add(assembly);
                    }
                }
                catch (Exception e) when (e is BadImageFormatException || e is FileLoadException || e is FileNotFoundException)
                {
                    // Not a managed assembly of this host.
                }
            }

            return found;
        }

        /// <summary>
        /// Gives the types of an assembly that load; types whose dependencies are missing on this
        /// host are left out.
        /// </summary>
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
