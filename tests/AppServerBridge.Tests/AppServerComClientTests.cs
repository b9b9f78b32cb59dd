/*
 * Each test runs against a fresh in-process stub server on a free loopback port, opened by the
 * constructor and aborted by Dispose. Conectar builds a client and by default logs in as ana, so
 * the server's echoed text carries that user. The tests check that arguments round-trip through
 * that echo and that calls made without a session fail as COMException with the server's message.
 * They also check that after a server restart only AS_GetRecords recovers, and that Dispose closes
 * the channel.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace AppServerBridge.Tests
{
    public class AppServerComClientTests : IDisposable
    {
        private readonly string servidor;
        private ServiceHost host;

        public AppServerComClientTests()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so the stub
            // host can bind that same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            this.servidor = "localhost:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            this.AbrirServidor();
        }

        /// <summary>
        /// Also called after an abort to start a new host on the same address; it replaces host, so
        /// Dispose aborts the newest one.
        /// </summary>
        private void AbrirServidor()
        {
            this.host = AppServer.Servidor.Abrir("net.tcp://" + this.servidor + "/KRlHhada");
        }

        public void Dispose()
        {
            // The ProgramLogin test aborts the host itself midway, so there this Abort runs on a
            // host already torn down.
            this.host.Abort();
        }

        /// <summary>
        /// Without login the stub session has no user, so it rejects every call except ProgramLogin
        /// with "Sesión no iniciada". The login result is not checked here.
        /// </summary>
        private AppServerComClient Conectar(bool iniciarSesion = true)
        {
            AppServerComClient cliente = new AppServerComClient();
            cliente.Set_Appserver(this.servidor, "KRlHhada");
            if (iniciarSesion)
            {
                object datos;
                string error;
                cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error);
            }
            return cliente;
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
        {
            AppServerComClient cliente = this.Conectar(false);
            object datos;
            string error;

            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);

            Assert.Equal(1, cliente.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("Usuario o clave vacíos", error);

            // With the host gone, the test expects a result of 1 rather than an exception, so a
            // transport failure in ProgramLogin shows up as a failed login.
            this.host.Abort();
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        [Fact]
        public void Lecturas_ReenvianLoPedidoYDevuelvenLaRespuestaDelServidor()
        {
            Midas.IAppServer cliente = this.Conectar();
            int recsOut;
            object parametros = new object[] { "a", 2 };
            object ownerData = "od";

            // The stub flattens array arguments, so Params {"a", 2} prints as "a, 2" between the
            // command text and OwnerData. empresa is empty because AsignaEmpresa has not run in
            // this session, and RecsOut is the stub's Params.Length, 2.
            object registros = cliente.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, "select 1", ref parametros, ref ownerData);
            Assert.Equal("AS_GetRecords(EMPLEADOS, -1, 0, select 1, a, 2, od) usuario=ana empresa=", registros);
            Assert.Equal(2, recsOut);
            // The test expects the client to hand Params back as an empty string after the call.
            Assert.Equal("", parametros);

            // A single non-array value is expected to reach the server as one element, so
            // Params.Length gives RecsOut 1.
            parametros = "solo";
            cliente.AS_GetRecords("CARGOS", -1, out recsOut, 0, "select 2", ref parametros, ref ownerData);
            Assert.Equal(1, recsOut);

            parametros = DBNull.Value;
            registros = cliente.AS_GetRecords("CARGOS", -1, out recsOut, 0, null, ref parametros, ref ownerData);
            // The null command text and the DBNull parameters each show as an empty entry, not as
            // the "null" the stub writes for a null argument.
            Assert.Equal("AS_GetRecords(CARGOS, -1, 0, , , od) usuario=ana empresa=", registros);

            Assert.Equal("AS_GetParams(NOMINA, od) usuario=ana empresa=", cliente.AS_GetParams("NOMINA", ref ownerData));
            Assert.Equal("AS_RowRequest(NOMINA, fila, 3, od) usuario=ana empresa=", cliente.AS_RowRequest("NOMINA", "fila", 3, ref ownerData));
            // An array Data is flattened to "x, y"; DBNull.Value yields a single empty entry.
            Assert.Equal("AS_DataRequest(NOMINA, x, y) usuario=ana empresa=", cliente.AS_DataRequest("NOMINA", new object[] { "x", "y" }));
            Assert.Equal("AS_DataRequest(NOMINA, ) usuario=ana empresa=", cliente.AS_DataRequest("NOMINA", DBNull.Value));
            // The provider list is static and shared by every session and host in the process, so
            // only its tail is checked: these three names in first-use order.
            Assert.EndsWith("EMPLEADOS,CARGOS,NOMINA", (string)cliente.AS_GetProviderNames());
        }

        [Fact]
        public void Escrituras_DevuelvenOwnerDataDelServidor()
        {
            Midas.IAppServer cliente = this.Conectar();
            int errores;
            object ownerData = "od";

            // The stub returns null, but the test expects the client to turn it into DBNull.Value.
            // OwnerData comes back as the server's echo.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("EMPLEADOS", "delta", 5, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal("AS_ApplyUpdates(EMPLEADOS, delta, 5, od) usuario=ana empresa=", ownerData);

            object parametros = "p";
            ownerData = "od";
            // AS_Execute returns nothing, so the echo reaches the caller only through ref
            // OwnerData.
            cliente.AS_Execute("EMPLEADOS", "delete", ref parametros, ref ownerData);
            Assert.Equal("AS_Execute(EMPLEADOS, delete, p, od) usuario=ana empresa=", ownerData);
        }

        [Fact]
        public void LlamadasKactus_ReenvianLoPedidoYDevuelvenLaRespuestaDelServidor()
        {
            AppServerComClient cliente = this.Conectar();
            object salida;
            string error;

            // The stub returns pDataIN.Length and echoes "Generic()", so DBNull.Value is expected
            // to arrive as one element that prints as empty.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "Generic() usuario=ana empresa=" }, (object[])salida);
            // The server runs in this process, so its DateTime.Now shares the test's clock.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            cliente.ActualizarSalidas("P01");
            cliente.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "s", "A", "ana", out salida);
            Assert.Equal(new object[] { "BuscarPathProgramaArreglo(P01, P02, s, A, ana) usuario=ana empresa=" }, (object[])salida);
            Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));

            // AsignaEmpresa must come first: it stores the company in the session, which is why
            // the next echo ends with empresa=E7.
            cliente.AsignaEmpresa(new object[] { "E7" });
            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "EjecutarSQL(select 1) usuario=ana empresa=E7" }, (object[])salida);
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        // Every forwarded call; on Mono a lost session shows as a timeout, after which only the read
        // AS_GetRecords (the second) is sent again; a write may already have been applied.
        private static Func<object>[] Llamadas(AppServerComClient cliente)
        {
            // The lambdas capture these locals, so all delegates in one array share them, while
            // each call to Llamadas gets a fresh set.
            object salida = null;
            object ownerData = "";
            object parametros = "";
            string error;
            int numero;
            // Order matters: SesionPerdida treats index 1, AS_GetRecords, as the only call
            // expected to succeed.
            return new Func<object>[]
            {
                () => { cliente.AS_ApplyUpdates("P", "", 0, out numero, ref ownerData); return ownerData; },
                () => cliente.AS_GetRecords("P", -1, out numero, 0, "", ref parametros, ref ownerData),
                () => { cliente.EjecutarSQL(new object[] { "s" }, out salida, out error); return ((object[])salida)[0]; },
                () => cliente.AS_DataRequest("P", DBNull.Value),
                () => cliente.AS_GetProviderNames(),
                () => cliente.AS_GetParams("P", ref ownerData),
                () => cliente.AS_RowRequest("P", "", 0, ref ownerData),
                () => { cliente.AS_Execute("P", "", ref parametros, ref ownerData); return null; },
                () => cliente.Generic(DBNull.Value, out salida),
                () => cliente.BuscarFechaServidor(),
                () => { cliente.ActualizarSalidas("P"); return null; },
                () => { cliente.BuscarPathProgramaArreglo(new object[0], "", "", "", out salida); return null; },
                () => cliente.GenerarRMT(new object[0]),
                () => { cliente.AsignaEmpresa(new object[] { "E" }); return null; },
            };
        }

        [Fact]
        public void SinSesion_CadaLlamadaLanzaCOMExceptionConElMensajeDelServidor()
        {
            // The test expects the client to turn the stub's FaultException into a COMException
            // with the same message.
            foreach (Func<object> llamada in Llamadas(this.Conectar(false)))
            {
                Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => llamada()).Message);
            }
        }

        [Fact]
        public void SesionPerdida_SeRecuperaSoloDondeHayReintento()
        {
            // Llamadas(null) is used only for its length of 14; its lambdas never run, so the null
            // client is never touched.
            for (int i = 0; i < Llamadas(null).Length; i++)
            {
                // Each round logs in a fresh client, then the host is aborted and reopened on the
                // same address, so the new server holds no session for it.
                Func<object> llamada = Llamadas(this.Conectar())[i];
                this.host.Abort();
                this.AbrirServidor();
                if (i == 1)
                {
                    // An echo ending in usuario=ana shows that the resent call ran in a session
                    // logged in again as ana.
                    Assert.EndsWith("usuario=ana empresa=", (string)llamada());
                }
                else
                {
                    Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                        Assert.Throws<COMException>(() => llamada()).Message);
                }
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            AppServerComClient cliente = this.Conectar();
            cliente.Dispose();
            // After Dispose, any call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }
    }
}
