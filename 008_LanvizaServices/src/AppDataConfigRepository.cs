/*
 * Builds the configuration file path from FileName plus a .json extension inside the application
 * data folder, leaving reading and writing to the base repository.
 */
using System.IO;

using Microsoft.Extensions.Logging;

using Lanviza.Common.Utils;

namespace Lanviza.Services
{
    public abstract class AppDataConfigRepository<T> : FileConfigRepository<T>
    {
        protected abstract string FileName { get; }

        protected AppDataConfigRepository(ILogger log) : base(log) {}

        protected override string ConfigPath =>
            Path.Combine(VEnvironment.AppDataPath, FileName + ".json");
    }
}
