/*
 * Generator plug-in: lists its supported models, sets up its service, connects a model on a port,
 * and reports charging and errors through events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using log4net;

namespace Lanviza.Hardware
{
    public interface IGenerator
    {
        IEnumerable<GeneratorModel> SupportedModels { get; }

        event Action<bool> ChargingChanged;

        event Action<string> Error;

        ILog Log { set; }

        Task CreateService();

        Task ConnectTo(GeneratorModel model, int port);
    }
}
