// Usa KGnActiv como lo hace el programa Delphi: KGnActivHost host puerto usuario
using System;
using KGnActivBD;

namespace KGnActivHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KGnActiv activ = new KGnActiv();
            // The first two arguments give the application server's host and port, and the user
            // name in args[2] makes three arguments required.
            activ.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // A result of 0 means the login succeeded; any other value only prints the error text
            // and skips every further server call.
            int resultado = activ.ProgramLogin(new object[] { args[2] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);
            if (resultado == 0)
            {
                Console.WriteLine("Fecha del servidor: " + activ.BuscarFechaServidor());
                int errores;
                object owner = null, parametros = DBNull.Value;
                activ.AS_ApplyUpdates("EMPLEADOS", new object[] { "1001 Ana", "1002 Luis" }, 0, out errores, ref owner);
                object filas = activ.AS_GetRecords("EMPLEADOS", -1, out int leidas, 0, null, ref parametros, ref owner);
                Console.WriteLine("EMPLEADOS (" + leidas + "): " + string.Join(", ", (object[])filas));
            }
            // Dispose runs after the calls, whether or not the login succeeded.
            activ.Dispose();
        }
    }
}
