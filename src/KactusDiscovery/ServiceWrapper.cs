using System;
using System.ServiceModel;


namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the application server: valueA is its host and
    /// valueB its port, reached at net.tcp://{valueA}:{valueB}/KBpPmefe.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String valueA, String valueB)
        {
            // net.tcp keeps the session that the contract requires.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KBpPmefe");
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, address);
            Channel = factory.CreateChannel();
        }
    }
}
