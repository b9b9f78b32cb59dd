// Stand-in for the Kactus WCF application server (contract IKRlHhadaWCF), which can't be had here.
// Each call answers with its name, the arguments it received and the session's user and company.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IAppServerService
    {
        private static readonly List<string> proveedores = new List<string>();
        private string usuario;
        private object empresa;

        public static void Main(string[] args)
        {
            string direccion = args.Length > 0 ? args[0] : "net.tcp://localhost:8523/KRlHhada";
            Abrir(direccion);
            Console.WriteLine(direccion);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(string direccion)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), direccion);
            host.Open();
            return host;
        }

        private string Respuesta(string operacion, params object[] argumentos)
        {
            if (this.usuario == null && operacion != "ProgramLogin")
            {
                throw new FaultException("Sesión no iniciada");
            }
            if (operacion.StartsWith("AS_") && argumentos.Length > 0)
            {
                lock (proveedores)
                {
                    if (!proveedores.Contains((string)argumentos[0]))
                    {
                        proveedores.Add((string)argumentos[0]);
                    }
                }
            }
            string texto = operacion + "(" + string.Join(", ", argumentos.SelectMany(a => a as object[] ?? new[] { a ?? "null" }))
                + ") usuario=" + this.usuario + " empresa=" + this.empresa;
            Console.WriteLine(texto);
            return texto;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Respuesta("ProgramLogin", pDataIN);
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            this.usuario = (string)pDataIN[0];
            pDataOUT = new object[] { this.usuario };
            return 0;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return this.Respuesta("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ErrorCount = 0;
            OwnerData = this.Respuesta("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return this.Respuesta("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            this.Respuesta("AS_GetProviderNames");
            lock (proveedores)
            {
                return string.Join(",", proveedores);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return this.Respuesta("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return this.Respuesta("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = this.Respuesta("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { this.Respuesta("Generic", pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.Respuesta("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Respuesta("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[] { this.Respuesta("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Respuesta("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Respuesta("AsignaEmpresa", pDataIN);
            this.empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string texto = this.Respuesta("EjecutarSQL", pDataIN);
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { texto };
            return 0;
        }
    }
}
