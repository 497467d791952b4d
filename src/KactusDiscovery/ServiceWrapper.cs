#region Namespaces

using System.ServiceModel;

#endregion

namespace KactusDiscovery
{
    // connects to the service T that the application server publishes over net.tcp
    public class ServiceWrapper<T>
    {
        #region Constructors

        /// <summary>
        /// The service is found at net.tcp://host:port/ followed by the name of T.
        /// </summary>
        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }

        #endregion

        #region Properties

        public T Channel { get; }

        #endregion
    }
}
