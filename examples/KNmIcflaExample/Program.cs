// Hace la parte del programa Visual FoxPro que crea KNmIcflaBD.KNmIcfla por COM.
// Uso: mono KNmIcflaExample.exe localhost:8090 KNmIcfla <usuario> <contraseña>
using System;
using KNmIcflaBD;

namespace KNmIcflaExample
{
    public static class Program
    {
        /// <summary>
        /// Needs at least four arguments: host:port, service name, user and password. Fewer throws
        /// on the index. Returns 1 when login is refused and 0 after running every call.
        /// </summary>
        public static int Main(string[] args)
        {
            KNmIcfla servidor = new KNmIcfla();
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // A result of 1 means the login was rejected, with the reason in error. The AppServer
            // host faults any later call from a session whose login never succeeded, so the
            // program stops here.
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine("ProgramLogin: 1 " + error);
                return 1;
            }
            Console.WriteLine("ProgramLogin: 0 " + Texto(datos));

            // The same null owner is passed by ref to every AS_ call.
            object owner = null;
            int cantidad;
            // The delta is plain text with one row per line and ';' between fields. cantidad
            // receives the error count.
            servidor.AS_ApplyUpdates("Clientes", "Ana;Lima\nLuis;Quito", 0, out cantidad, ref owner);
            Console.WriteLine("AS_ApplyUpdates: errores " + cantidad);
            object parametros = "Ana";
            // Count -1 means no row limit. With the AppServer host, only rows containing the
            // filter text "Ana" come back, joined by newlines.
            object filas = servidor.AS_GetRecords("Clientes", -1, out cantidad, 0, "", ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + cantidad + " fila(s) " + filas);
            Console.WriteLine("AS_DataRequest: " + servidor.AS_DataRequest("Clientes", new object[] { "consulta", 7 }));
            Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());
            Console.WriteLine("AS_GetParams: " + servidor.AS_GetParams("Clientes", ref owner));
            Console.WriteLine("AS_RowRequest: " + servidor.AS_RowRequest("Clientes", "Luis", 0, ref owner));
            object borradas = null;
            // With the AppServer host, this removes every Clientes row containing "Quito" and
            // returns the removed count in borradas.
            servidor.AS_Execute("Clientes", "Quito", ref borradas, ref owner);
            Console.WriteLine("AS_Execute: borradas " + borradas);

            Console.WriteLine("Generic: " + servidor.Generic(new object[] { "hola", 5 }, out datos) + " " + Texto(datos));
            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            servidor.ActualizarSalidas("PRG001");
            Console.WriteLine("ActualizarSalidas: PRG001");
            // The user name from args[2] is sent as the user code. datos receives one path per
            // program name.
            servidor.BuscarPathProgramaArreglo(new object[] { "nomina", "ventas" }, "", "A", args[2], out datos);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(datos));
            Console.WriteLine("GenerarRMT: " + servidor.GenerarRMT(new object[] { "MAT-01", "MAT-02" }));
            servidor.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: EMP01");
            int res = servidor.EjecutarSQL(new object[] { "UPDATE Clientes SET Ciudad = 'Lima'" }, out datos, out error);
            Console.WriteLine("EjecutarSQL: " + res + " fila " + Texto(datos) + " " + error);
            servidor.Dispose();
            Console.WriteLine("Dispose: conexión liberada");
            return 0;
        }

        /// <summary>
        /// An array prints as its elements joined with ", ". Any other value goes through
        /// Convert.ToString, so null prints as an empty string.
        /// </summary>
        private static string Texto(object valor)
        {
            object[] vector = valor as object[];
            return (vector == null) ? Convert.ToString(valor) : string.Join(", ", vector);
        }
    }
}
