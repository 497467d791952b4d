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
        /// valueA is the server's host name and valueB its port; the service is found at
        /// net.tcp://valueA:valueB/ followed by the name of T.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }

        #endregion

        #region Properties

        public T Channel { get; }

        #endregion
    }
}
