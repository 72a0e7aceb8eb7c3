using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the application server at net.tcp://valueA:valueB/, where
    /// valueA is the server's host and valueB its TCP port. The binding has no security; net.tcp
    /// gives the session that the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private const string Path = "KNmUndieWCF";

        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + Path));
            Channel = factory.CreateChannel();
        }
    }
}
