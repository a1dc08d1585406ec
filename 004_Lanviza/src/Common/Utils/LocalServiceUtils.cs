using System;
using System.ServiceModel;

namespace Lanviza.Common.Utils
{
    public static class LocalServiceUtils
    {
        public static Uri GetBaseAddress(string serviceName)
        {
            return new Uri($"net.pipe://localhost/{serviceName}");
        }

        /// <summary>
        /// Message size and array length limits are raised to int.MaxValue, and send and receive
        /// timeouts are unlimited, so large payloads and idle connections are not cut off by the
        /// default limits.
        /// </summary>
        private static System.ServiceModel.Channels.Binding GetBinding()
        {
            return new NetNamedPipeBinding()
            {
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = {MaxArrayLength = int.MaxValue},
                SendTimeout = TimeSpan.MaxValue,
                ReceiveTimeout = TimeSpan.MaxValue
            };
        }

        /// <summary>
        /// T is the service contract and TC is the implementation type the host instantiates; the
        /// overload below hosts a given instance instead.
        /// </summary>
        public static ServiceHost CreateServer<T, TC>(string serviceName)
        {
            var baseAddress = GetBaseAddress(serviceName);

            var host = new ServiceHost(typeof(TC), baseAddress);
            host.AddServiceEndpoint(typeof(T), GetBinding(), baseAddress);
            return host;
        }

        public static ServiceHost CreateServer<T>(T serverImpl, string serviceName)
        {
            var baseAddress = GetBaseAddress(serviceName);
            var host = new ServiceHost(serverImpl, baseAddress);
            host.AddServiceEndpoint(typeof(T), GetBinding(), baseAddress);
            return host;
        }

        /// <summary>
        /// Creates a duplex channel through which the server calls back into callback. Both
        /// ConnectClient overloads throw ApplicationException if no channel is returned.
        /// </summary>
        public static T ConnectClient<T>(object callback, string serviceName)
        {
            var baseAddress = GetBaseAddress(serviceName);
            var serviceChannel = DuplexChannelFactory<T>.CreateChannel(callback,
                GetBinding(), new EndpointAddress(baseAddress));
            if (serviceChannel == null)
                throw new ApplicationException("Failed to create service channel");
            return serviceChannel;
        }
        
        public static T ConnectClient<T>(string serviceName)
        {
            var baseAddress = GetBaseAddress(serviceName);
            var serviceChannel = ChannelFactory<T>.CreateChannel(GetBinding(), new EndpointAddress(baseAddress));
            if (serviceChannel == null)
                throw new ApplicationException("Failed to create service channel");
            return serviceChannel;
        }
    }
}
