/*
 * Runs HardwareServiceProcess.Run on a worker task with a local echo server as its host. It checks
 * that the loop ends and the shutdown callback runs either when ExitRequested is set or when the
 * process whose id is passed as the first argument is gone. ExitRequested and Host are static, so
 * each run resets the flag before starting.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Lanviza.Common.Utils;
using Lanviza.Hardware;
using Xunit;

namespace Lanviza.Tests.LanvizaHardware
{
    public class HardwareServiceProcessTests
    {
        [ServiceContract]
        public interface IEchoService
        {
            [OperationContract]
            string Echo(string text);
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class EchoService : IEchoService
        {
            public string Echo(string text) => text;
        }

        private bool _deinitialized;

        /// <summary>
        /// Waits up to 10 seconds for the host to open, or for Run to end early, and then asserts
        /// that it opened. A GUID in the name gives each run its own endpoint.
        /// </summary>
        private Task StartRun(params string[] args)
        {
            HardwareServiceProcess.ExitRequested = false;
            var name = "Lanviza.Tests." + Guid.NewGuid();
            var run = Task.Run(() => HardwareServiceProcess.Run(args,
                a => LocalServiceUtils.CreateServer<IEchoService>(new EchoService(), name),
                a =>
                {
                    // The shutdown callback closes the host and marks that it ran.
                    HardwareServiceProcess.Host.Close();
                    _deinitialized = true;
                },
                key => { }));
            SpinWait.SpinUntil(() => HardwareServiceProcess.Host?.State == CommunicationState.Opened || run.IsCompleted,
                TimeSpan.FromSeconds(10));
            Assert.Equal(CommunicationState.Opened, HardwareServiceProcess.Host.State);
            return run;
        }

        [Fact]
        public async Task RunEndsWhenExitIsRequested()
        {
            var run = StartRun();
            // The pause shows that Run keeps going by itself until exit is requested.
            Thread.Sleep(600);
            Assert.False(run.IsCompleted);

            HardwareServiceProcess.ExitRequested = true;

            Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));
            Assert.True(_deinitialized);
        }

        [Fact]
        public async Task RunEndsWhenTheParentProcessIsGone()
        {
            // A killable sleep process serves as the parent, and its id is the only argument.
            using (var parent = Process.Start("sleep", "30"))
            {
                var run = StartRun(parent.Id.ToString());
                Thread.Sleep(600);
                Assert.False(run.IsCompleted);

                parent.Kill();

                // Run must notice the parent is gone within 5 seconds.
                Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));
                Assert.True(_deinitialized);
            }
        }
    }
}
