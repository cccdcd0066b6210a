// Stand-in: ocupa el lugar del servidor de aplicaciones Valrevia (servidor MIDAS/DataSnap
// sobre la base de datos del ERP). Atiende el contrato IAppServerWcf por net.tcp y calcula
// cada respuesta con lo que recibe; las tablas viven en memoria mientras corre.
// Uso: mono AppServer.exe localhost:8090 KNmIcfla
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmIcflaBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicaciones : IAppServerWcf
    {
        // Tablas compartidas por todas las sesiones: nombre -> filas
        private static readonly Dictionary<string, List<string>> Tablas = new Dictionary<string, List<string>>();
        private string usuario;

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0], args[1]);
            Console.WriteLine("Servidor de aplicaciones escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        // Abre el servicio en net.tcp://{servidor}/{servicio}, como lo busca Set_Appserver
        public static ServiceHost Abrir(string servidor, string servicio)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorAplicaciones));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://" + servidor + "/" + servicio);
            host.Open();
            return host;
        }

        private void ValidaSesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        private static List<string> Tabla(string nombre)
        {
            List<string> filas;
            if (!Tablas.TryGetValue(nombre, out filas))
            {
                filas = new List<string>();
                Tablas[nombre] = filas;
            }
            return filas;
        }

        private static List<string> Filas(string nombre)
        {
            List<string> filas;
            return Tablas.TryGetValue(nombre, out filas) ? filas : new List<string>();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidaSesion();
            lock (Tablas)
            {
                Tabla(ProviderName).AddRange(Convert.ToString(Delta).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidaSesion();
            string filtro = Convert.ToString(Params[0]);
            lock (Tablas)
            {
                List<string> filas = Filas(ProviderName).Where(f => f.Contains(filtro)).ToList();
                if (Count >= 0 && filas.Count > Count)
                {
                    filas = filas.GetRange(0, Count);
                }
                RecsOut = filas.Count;
                return string.Join("\n", filas);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidaSesion();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            lock (Tablas)
            {
                return string.Join(",", Tablas.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidaSesion();
            lock (Tablas)
            {
                return Filas(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidaSesion();
            lock (Tablas)
            {
                return Filas(ProviderName).FirstOrDefault(f => f.StartsWith(Convert.ToString(Row)));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidaSesion();
            lock (Tablas)
            {
                Params = Filas(ProviderName).RemoveAll(f => f.Contains(CommandText));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usu = Convert.ToString(pDataIN[0]);
            if (usu == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o contraseña incorrectos";
                return 1;
            }
            usuario = usu;
            pDataOUT = new object[] { usu };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("Código de programa vacío");
            }
            lock (Tablas)
            {
                Tabla("Salidas").Add(pStCodProg);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = pArrPrograma.Select(p => (object)("programas/" + p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            lock (Tablas)
            {
                Tabla("MaterialesReservados").AddRange(pDataIN.Select(Convert.ToString));
            }
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
            lock (Tablas)
            {
                Tablas["Empresa"] = new List<string> { Convert.ToString(pDataIN[0]) };
            }
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            string sql = Convert.ToString(pDataIN[0]);
            if (sql == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            lock (Tablas)
            {
                List<string> procesos = Tabla("MSysProcesos");
                procesos.Add(sql);
                pDataOUT = new object[] { procesos.Count };
            }
            pStError = "";
            return 0;
        }
    }
}
