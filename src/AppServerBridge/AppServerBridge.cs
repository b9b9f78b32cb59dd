/*
 * Exposes a COM-visible client that forwards each call from a COM caller to a WCF session service
 * through the channel in com. It converts between COM variants and the object[] parameters the
 * service contract expects. Callers must call Set_Appserver first to build the channel, then
 * ProgramLogin, whose input is kept so the session can be rebuilt later. On a
 * CommunicationException, some methods call InicializaServer to reconnect and log in again with
 * the stored values, then repeat the call once. All other failures are rethrown as COMException,
 * and service faults pass on only their message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace AppServerBridge
{
    /// <summary>
    /// The fixed Guid gives COM clients that bind to this interface a stable identity across builds
    /// and registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("8B72071D-254A-4040-911E-018A4C5D426D")]
    public interface IAppServerComClient
    {
        /// <summary>
        /// Must be called before any other member, because it builds the channel that every other
        /// call uses.
        /// </summary>
        void Set_Appserver(String pStServidor, String pStServicio);
        /// <summary>
        /// A result of 1 means the login failed, and the reason is in p_txtError. InicializaServer
        /// depends on that convention.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams,
               string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);

    }
    /// <summary>
    /// AutoDual generates a dual class interface, so COM clients can reach the Midas.IAppServer
    /// members as well as IAppServerComClient. The ProgId lets clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("9AEF5D1D-40CB-4A2C-B050-8490C841981A")]
    [ProgId("KRlHhadaBD.KRlHhada")]

    public class AppServerComClient : IAppServerComClient, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel to the service. It is null until Set_Appserver runs. A call made before
        /// then throws a NullReferenceException inside the try, and the general catch turns it into
        /// a COMException.
        /// </summary>
        private ServiceReference.IAppServerService com;
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer. g_data_out and
        /// g_Txterror receive the outputs of that replay.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Endpoint arguments saved by Set_Appserver, so that InicializaServer can rebuild the
        /// channel with the same values.
        /// </summary>
        private String g_servidor;
        private String g_servicio;


        /// <summary>
        /// Text appended to the exception type name when a call times out. Some methods also append
        /// it when the connection is lost.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public AppServerComClient()
        {

        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved input. ProgramLogin itself reports
        /// transport failures as result 1, so an unreachable server and a rejected login both end
        /// here as a COMException carrying the error text. The caller's retry never runs on a
        /// failed session.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_servicio);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The caller's Delta, OwnerData and MaxErrors are passed through without conversion,
        /// unlike the array handling in AS_GetRecords.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object Result;

            try
            {

                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, so the COM caller receives a null
                // variant rather than an empty one.
                if (Result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Result;
                }

            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException. This handler must stay
                // before the next one, or service faults would trigger a reconnect instead of
                // being reported.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once. The repeated call is outside the try, so if it
                // fails again its exception reaches the COM caller without COMException wrapping.
                this.InicializaServer();
                Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (Result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return Result;
                }
            }
            catch (TimeoutException ex)
            {
                // TimeoutException is not a CommunicationException, so a timeout is reported here
                // and does not reconnect.
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull becomes "" here and is then wrapped below, so the service always receives a
            // non-empty parameter array.
            if (Params is DBNull)
            {
                Params = "";
            }
           

            object[] miParam;

            // An object[] is passed through as is. Any other value becomes a one-element array:
            // DBNull gives [""], and 5 gives [5].
            if (Params is object[])
                miParam = (object[])Params;
            else {
                miParam = new object[1];
                miParam[0] = Params;
            }

            object Result;

            try
            {

                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref miParam, ref OwnerData);

                // The Params handed back to the caller is always reset to "". Any values the
                // service writes into miParam are not passed on.
                Params = "";
                return Result;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref miParam, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (TimeoutException)
            {
                // Unlike the other members, AS_GetRecords also reconnects and retries after a
                // timeout.
                this.InicializaServer();
                Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref miParam, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] miDataIN;
            // The cast runs before the try. A non-DBNull Data that is not an object[] therefore
            // raises InvalidCastException without COMException wrapping. DBNull is sent as [""].
            if (!(Data is DBNull))
            {
                miDataIN = (object[])Data;
            }
            else
            {
                miDataIN = new object[1];
                miDataIN[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, miDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, miDataIN);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no arguments, so no conversion is needed. It follows the same
                // reconnect-once pattern as AS_DataRequest.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, and whatever the service writes back reaches
                // the COM caller directly.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded untouched. On a retry the same Row and RequestType are sent
                // again.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // AS_Execute never reconnects. A communication failure is reported at once as a
                // COMException carrying only its message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void Dispose()
        {
            // A faulted WCF channel cannot be closed cleanly, so it is aborted. Otherwise Close
            // ends the session in an orderly way. The cast assumes the channel also implements
            // IClientChannel.
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {

            try
            {
                // Saved before the cast and the call, so InicializaServer replays this input even
                // if this login fails.
                g_data_in = p_data_in;
                // A p_data_in that is not an object[] throws inside the try. The general catch
                // then turns it into a COMException.
                Object[] miDataIN = (object[])p_data_in;
                Object[] miDataOUT; int miResult;

                miResult = com.ProgramLogin(miDataIN, out miDataOUT, out p_txtError);
                p_data_out = miDataOUT;
                return miResult;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failures do not throw here. They return 1, with 0 in p_data_out and
                // the message in p_txtError, so InicializaServer can report them itself.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] miDataIN;

            // DBNull input is sent as [""]. Any other value must be an object[]. That cast runs
            // outside the try, so an InvalidCastException escapes as is.
            if (pDataIN is DBNull)
            {
                miDataIN = new object[1];
                miDataIN[0] = "";
            }
            else
            {
                miDataIN = (object[])pDataIN;
            }

            try
            {
                Object[] miDataOUT;

                int miResult = com.Generic(miDataIN, out miDataOUT);
                pDataOUT = miDataOUT;
                return miResult;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic does not reconnect. Connection loss is reported as the exception type
                // name followed by Message.
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// From here, no member except EjecutarSQL reconnects. Each transport failure becomes a
        /// COMException made of the exception type name, two spaces and Message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams,
               string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object[]. If the cast fails, the general catch wraps the
                // error with its type name.
                Object[] miArrPrograma = (object[])pArrPrograma;
                Object[] miDataOUT;
                com.BuscarPathProgramaArreglo(miArrPrograma, pStParams, pStTipUsua, pStCodUsua, out miDataOUT);

                // The service's object[] result is handed back as a plain object, which COM
                // marshals as an array variant.
                pDataOUT = miDataOUT;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // The cast is inside the try, so a wrong input type ends up as a COMException
                // rather than an InvalidCastException.
                Object[] miDataIN = (object[])pDataIN;
                return com.GenerarRMT(miDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // No result is returned. Success is signalled only by the absence of an exception.
                Object[] miDataIN = (object[])pDataIN;
                com.AsignaEmpresa(miDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                // pDataIN must be an object[]. The result code and pStError come straight from the
                // service.
                Object[] miDataIN = (object[])pDataIN;
                Object[] miDataOUT;
                int miRetorno = com.EjecutarSQL(miDataIN, out miDataOUT, out pStError);
                pDataOUT = miDataOUT;
                return miRetorno;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException )
            {
                // After reconnecting, the cast and call are repeated once with the same input. A
                // second failure escapes unwrapped because it happens outside the try.
                this.InicializaServer();
                Object[] miDataIN = (object[])pDataIN;
                Object[] miDataOUT;
                int miRetorno = com.EjecutarSQL(miDataIN, out miDataOUT, out pStError);
                pDataOUT = miDataOUT;
                return miRetorno;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_servidor = pStServidor;
            g_servicio = pStServicio;
            // Replaces com with a new channel built from the same two arguments that were just
            // saved. Every later call, and every reconnect through InicializaServer, goes through
            // this channel.
            this.com = new ServiceWrapper<ServiceReference.IAppServerService>(pStServidor, pStServicio).Channel;           

        }

    }
}
