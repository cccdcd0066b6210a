/*
 * Runs the KNmIcfla client against ServidorAplicaciones hosted inside the test process over
 * net.tcp, and checks what each call returns or throws. ServidorDePrueba opens one host on
 * localhost:8091, which the whole class shares through IClassFixture. Most tests take a client
 * from Conectado, because the server faults every call except ProgramLogin and BuscarFechaServidor
 * from a session that has not logged in. Rows live in the server's static Tablas dictionary, so
 * they outlast single tests and even a host restart. Tests therefore use their own table names or
 * compare against counts read back from the server.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmIcflaBD;
using Xunit;

namespace KNmIcflaBD.Tests
{
    public class ServidorDePrueba : IDisposable
    {
        public ServiceHost Host;

        public ServidorDePrueba()
        {
            Host = ServidorAplicaciones.Abrir("localhost:8091", "KNmIcfla");
        }

        public void Dispose()
        {
            // Abort closes the host at once, without waiting for open client sessions to end.
            Host.Abort();
        }
    }

    public class KNmIcflaTests : IClassFixture<ServidorDePrueba>
    {
        /// <summary>
        /// Each call gives a new client and so a new per-session server instance. Its login is
        /// asserted, so a connection failure shows up here.
        /// </summary>
        private static KNmIcfla Conectado(string direccion = "localhost:8091")
        {
            KNmIcfla servidor = new KNmIcfla();
            servidor.Set_Appserver(direccion, "KNmIcfla");
            object datos;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            return servidor;
        }

        /// <summary>
        /// Count -1 returns every matching row. The server filters on the first element of the
        /// parameters it receives, and these tests pass a single value, such as "Ana" or DBNull,
        /// and expect that value to be the filter.
        /// </summary>
        private static string Filas(KNmIcfla servidor, string tabla, object filtro)
        {
            object owner = null;
            int cantidad;
            return (string)servidor.AS_GetRecords(tabla, -1, out cantidad, 0, "", ref filtro, ref owner);
        }

        [Fact]
        public void ProgramLogin_RechazadoDevuelveUnoConElTextoDelServidor()
        {
            KNmIcfla servidor = new KNmIcfla();
            servidor.Set_Appserver("localhost:8091", "KNmIcfla");
            object datos;
            string error;
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Usuario o contraseña incorrectos", error);
        }

        [Fact]
        public void AS_ApplyUpdatesYGetRecords_GuardanYFiltranFilas()
        {
            KNmIcfla servidor = Conectado();
            object owner = null;
            int cantidad;
            // The server returns null here, and the test expects it to reach the caller as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Clientes", "Ana;Lima\nLuis;Quito\nAna;Cusco", 0, out cantidad, ref owner));
            Assert.Equal(0, cantidad);
            object filtro = new object[] { "Ana" };
            // Two rows contain "Ana", but Count 1 keeps only the first one, in insertion order.
            // RecsOut is 1.
            Assert.Equal("Ana;Lima", servidor.AS_GetRecords("Clientes", 1, out cantidad, 0, "", ref filtro, ref owner));
            Assert.Equal(1, cantidad);
            Assert.Equal("Ana;Lima\nAna;Cusco", Filas(servidor, "Clientes", "Ana"));
            // A DBNull filter is expected to arrive as empty text, which every row contains, so
            // all three rows come back.
            Assert.Equal("Ana;Lima\nLuis;Quito\nAna;Cusco", Filas(servidor, "Clientes", DBNull.Value));
        }

        [Fact]
        public void AS_ProveedoresParamsRowRequestYExecute()
        {
            KNmIcfla servidor = Conectado();
            object owner = null;
            int errores;
            servidor.AS_ApplyUpdates("Articulos", "A1;Tuerca\nA2;Perno\nB1;Perno", 0, out errores, ref owner);
            Assert.Contains("Articulos", ((string)servidor.AS_GetProviderNames()).Split(','));
            // For this server, AS_GetParams is the table's row count.
            Assert.Equal(3, servidor.AS_GetParams("Articulos", ref owner));
            Assert.Equal("A2;Perno", servidor.AS_RowRequest("Articulos", "A2", 0, ref owner));
            object borradas = null;
            servidor.AS_Execute("Articulos", "Perno", ref borradas, ref owner);
            // "Perno" occurs in A2 and B1, so RemoveAll drops two rows, leaving only A1.
            Assert.Equal(2, borradas);
            Assert.Equal("A1;Tuerca", Filas(servidor, "Articulos", ""));
        }

        [Fact]
        public void AS_DataRequestYGeneric_EnvianDBNullComoTextoVacio()
        {
            KNmIcfla servidor = Conectado();
            Assert.Equal("consulta,7", servidor.AS_DataRequest("Clientes", new object[] { "consulta", 7 }));
            Assert.Equal("", servidor.AS_DataRequest("Clientes", DBNull.Value));
            object datos;
            Assert.Equal(0, servidor.Generic(new object[] { "hola", 5 }, out datos));
            Assert.Equal(new object[] { "hola", 5 }, (object[])datos);
            servidor.Generic(DBNull.Value, out datos);
            // Generic echoes its input, so { "" } shows that the DBNull argument reached the
            // server as a one-element array holding empty text.
            Assert.Equal(new object[] { "" }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaActual()
        {
            KNmIcfla servidor = Conectado();
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramasSalidasYEmpresa()
        {
            KNmIcfla servidor = Conectado();
            object rutas;
            servidor.BuscarPathProgramaArreglo(new object[] { "nomina", "ventas" }, "", "A", "ana", out rutas);
            Assert.Equal(new object[] { "programas/nomina.exe", "programas/ventas.exe" }, (object[])rutas);
            servidor.ActualizarSalidas("PRG007");
            Assert.Equal("PRG007", Filas(servidor, "Salidas", "PRG007"));
            // The return value is the number of items. The integer 72 is stored as the text "72".
            Assert.Equal(2, servidor.GenerarRMT(new object[] { "MAT-71", 72 }));
            Assert.Equal("MAT-71", Filas(servidor, "MaterialesReservados", "MAT-71"));
            Assert.Equal("72", Filas(servidor, "MaterialesReservados", "72"));
            servidor.AsignaEmpresa(new object[] { "EMP01" });
            servidor.AsignaEmpresa(new object[] { "EMP02" });
            // AsignaEmpresa replaces the whole Empresa list, so only the last company remains.
            Assert.Equal("EMP02", Filas(servidor, "Empresa", ""));
        }

        [Fact]
        public void EjecutarSQL_RegistraEnMSysProcesos()
        {
            KNmIcfla servidor = Conectado();
            object datos;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "DELETE FROM Cola" }, out datos, out error));
            object owner = null;
            // MSysProcesos is static and other tests add to it as well. The expected value is
            // therefore the current row count, which EjecutarSQL returns right after appending.
            Assert.Equal(servidor.AS_GetParams("MSysProcesos", ref owner), ((object[])datos)[0]);
            Assert.Equal("", error);
            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void FallosDelServidor_LleganComoCOMExceptionConSuTexto()
        {
            KNmIcfla servidor = Conectado();
            // A FaultException thrown on the server is expected to surface as a COMException
            // carrying the same text.
            Assert.Equal("Código de programa vacío", Assert.Throws<COMException>(() => servidor.ActualizarSalidas("")).Message);
            KNmIcfla sinSesion = new KNmIcfla();
            sinSesion.Set_Appserver("localhost:8091", "KNmIcfla");
            // This client never logged in, so its session's user is null and ValidaSesion faults.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => sinSesion.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void Dispose_LiberaLaConexion()
        {
            KNmIcfla servidor = Conectado();
            servidor.Dispose();
            Assert.Throws<COMException>(() => servidor.AS_GetProviderNames());
        }

        [Fact]
        public void SesionCaida_SeRecuperaDondeElCodigoLoHace()
        {
            // A separate port lets this test abort its own host without disturbing the shared one
            // on 8091. Each of the four clients checks one outcome after the restart.
            ServiceHost host = ServidorAplicaciones.Abrir("localhost:8092", "KNmIcfla");
            KNmIcfla registros = Conectado("localhost:8092");
            KNmIcfla sql = Conectado("localhost:8092");
            KNmIcfla generico = Conectado("localhost:8092");
            KNmIcfla sesion = Conectado("localhost:8092");
            object owner = null;
            int errores;
            registros.AS_ApplyUpdates("Caida", "fila1", 0, out errores, ref owner);
            host.Abort();
            host = ServidorAplicaciones.Abrir("localhost:8092", "KNmIcfla");
            try
            {
                // The row survives the restart because Tablas is static in this process, not owned
                // by the host.
                Assert.Equal("fila1", Filas(registros, "Caida", ""));
                object datos;
                string error;
                Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                Assert.Equal(sql.AS_GetParams("MSysProcesos", ref owner), Assert.Single((object[])datos));
                COMException e = Assert.Throws<COMException>(() => generico.Generic(new object[] { "x" }, out datos));
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
                Assert.Equal(1, sesion.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
                Assert.NotEmpty(error);
            }
            finally
            {
                // Aborting in finally frees port 8092 even when an assertion fails.
                host.Abort();
            }
        }
    }
}
