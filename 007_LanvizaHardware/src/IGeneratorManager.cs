/*
 * Holds the current generator: it connects or creates one by model name and port, exposes the
 * connected model and the supported ones, and tracks charging through a change event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanviza.Hardware
{
    public interface IGeneratorManager
    {
        Task Connect(string modelName, int port);

        Task<IGenerator> CreateGenerator(string modelName, int port);

        IGenerator Generator { get; }

        IEnumerable<GeneratorModel> SupportedModels { get; }

        GeneratorModel ConnectedModel { get; }

        bool IsGeneratorCharging { get; set; }

        event Action<bool> IsGeneratorChargingChanged;

        bool HasGeneratorPlugins { get; }
    }
}
