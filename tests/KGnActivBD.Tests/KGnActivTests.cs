/*
 * Runs each KGnActiv call against the in-process application server over net.tcp on a loopback
 * port that was free at construction. The constructor opens the server, points KGnActiv at it and
 * logs in as ana, so every test starts with a session. Dispose closes the client, then the server.
 * Server rows, params and outputs are static, so they outlive host restarts and single tests, and
 * each test writes under its own provider name.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KGnActivBD;
using KGnActivServer;
using Xunit;

namespace KGnActivBD.Tests
{
    // Cada prueba abre el servidor de aplicaciones (stand-in) en un puerto libre y entra con KGnActiv como el programa Delphi.
    public class KGnActivTests : IDisposable
    {
        readonly string port;
        ServiceHost servidor;
        readonly KGnActiv activ = new KGnActiv();
        readonly object login;
        readonly int resultadoLogin;
        object owner;

        public KGnActivTests()
        {
            // Binding to port 0 lets the operating system pick a free port, and the listener is
            // stopped so the server can take that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            servidor = ServidorKGnActiv.Open("localhost", port);
            activ.Set_Appserver("localhost", port);
            resultadoLogin = activ.ProgramLogin(new object[] { "ana" }, out login, out _);
        }

        public void Dispose()
        {
            activ.Dispose();
            servidor.Close();
        }

        object[] Leer(string proveedor)
        {
            object parametros = DBNull.Value;
            // A count of 0 makes the server return every row of the provider.
            return (object[])activ.AS_GetRecords(proveedor, 0, out _, 0, null, ref parametros, ref owner);
        }

        [Fact]
        public void Login()
        {
            Assert.Equal(0, resultadoLogin);
            Assert.Equal("ana", ((object[])login)[0]);
            // The server rejects an empty user name with result 1. Once the server is closed, even
            // a valid login returns 1 instead of throwing.
            Assert.Equal(1, activ.ProgramLogin(new object[] { "" }, out _, out string error));
            Assert.Equal("Usuario requerido", error);
            servidor.Close();
            Assert.Equal(1, activ.ProgramLogin(new object[] { "ana" }, out _, out error));
        }

        [Fact]
        public void Registros()
        {
            // The server returns null for an update, and the test expects KGnActiv to hand it back
            // as DBNull.Value.
            Assert.Equal(DBNull.Value, activ.AS_ApplyUpdates("REGISTROS", new object[] { "1 Ana", "2 Luis" }, 0, out int errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = DBNull.Value;
            Assert.Equal(new object[] { "1 Ana", "2 Luis" }, activ.AS_GetRecords("REGISTROS", 0, out int leidos, 0, null, ref parametros, ref owner));
            Assert.Equal(2, leidos);
            // A FaultException from the server surfaces from KGnActiv as a COMException with the
            // same message.
            Assert.Equal("Proveedor NINGUNO no existe", Assert.Throws<COMException>(() => Leer("NINGUNO")).Message);
        }

        [Fact]
        public void InformacionDelProveedor()
        {
            object parametros = new object[] { "p1", 2 };
            activ.AS_Execute("PARAMETROS", "", ref parametros, ref owner);
            Assert.Contains("PARAMETROS", (object[])activ.AS_GetProviderNames());
            Assert.Equal(new object[] { "p1", 2 }, activ.AS_GetParams("PARAMETROS", ref owner));
        }

        [Fact]
        public void Solicitudes()
        {
            Assert.Equal("fila", activ.AS_RowRequest("SOLICITUDES", "fila", 0, ref owner));
            // A DBNull.Value request is expected back as a one-element array holding an empty
            // string.
            Assert.Equal(new object[] { "" }, activ.AS_DataRequest("SOLICITUDES", DBNull.Value));
        }

        [Fact]
        public void EmpresaYGeneric()
        {
            activ.AsignaEmpresa(new object[] { "E01" });
            // Generic returns the input count, 2, and its output starts with the login user and
            // the assigned company: ana, E01, a, b.
            Assert.Equal(2, activ.Generic(new object[] { "a", "b" }, out object datos));
            Assert.Equal(new object[] { "ana", "E01", "a", "b" }, datos);
        }

        [Fact]
        public void FechaDelServidor()
        {
            // Server and test read the same process clock, so a minute either side covers the
            // round trip.
            Assert.InRange(activ.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Programas()
        {
            activ.BuscarPathProgramaArreglo(new object[] { "NOMINA", "PERSONAL" }, "-p", "A", "ana", out object rutas);
            // Each path is the program name plus ".exe ", then the params, user type and user code
            // joined by spaces.
            Assert.Equal(new object[] { "NOMINA.exe -p A ana", "PERSONAL.exe -p A ana" }, rutas);
            activ.ActualizarSalidas("NOMINA");
            Assert.Contains("NOMINA", ServidorKGnActiv.Salidas);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, activ.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Assert.Equal(0, activ.EjecutarSQL(new object[] { "SELECT 1" }, out object datos, out string error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
            Assert.Equal(1, activ.EjecutarSQL(new object[] { "" }, out _, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void RecuperaLaSesion()
        {
            activ.AS_ApplyUpdates("RECUPERA", new object[] { "fila" }, 0, out _, ref owner);
            // Restarting the host drops every server session, and the test expects KGnActiv to
            // recover for the calls that follow. The row is still there because Filas is static.
            servidor.Close();
            servidor = ServidorKGnActiv.Open("localhost", port);
            Assert.Equal(new object[] { "fila" }, Leer("RECUPERA"));
            servidor.Close();
            servidor = ServidorKGnActiv.Open("localhost", port);
            Assert.Equal(0, activ.EjecutarSQL(new object[] { "SELECT 1" }, out object datos, out _));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            activ.Dispose();
            // After Dispose, a call raises COMException rather than reopening the channel.
            Assert.Throws<COMException>(() => activ.GenerarRMT(new object[] { 1 }));
        }
    }
}
