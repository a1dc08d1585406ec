/*
 * Makes a directory findable for native library loading by appending it to the PATH of the current
 * process only. AddDllSearchPath finds the directory that holds a given type's assembly and
 * appends it.
 */
using System;
using System.IO;
using System.Reflection;

namespace Lanviza.Common.Utils
{
    public static class PathUtils
    {
        public static void AddEnvironmentPath(string path)
        {
            var values = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process) ?? string.Empty;
            values += Path.PathSeparator + path;
            Environment.SetEnvironmentVariable("PATH", values, EnvironmentVariableTarget.Process);
        }

        public static string GetAssemblyDirectory(Type type)
        {
            // CodeBase is a file URI, so its path part is unescaped, for example %20 back to a
            // space, before the directory is taken.
            var uriBuilder = new UriBuilder(Assembly.GetAssembly(type).CodeBase);
            return System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
        }

        public static void AddDllSearchPath(Type type)
        {
            var assemblyDirectory = GetAssemblyDirectory(type);
            AddEnvironmentPath(assemblyDirectory);
        }
    }
}
