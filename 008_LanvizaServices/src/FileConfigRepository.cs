/*
 * Stores a settings object as indented JSON at a path chosen by the subclass. Get returns Default
 * when the file is absent or cannot be read or parsed, and logs the failure. Save serialises the
 * object, overwrites the file and then calls the OnSaved hook.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using Lanviza.Config;

namespace Lanviza.Services
{
    public abstract class FileConfigRepository<T> : IConfigRepository<T>
    {
        protected abstract string ConfigPath { get; }
        protected abstract T Default { get; }

        /// <summary>
        /// Allows only one Save at a time, so concurrent writes to the same file do not interleave;
        /// Get takes no lock.
        /// </summary>
        private readonly SemaphoreSlim _savingMutex = new SemaphoreSlim(1, 1);
        
        public FileConfigRepository(ILogger log) => Log = log;

        public async Task Save(T config)
        {
            await _savingMutex.WaitAsync();
            try
            {
                var json = JsonConvert.SerializeObject(config, Formatting.Indented);
                File.WriteAllText(ConfigPath, json);
                // OnSaved runs inside the lock and only after the write succeeded; if the write
                // throws, OnSaved is skipped and the lock is still released.
                OnSaved(config);
            }
            finally
            {
                _savingMutex.Release();
            }
        }

        public T Get()
        {
            var fileName = ConfigPath;
            if (!File.Exists(fileName))
            {
                return Default;
            }
            
            try 
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(fileName));
            }
            catch (Exception e)
            {
                Log.LogError(e, "Failed to read {0} configuration.", typeof(T).Name);
                return Default;
            }
        }

        protected ILogger Log { get; }
        protected virtual void OnSaved(T config) { }
    }
}
