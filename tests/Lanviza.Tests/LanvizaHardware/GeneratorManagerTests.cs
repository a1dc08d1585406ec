/*
 * Checks GeneratorManager, which is built with a logger and a list of generator plugin types. It
 * is expected to connect through the plugin whose SupportedModels contains the requested name, to
 * expose the generator and model, and to follow the generator's ChargingChanged event.
 * StandInGenerator has DeadPort and SetCharging to drive connection failures and charging, and
 * OtherGenerator is a second plugin that does nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Devices;
using Lanviza.Hardware;
using log4net;
using Xunit;

namespace Lanviza.Tests.LanvizaHardware
{
    /// <summary>
    /// A second plugin whose only model is Other HF. Its events never fire because add and remove
    /// are empty, and connecting completes at once.
    /// </summary>
    public class OtherGenerator : IGenerator
    {
        public IEnumerable<GeneratorModel> SupportedModels { get; } = new[] { new GeneratorModel("Other HF", true, true, false, true, true, true) };

        public event Action<bool> ChargingChanged { add { } remove { } }

        public event Action<string> Error { add { } remove { } }

        public ILog Log { get; set; }

        public Task CreateService() => Task.CompletedTask;

        public Task ConnectTo(GeneratorModel model, int port) => Task.CompletedTask;
    }

    public class GeneratorManagerTests
    {
        private const string MODEL = "Stand-in HF";

        /// <summary>
        /// xUnit makes a new class instance per test, so each test gets a fresh manager registered
        /// with StandInGenerator only.
        /// </summary>
        private readonly GeneratorManager _manager =
            new GeneratorManager(LogManager.GetLogger(typeof(GeneratorManagerTests)), new[] { typeof(StandInGenerator) });

        [Fact]
        public async Task ConnectToKnownModelStoresGeneratorAndModel()
        {
            await _manager.Connect(MODEL, 3);

            Assert.IsType<StandInGenerator>(_manager.Generator);
            Assert.Equal(MODEL, _manager.ConnectedModel.Name);
        }

        [Fact]
        public async Task ModelOfTheSecondPluginConnectsThroughThatPlugin()
        {
            var manager = new GeneratorManager(LogManager.GetLogger(typeof(GeneratorManagerTests)), new[] { typeof(StandInGenerator), typeof(OtherGenerator) });

            await manager.Connect("Other HF", 3);

            Assert.IsType<OtherGenerator>(manager.Generator);
        }

        [Fact]
        public async Task UnknownModelGivesNull()
        {
            // An unknown model gives null and leaves ConnectedModel unset.
            Assert.Null(await _manager.CreateGenerator("No such model", 3));
            Assert.Null(_manager.ConnectedModel);
        }

        [Fact]
        public async Task GeneratorThatKeepsFailingGivesNullAfterRetries()
        {
            // DeadPort is set on the type, so it stays 7 for tests that run later. The others
            // connect on ports 3 and 4. The test expects null when port 7 keeps failing.
            StandInGenerator.DeadPort = 7;

            Assert.Null(await _manager.CreateGenerator(MODEL, 7));
            Assert.Null(_manager.ConnectedModel);
        }

        [Fact]
        public async Task ChargingFollowsGeneratorAndFiresOnlyOnChange()
        {
            var changes = new List<bool>();
            // The handler is attached before connecting. The manager's value starts true, so the
            // first false is a change and the repeated false is not, which gives false then true.
            _manager.IsGeneratorChargingChanged += changes.Add;
            await _manager.Connect(MODEL, 3);
            var generator = (StandInGenerator)_manager.Generator;

            generator.SetCharging(false);
            generator.SetCharging(false);
            generator.SetCharging(true);

            Assert.Equal(new[] { false, true }, changes);
            Assert.True(_manager.IsGeneratorCharging);
        }

        [Fact]
        public async Task ReplacedGeneratorNoLongerDrivesCharging()
        {
            await _manager.Connect(MODEL, 3);
            var old = (StandInGenerator)_manager.Generator;
            // Reconnecting replaces the generator. The old one's charging must no longer reach the
            // manager, while the new one's still does.
            await _manager.Connect(MODEL, 4);

            old.SetCharging(false);
            Assert.True(_manager.IsGeneratorCharging);

            ((StandInGenerator)_manager.Generator).SetCharging(false);
            Assert.False(_manager.IsGeneratorCharging);
        }
    }
}
