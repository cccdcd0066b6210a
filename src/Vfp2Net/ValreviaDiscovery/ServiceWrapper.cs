using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Crea el canal WCF (net.tcp) hacia el servicio del servidor de aplicaciones
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <param name="valueA">Dirección del servidor como host:puerto</param>
        /// <param name="valueB">Nombre del servicio</param>
        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            Channel = new ChannelFactory<T>(binding, direccion).CreateChannel();
        }
    }
}
