using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Crea el canal WCF (net.tcp) hacia el servicio del servidor de aplicaciones
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <param name="servidor">Dirección del servidor como host:puerto</param>
        /// <param name="servicio">Nombre del servicio</param>
        public ServiceWrapper(string servidor, string servicio)
        {
            // The security mode must match the server's binding (None in AppServer), or the
            // channel cannot connect.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + servidor + "/" + servicio);
            Channel = new ChannelFactory<T>(binding, direccion).CreateChannel();
        }
    }
}
