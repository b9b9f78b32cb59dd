/*
 * Runs one session against the application server from the command line. It points the client at a
 * host:port and service and logs in with the given user and password. If login does not return 1,
 * it fetches EMPLEADOS records, runs a count query and prints the server date, then disposes the
 * client.
 */
using System;
using AppServerBridge;

namespace Cliente
{
    // Plays the COM caller (the Delphi MIDAS client): Cliente.exe <host:port> <servicio> <usuario> <clave>
    public static class Program
    {
        public static int Main(string[] args)
        {
            AppServerComClient cliente = new AppServerComClient();
            // args needs four entries; with fewer, indexing here or in the login line throws
            // IndexOutOfRangeException.
            cliente.Set_Appserver(args[0], args[1]);

            object datosLogin;
            string error;
            int login = cliente.ProgramLogin(new object[] { args[2], args[3] }, out datosLogin, out error);
            // The cast assumes datosLogin arrives as an object array; anything else throws
            // InvalidCastException before the result is checked.
            Console.WriteLine("ProgramLogin: " + login + " " + string.Join(",", (object[])datosLogin));
            // A result of 1 means the login failed, with the reason in error, so the client is
            // released and the process exits with 1.
            if (login == 1)
            {
                Console.WriteLine(error);
                cliente.Dispose();
                return 1;
            }

            int recsOut;
            // Params and OwnerData go by ref, so the call may hand back different values in them.
            object parametros = DBNull.Value;
            object ownerData = "";
            object registros = cliente.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, "select * from empleados", ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + registros + " RecsOut=" + recsOut);

            object datosSQL;
            int sql = cliente.EjecutarSQL(new object[] { "select count(*) from empleados" }, out datosSQL, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + string.Join(",", (object[])datosSQL));

            Console.WriteLine("BuscarFechaServidor: " + cliente.BuscarFechaServidor());
            cliente.Dispose();
            return 0;
        }
    }
}
