// Stand-in for the Kactus application server: hosts the contract IKGnActivWCF on NetTcpBinding
// and builds each answer from what it is sent, keeping its rows and params in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KGnActivBD.ServiceReference;

namespace KGnActivServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServidorKGnActiv : IKGnActivWCF
    {
        // Compartido por todas las sesiones
        public static readonly Dictionary<string, List<object>> Filas = new Dictionary<string, List<object>>();
        public static readonly Dictionary<string, object> Parametros = new Dictionary<string, object>();
        public static readonly List<string> Salidas = new List<string>();
        private static readonly object Bloqueo = new object();

        // Propio de la sesión
        object[] login;
        object empresa;

        public static ServiceHost Open(string host, string port)
        {
            ServiceHost servidor = new ServiceHost(typeof(ServidorKGnActiv));
            ServiceEndpoint endpoint = servidor.AddServiceEndpoint(typeof(IKGnActivWCF), new NetTcpBinding(), "net.tcp://" + host + ":" + port + "/IKGnActivWCF");
            KnownTypesOperationBehavior.Aplicar(endpoint.Contract);
            servidor.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            servidor.Open();
            return servidor;
        }

        public static void Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "localhost";
            string port = args.Length > 1 ? args[1] : "8523";
            ServiceHost servidor = Open(host, port);
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://" + host + ":" + port + "/IKGnActivWCF. Enter para terminar.");
            Console.ReadLine();
            servidor.Close();
        }

        private void ValidarSesion()
        {
            if (login == null)
                throw new FaultException("Sesión no iniciada");
        }

        private static string Texto(object[] datos)
        {
            return datos != null && datos.Length > 0 ? Convert.ToString(datos[0]) : "";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = Texto(pDataIN);
            if (usuario == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 1;
            }
            login = pDataIN;
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            lock (Bloqueo)
            {
                if (!Filas.ContainsKey(ProviderName))
                    Filas[ProviderName] = new List<object>();
                Filas[ProviderName].AddRange(Delta as object[] ?? new object[] { Delta });
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            object[] filas;
            lock (Bloqueo)
            {
                if (!Filas.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor " + ProviderName + " no existe");
                filas = Count > 0 ? Filas[ProviderName].Take(Count).ToArray() : Filas[ProviderName].ToArray();
            }
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (Bloqueo)
                return Filas.Keys.Union(Parametros.Keys).ToArray<object>();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            lock (Bloqueo)
                return Parametros.ContainsKey(ProviderName) ? Parametros[ProviderName] : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            lock (Bloqueo)
                Parametros[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = new object[] { login[0], empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            lock (Bloqueo)
                Salidas.Add(pStCodProg);
            Console.WriteLine("Salida del programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams + " " + pStTipUsua + " " + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            if (Texto(pDataIN) == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
