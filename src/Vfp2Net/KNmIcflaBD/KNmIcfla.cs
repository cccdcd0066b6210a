/*
 * Adapts a WCF session channel to COM. COM clients call this class through IKNmIcfla and
 * IAppServer, and the methods pass their arguments to the matching operation on the IAppServerWcf
 * channel, turning COM nulls and single values into the object[] arrays that contract expects.
 * Set_Appserver must run first, since it builds the channel, and ProgramLogin then records the
 * login payload. The stored server, service and login values let InicializaServer rebuild the
 * channel and log in again when some methods hit a communication or timeout error, after which the
 * call is retried once. Service faults and other errors are rethrown as COMException so the COM
 * caller gets an error result with the message text, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using ValreviaDiscovery;
using KNmIcflaBD.ServiceReference;

namespace KNmIcflaBD
{
    /// <summary>
    /// AutoDual exposes the class's own public members through a dual interface, so late-bound COM
    /// callers can reach them by name. COM clients create the object by the ProgId or the Guid.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmIcflaBD.KNmIcfla")]
    [Guid("392f1884-007e-45a0-bbc3-ed22eaf34b42")]
    public class KNmIcfla : IKNmIcfla, IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy to the remote session, null until Set_Appserver runs; a call made before that
        /// fails with a NullReferenceException, which the general catch of each wrapper turns into
        /// a COMException.
        /// </summary>
        private IAppServerWcf com = null;
        /// <summary>
        /// The last login payload given to ProgramLogin, replayed by InicializaServer on reconnect;
        /// g_data_out and g_Txterror only receive the outputs of that replay.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint arguments kept by Set_Appserver so InicializaServer can rebuild a channel to
        /// the same service.
        /// </summary>
        private string g_servidor;
        private string g_servicio;
        /// <summary>
        /// User-facing text appended after the exception type name when a failure is reported as an
        /// expired session instead of being retried.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmIcfla()
        {
        }

        /// <summary>
        /// Builds a new channel from the stored endpoint and replays the last login payload. A
        /// login result of 1 is raised as a COMException with the error text, and that includes the
        /// 1 that ProgramLogin returns for its own communication or timeout failures.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Indica el Path donde se localiza el servidor
        /// </summary>
        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;
            // Each call creates a fresh proxy, and every later forwarded call uses it.
            com = new ValreviaDiscovery.ServiceWrapper<IAppServerWcf>(servidor, servicio).Channel;
        }



        #region implementación de IAppServer

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a null variant
                // rather than an empty one.
                return (ret == null) ? DBNull.Value : ret;
            }
            catch (FaultException e)
            {
                // Reached for FaultException, which derives from CommunicationException and is
                // therefore caught first: a service-side error is passed on as its message instead
                // of triggering a reconnect.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Broken channel: reconnect, log in again and retry once. An exception from this
                // retry is thrown inside the catch block, so it leaves the method as the original
                // exception type and not as a COMException.
                InicializaServer();
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (ret == null) ? DBNull.Value : ret;
            }
            catch (TimeoutException)
            {
                // A timeout gets the same single reconnect and retry here, unlike the methods that
                // report it as an expired session.
                InicializaServer();
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (ret == null) ? DBNull.Value : ret;
            }
            catch (Exception ew)
            {
                // Any other error becomes a COMException whose text is the exception's full type
                // name followed directly by its message.
                throw new COMException(ew.GetType().FullName + ew.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalizes arguments for the array-typed contract. A null CommandText becomes "",
            // and Params becomes an object[]: DBNull gives [""], the value 5 gives [5], and an
            // existing array goes through unchanged.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) { Params = ""; }
            object[] Prm;
            if (Params is object[])
            {
                Prm = (object[])Params;
            }
            else
            {
                Prm = new object[1];
                Prm[0] = Params;
            }
            try
            {
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                object ret= com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Prm, ref OwnerData);
                // Params is reset to "" instead of being set from Prm, so values the service
                // writes back into the parameter array do not reach the caller; RecsOut and
                // OwnerData are returned.
                Params = "";
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect and retry as AS_ApplyUpdates, reusing the already
                // normalized Prm.
                InicializaServer();
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Prm, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Prm, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] paramDataRequestComplex;
            // DBNull is sent as the one-element array [""]; any other value must already be an
            // object[] for the cast to succeed.
            if (!(Data is DBNull))
            {
                paramDataRequestComplex =(object[]) Data;
            }
            else
            {
                paramDataRequestComplex = new object[1];
                paramDataRequestComplex[0] = "";
            }
            try
            {
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                return com.AS_DataRequest(ProviderName, paramDataRequestComplex);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A communication failure reconnects and retries once, but a timeout below is
                // reported as an expired session with no retry.
                InicializaServer();
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                return com.AS_DataRequest(ProviderName, paramDataRequestComplex);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Provider names come back as whatever object the service sends, with no DBNull
        /// substitution.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference so values the service writes into it reach the COM
        /// caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                //* Conecta con el servidor y ejecuta el metodo * - Objeto de enlace con el AppServer
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // AS_Execute never reconnects: a communication failure is rethrown with its own
                // message.
                throw new COMException(e.Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion implementación de IAppServer


        /// <summary>
        /// Esta función valida el acceso de un usuario al programa en cuestion
        /// </summary>
        /// <param name="p_data_in">Debe recibir al menos el pstUsuario y pstPwd desencriptados
        /// que corresponden a las variables de usuario y contraseña</param>
        /// <param name="p_data_out">devuelve dentro del programa que lo invoca</param>
        /// <param name="p_txtError">devuelve el txterror</param>
        /// <returns>1 en caso de error y cero en caso de exito</returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, even if the login then fails, so a later reconnect
                // replays exactly this payload.
                g_data_in = p_data_in;
                object[] _data_out;
                // The argument must be an object[]. Any other type throws InvalidCastException,
                // which the last catch wraps.
                int pIntRetorno = com.ProgramLogin((object[])p_data_in, out _data_out, out p_txtError);
                p_data_out = _data_out;
                return pIntRetorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Transport failures are returned as error code 1 with the message instead of
                // being thrown, and p_data_out gets 0 rather than an array. InicializaServer
                // relies on this code to raise its COMException.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException t)
            {
                p_data_out = 0;
                p_txtError = t.Message;
                return 1;
            }
            catch (Exception e)
            {
                // Unlike the other wrappers, this message carries no type name.
                throw new COMException(e.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            // DBNull becomes [""]; otherwise pDataIN must be an object[].
            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
            {
                pData = (object[])pDataIN;
            }
            try
            {
                object[] cData;
                int pIntRetorno = com.Generic(pData, out cData);
                pDataOUT = cData;
                return pIntRetorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Neither failure retries. Both are reported with the inactivity text, even a
                // CommunicationException that was not caused by a timeout.
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        // Funcion que devuelve la fecha actual del servidor 
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // This method and the four after it never reconnect, and they separate the type
                // name from the text with two spaces.
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        // Funcion para actualizar el estado de los programas
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas( pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        // Funcion que devuelve el path del programa - Orden de Trabajo
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] resultado;
                // pArrPrograma must be an object[]. The service fills resultado, which reaches
                // pDataOUT only when the call succeeds.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out resultado);
                pDataOUT = resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        // Funcion que inserta MaterialesReservados
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer code is passed back unchanged; pDataIN must be an
                // object[].
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        // Procedimiento que asigna la empresa como default
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing is returned, so success shows only as the absence of a COMException.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        // Función Ejecutar SQL por MSysProcesos
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] resSQL;
                // The cast sits inside the try, so a non-array pDataIN surfaces as a COMException
                // from the last catch and not as a raw InvalidCastException.
                int res = com.EjecutarSQL((object[])pDataIN, out resSQL, out pStError);
                pDataOUT = resSQL;
                return res;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Unlike the methods just above, SQL execution reconnects and retries once on both
                // communication failures and timeouts, casting pDataIN again for the retry.
                InicializaServer();
                object[] resSQL1;
                int res1 = com.EjecutarSQL((object[])pDataIN, out resSQL1, out pStError);
                pDataOUT = resSQL1;
                return res1;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] resSQL1;
                int res1 = com.EjecutarSQL((object[])pDataIN, out resSQL1, out pStError);
                pDataOUT = resSQL1;
                return res1;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel throws when closed, so it is aborted instead, and a healthy one is
        /// closed normally. The cast depends on the channel proxy also implementing IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
