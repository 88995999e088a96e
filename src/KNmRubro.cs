/*
 * Exposes a remote WCF service to COM clients: KNmRubro implements IAppServer and IKNmRubro by
 * forwarding each call to the channel held in com and turning service errors into COMException.
 * Set_Appserver must run first to build the channel from host and port. ProgramLogin stores its
 * input so that InicializaServer can later rebuild the channel and log in again with the same
 * data. Some methods answer a CommunicationException by calling InicializaServer and repeating the
 * call once, while others only rethrow, so each method's handlers decide whether a retry happens.
 * Dispose closes the channel, or aborts it when it is faulted.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using Midas;
using System.ServiceModel;

namespace KNmRubroBD
{
    /// <summary>
    /// ProgId lets COM clients create the object by name, and AutoDual also exposes the public
    /// members through a dual class interface.
    /// </summary>
    [ComVisible(true), Guid("44AF5452-8A0C-4F0D-8BD5-618968FD4B94"), ProgId("KNmRubroBD.KNmRubro"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmRubro : IAppServer, IDisposable, IKNmRubro
    {
        /// <summary>
        /// Fixed text appended to an exception type name when a call fails by communication error
        /// or timeout. The AppServer methods join them with no separator, as in
        /// "System.TimeoutException" followed directly by this text; the later methods put two
        /// spaces between them.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel that every call goes through. It is null until Set_Appserver runs, so a call
        /// made before that raises NullReferenceException inside the try, and the general handler
        /// wraps it as COMException.
        /// </summary>
        private KNmRubroBD.ServiceReference.IKNmRubroWCF com;

        //variables globales de inicialización
        object g_data_in = null;
        /// <summary>
        /// g_data_in holds the input of the last ProgramLogin so InicializaServer can log in again
        /// with it; g_data_out and g_Txterror receive the output of that repeat login.
        /// </summary>
        object g_data_out = null;
        String g_Txterror = null;
        /// <summary>
        /// Host and port from the last Set_Appserver, reused by InicializaServer to rebuild the
        /// same connection.
        /// </summary>
        String g_host = null;
        String g_port = null;

        /// <summary>
        /// Rebuilds the channel and repeats the login with the stored input; it needs an earlier
        /// Set_Appserver and ProgramLogin to have filled the stored fields.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            int res;
            res = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // Only a result of 1 counts as failure here. ProgramLogin returns 0 on a communication
            // error or timeout, so such a failure does not throw, and the caller's retry then runs
            // on the new channel.
            if (res == 1)
                throw new COMException(g_Txterror);
        }

        #region "AppServer"
        /// <summary>
        /// A communication failure leads to one reconnect and one retry. A timeout leads to a reconnect
        /// and a COMException, with no retry, as the server may have applied the delta already. A
        /// fault, or any other error, becomes a COMException with no retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result becomes DBNull.Value, so the COM caller receives a Null value
                // rather than a null reference.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? System.DBNull.Value;
            }
            catch (FaultException fEx)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // before the next one; otherwise service faults would trigger a reconnect and
                // retry.
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                //Deduzco que la causa es que el dominio se reinicio, por lo tanto vuelvo a llamar el proveedor
                InicializaServer();
                // The retry runs outside any try, so a second failure reaches the COM caller as
                // the unwrapped WCF exception.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? System.DBNull.Value;
            }
            catch (TimeoutException tEx)
            {
                InicializaServer();
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Here a timeout also reconnects and retries once, unlike in AS_ApplyUpdates.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes an empty string, which the next step wraps into a one-element array.
            if (Params is System.DBNull)
                Params = "";
            object[] pparams;
            // The contract takes object[]. A single value, such as the integer 5, is sent as a
            // one-element array holding 5, and on return Params holds that array rather than the
            // scalar.
            if (Params is object[])
                pparams = (object[])Params;
            else
            {
                pparams = new object[1];
                pparams[0] = Params;
            }

            try
            {
                object res;
                res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pparams, ref OwnerData);
                // The parameters as the service gave them back are returned to the caller.
                Params = pparams;
                return res;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                //Deduzco que la causa es que el dominio se reinicio, por lo tanto vuelvo a llamar el proveedor
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pparams, ref OwnerData);
                Params = pparams;
                return res;
            }
            catch (TimeoutException tEx)
            {
                // As on a communication failure, a second error here is not wrapped in
                // COMException.
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pparams, ref OwnerData);
                Params = pparams;
                return res;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pdata;
            // DBNull becomes a one-element array holding an empty string. Any other value is cast
            // to object[], so a scalar throws InvalidCastException before the try and reaches the
            // caller unwrapped.
            if (!(Data is System.DBNull))
                pdata = (object[])Data;
            else
            {
                pdata = new object[1];
                pdata[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, pdata);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                //Deduzco que la causa es que el dominio se reinicio, por lo tanto vuelvo a llamar el proveedor
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pdata);
            }
            catch (TimeoutException tEx)
            {
                // In this method and the next three, a timeout neither reconnects nor retries;
                // only a communication failure does.
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                //Deduzco que la causa es que el dominio se reinicio, por lo tanto vuelvo a llamar el proveedor
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                //Deduzco que la causa es que el dominio se reinicio, por lo tanto vuelvo a llamar el proveedor
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                //Deduzco que la causa es que el dominio se reinicio, por lo tanto vuelvo a llamar el proveedor
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);    
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                // Unlike the other AppServer methods, a communication failure here neither
                // reconnects nor retries. It becomes a COMException that carries the exception's
                // own message.
                throw new COMException(cEx.Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
		#endregion

        #region "Metodos_Login"
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so InicializaServer replays it even if this
                // login fails.
                g_data_in = p_data_in;
                object[] data_in;
                object[] data_out;
                int res;
                // A non-array input throws InvalidCastException inside the try, and the general
                // handler turns it into a COMException that carries only the message.
                data_in = (System.Object[])p_data_in;
                res = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return res;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                // Communication failures and timeouts do not throw here. They return 0, set
                // p_data_out to the integer 0 and put the error text in p_txtError, so a caller
                // can only tell them apart from a plain 0 result by reading p_txtError.
                p_data_out = 0;
                p_txtError = cEx.Message;
                return 0;
            }
            catch (TimeoutException tEx)
            {
                p_data_out = 0;
                p_txtError = tEx.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN_x;
            // DBNull is sent as a one-element array holding an empty string. A non-array value
            // throws InvalidCastException before the try and is not wrapped.
            if (pDataIN is System.DBNull)
            {
                pDataIN_x = new object[1];
                pDataIN_x[0] = "";
            }
            else
            {
                pDataIN_x = (System.Object[])pDataIN;
            }
            try
            {
                object[] pDataOUT_x;
                int res = com.Generic(pDataIN_x, out pDataOUT_x);
                pDataOUT = pDataOUT_x;
                return res;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                // Generic neither reconnects nor retries; both communication failures and timeouts
                // report the inactivity message.
                throw new COMException(cEx.GetType().FullName + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
		#endregion

        #region "Otros"
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                // From here on, the methods only translate errors and never reconnect, apart from
                // EjecutarSQL.
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrprg;
                // A non-array pArrPrograma fails the cast inside the try and is reported as a
                // COMException.
                arrprg = (System.Object[])pArrPrograma;
                object[] pDataOUT_x;
                com.BuscarPathProgramaArreglo(arrprg, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_x);
                // pDataOUT is set only on success; every failure path throws instead.
                pDataOUT = pDataOUT_x;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] data_in;
                data_in = (System.Object[])pDataIN;
                // The service's integer result is returned as it is, with no retry for any error.
                return com.GenerarRMT(data_in);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataIN_x;
                pDataIN_x = (System.Object[])pDataIN;
                // The input must be an object[]; the cast runs inside the try, so a failed cast is
                // reported as a COMException.
                com.AsignaEmpresa(pDataIN_x);
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataIN_x;
                object[] pDataOUT_x;
                int res;
                pDataIN_x = (System.Object[])pDataIN;
                res = com.EjecutarSQL(pDataIN_x, out pDataOUT_x, out pStError);
                pDataOUT = pDataOUT_x;
                return res;
            }
            catch (FaultException fEx)
            {
                throw new COMException(fEx.Message);
            }
            catch (CommunicationException cEx)
            {
                // A connection failure reconnects and runs the SQL once more. A timeout reconnects
                // but does not send the SQL again, as the server may have run it already.
                InicializaServer();
                object[] pDataIN_x;
                object[] pDataOUT_x;
                int res;
                // The input is cast again because the try block's variables are not in scope in
                // this handler. A second failure is not wrapped in COMException.
                pDataIN_x = (System.Object[])pDataIN;
                res = com.EjecutarSQL(pDataIN_x, out pDataOUT_x, out pStError);
                pDataOUT = pDataOUT_x;
                return res;
            }
            catch (TimeoutException tEx)
            {
                InicializaServer();
                throw new COMException(tEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
		#endregion

        //Comienzo de metodos para Comunicacion
        public void Set_Appserver(string host, string port)
        {
            // Stored first so that InicializaServer can rebuild the same connection later.
            g_host = host;
            g_port = port;
            // The old channel is aborted before the new one replaces it, so its connection is released.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The new Channel replaces com, so every later call, retries included, uses it.
            com = new KactusDiscovery.ServiceWrapper<KNmRubroBD.ServiceReference.IKNmRubroWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        //Cierra el canal
        public void Dispose()
        {
            // Does nothing when Set_Appserver never ran. A faulted channel cannot be closed
            // normally, so it is aborted; otherwise Close ends the session that the contract
            // requires.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                    ((IClientChannel)com).Close();
            }
        }
        //Fin de metodos para Comunicacion
    }
}
