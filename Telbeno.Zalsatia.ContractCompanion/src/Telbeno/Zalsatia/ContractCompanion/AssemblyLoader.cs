/*
 * Hooks the current AppDomain's assembly resolution so that assemblies the runtime cannot find are
 * loaded from the configured Telbeno folder. InterceptResolves must run first, because it stores
 * the folder that the fallback lookup reads and then subscribes the handler. StopInterceptResolves
 * unsubscribes it. The handler first looks for a code base in the requesting assembly's
 * references, then builds a path in the folder from the requested simple name.
 */
using System;
using System.IO;
using System.Reflection;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.ContractCompanion
{
    public static class AssemblyLoader
    {
        /// <summary>
        /// Probe directory read by ResolveAssemblyName; it stays null until InterceptResolves has
        /// run.
        /// </summary>
        private static string path;

        /// <summary>
        /// Intercepts the resolve.
        /// </summary>
        public static void InterceptResolves()
        {
            path = Path.Combine(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath);
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        /// <summary>
        /// Stops the intercept resolves.
        /// </summary>
        public static void StopInterceptResolves()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
        }

        /// <summary>
        /// Handles the current domain assembly resolve.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // When the runtime reports no requesting assembly, the references of this loader's
                // own assembly are searched instead.
                var referencedAssemblies = args.RequestingAssembly == null ? Assembly.GetExecutingAssembly().GetReferencedAssemblies() : args.RequestingAssembly.GetReferencedAssemblies();
                // Matches on the full display name, ignoring case.
                var assemblyName = Array.Find<AssemblyName>(referencedAssemblies, a => string.Compare(a.FullName, args.Name, true) == 0);

                string assemblyPath = string.Empty;
                if (assemblyName != null && !string.IsNullOrEmpty(assemblyName.CodeBase))
                    assemblyPath = assemblyName.CodeBase;

                if (string.IsNullOrEmpty(assemblyPath))
                    assemblyPath = ResolveAssemblyName(args);

                // Only an existing file is loaded; returning null lets the runtime report the load
                // failure.
                if (!string.IsNullOrEmpty(assemblyPath) && File.Exists(assemblyPath))
                {
                    return Assembly.LoadFrom(assemblyPath);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and resolution fails with null instead of propagating.
                AddInTrace.WriteException(ex);
            }
            return null;
        }

        private static string ResolveAssemblyName(ResolveEventArgs args)
        {
            string assemblyName = string.Empty;
            if (args.Name.IndexOf(",") > 0)
                assemblyName = Path.Combine(path, args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll");
            else
                assemblyName = Path.Combine(path, args.Name + ".dll");

            return assemblyName;
        }
    }
}
