/*
 * Discovers generator models from a set of plugin types and connects to one of them on a COM port.
 * Construction instantiates each plugin once only to gather SupportedModels. Connect looks a model
 * up by name, has CreateGenerator call CreateGeneratorInternal through Retry, which builds a fresh
 * plugin instance, starts its service and connects, and stores the result in Generator. The
 * Generator setter moves the ChargingChanged subscription to the new instance, so
 * IsGeneratorCharging and its change event follow whichever generator is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using log4net;

using static Lanviza.Common.Utils.MiscUtils;

namespace Lanviza.Hardware
{
    public class GeneratorManager : ObservableObject, IGeneratorManager
    {
        private const int MAX_GENERATOR_CONNECTION_RETRIES = 5;
        private readonly ILog _log;
        private readonly Type[] _generatorTypes;
        private readonly IGenerator[] _generators;

        private bool _isGeneratorCharging;

        private IGenerator _generator;

        /// <summary>
        /// Every plugin type is instantiated once here to collect its models; each type must
        /// have a public parameterless constructor and implement IGenerator, or construction
        /// throws.
        /// </summary>
        public GeneratorManager(ILog log, IEnumerable<Type> generatorTypes)
        {
            this._log = log;
            this._generatorTypes = generatorTypes.ToArray();

            // These instances serve only as model catalogs; CreateGeneratorInternal creates a new
            // instance of the matching type for each connection attempt.
            var generators = this._generatorTypes.Select(Activator.CreateInstance).Cast<IGenerator>().ToArray();
            // Models from all plugins are flattened into one list, plugin by plugin, so when two
            // plugins declare the same name the lookup in CreateGenerator takes the earlier one.
            this.SupportedModels = generators?.SelectMany(g => g.SupportedModels).ToArray();
            this._generators = generators;

            // The field is written directly, bypassing the property, so no change event fires
            // here; charging starts true whenever at least one plugin type was given.
            this._isGeneratorCharging = this.HasGeneratorPlugins;
        }

        public async Task Connect(string modelName, int port)
        {
            // An unknown model name yields null here, which clears Generator and detaches the
            // previous generator's charging handler.
            this.Generator = await this.CreateGenerator(modelName, port);
            this._log.Debug($"Generator {modelName} Connected to port COM{port}");
        }

        public event Action<bool> IsGeneratorChargingChanged;

        public IGenerator Generator
        {
            get => this._generator;
            private set
            {
                // Moving the handler from the old instance to the new one ensures that only the
                // current generator can update IsGeneratorCharging.
                var oldGenerator = this._generator;
                if (oldGenerator == value)
                    return;

                if (oldGenerator != null)
                {
                    oldGenerator.ChargingChanged -= this.GeneratorOnChargingChanged;
                }
                this._generator = value;

                if (value != null)
                {
                    value.ChargingChanged += this.GeneratorOnChargingChanged;
                }
            }
        }

        private void GeneratorOnChargingChanged(bool isCharging)
        {
            this.IsGeneratorCharging = isCharging;
        }

        public async Task<IGenerator> CreateGenerator(string modelName, int port)
        {
            IGenerator generator = null;
            this._log.Debug($"Connecting to {modelName} on port {port}");

            // Names are compared exactly, with case and culture ignored by no option, so "abc"
            // does not match "ABC".
            var model = SupportedModels.FirstOrDefault(g => g.Name == modelName);
            if (model == null)
            {
                var supportedModelNames = string.Join(",", this.SupportedModels.Select(m => m.Name));
                this._log.Debug($"Generator model not found. Supported models {supportedModelNames}");
                return null;
            }

            // The lambda reports success to Retry by returning true once CreateGeneratorInternal
            // produced a generator.
            await Retry(async () =>
            {
                generator = await this.CreateGeneratorInternal(model, port);
                return generator != null;
            }, MAX_GENERATOR_CONNECTION_RETRIES, TimeSpan.FromMilliseconds(100));
            this._log.Debug($"Generator successfully connected");
            return generator;
        }

        public IEnumerable<GeneratorModel> SupportedModels { get; }

        public GeneratorModel ConnectedModel { get; private set; }

        public bool IsGeneratorCharging
        {
            get => this._isGeneratorCharging;
            set
            {
                // ObservableObject.Set returns false when the value is unchanged, so both
                // PropertyChanged and IsGeneratorChargingChanged fire only on real changes.
                if (!this.Set(ref this._isGeneratorCharging, value))
                    return;

                this.IsGeneratorChargingChanged?.Invoke(value);
            }
        }

        private async Task<IGenerator> CreateGeneratorInternal(GeneratorModel model, int port)
        {
            var cantConnect = false;

            // The local function captures cantConnect, so any Error raised while connecting fails
            // the attempt even when ConnectTo returns normally.
            void ErrorHandler(string m) => cantConnect = true;

            // The plugin type that declared the chosen model is used.
            var generatorType = this._generators.FirstOrDefault(g => g.SupportedModels.Contains(model))?.GetType();
            // A fresh instance keeps connection state out of the catalog instances held in
            // _generators.
            var generator = (IGenerator)(generatorType != null ? Activator.CreateInstance(generatorType) : null);
            if (generator == null)
            { 
                return null;
            }
            generator.Log = this._log;
            await generator.CreateService();
            
            // The handler is attached only around ConnectTo and removed afterwards, so errors
            // raised later by a connected generator do not reach this method.
            generator.Error += ErrorHandler;
            try
            {
                await generator.ConnectTo(model, port);
            }
            catch
            {
                cantConnect = true;
            }
            generator.Error -= ErrorHandler;
            if (cantConnect)
            {
                return null;
            }

            // ConnectedModel changes only on a successful attempt.
            this.ConnectedModel = model;
            return generator;
        }

        /// <summary>
        /// False when no plugin types were given, true as soon as there is one.
        /// </summary>
        public bool HasGeneratorPlugins => this._generatorTypes?.Any() == true;
    }
}
