using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T to the application server at net.tcp://host:port/. The
    /// binding has no security; net.tcp gives the session that the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private const string Path = "KNmUndieWCF";

        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + Path));
            Channel = factory.CreateChannel();
        }
    }
}
