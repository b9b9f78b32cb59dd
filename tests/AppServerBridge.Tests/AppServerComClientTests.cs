using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServerBridge;
using Xunit;

namespace AppServerBridge.Tests
{
    public class AppServerComClientTests : IDisposable
    {
        private readonly string servidor;
        private ServiceHost host;

        public AppServerComClientTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            this.servidor = "localhost:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            this.host = AppServer.Servidor.Abrir("net.tcp://" + this.servidor + "/KRlHhada");
        }

        public void Dispose()
        {
            this.host.Abort();
        }

        private AppServerComClient Conectar()
        {
            AppServerComClient cliente = new AppServerComClient();
            cliente.Set_Appserver(this.servidor, "KRlHhada");
            return cliente;
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
        {
            AppServerComClient cliente = this.Conectar();
            object datos;
            string error;

            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);

            Assert.Equal(1, cliente.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("Usuario o clave vacíos", error);
        }
    }
}
