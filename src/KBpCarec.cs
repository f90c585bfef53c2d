/*
 * Exposes a server's operations to COM clients by forwarding each call over a session-based WCF
 * channel held in com. Along the way it turns COM variants into the object arrays the contract
 * expects, and turns WCF failures into COMException. Set_Appserver must run first to build the
 * channel, and ProgramLogin next, since it records the login input. When some calls lose their
 * connection, InicializaServer rebuilds the channel from the stored host and port and replays that
 * login, because the new channel starts a new session. FaultException, a subclass of
 * CommunicationException, is always caught first, so a fault the server reports is never taken for
 * a lost connection.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KBpCarecBD.ServiceReference;
using Midas;

namespace KBpCarecBD
{
    /// <summary>
    /// Registered COM clients create this class through the CLSID in Guid and through the ProgId.
    /// AutoDual also exposes every public method, including the Midas.IAppServer ones, through a
    /// generated class interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("95EC9663-1058-4ABB-A598-F4AF97600EA6")]
    [ProgId("KBpCarecBD.KBpCarec")]
    public class KBpCarec : IKBpCarec, Midas.IAppServer, IDisposable
    {
        /// <summary>Objeto de la interface del servidor a utilizar.</summary>
        private IKBpCarecWCF com;
        /// <summary>
        /// Inactivity text appended to the exception type name when a call times out or, in some
        /// methods, loses its connection.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// g_data_in holds the last login input so InicializaServer can replay it. g_data_out and
        /// g_Txterror only receive the outputs of that replayed login.
        /// </summary>
        private object g_data_in, g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The two Set_Appserver arguments, host and port, are kept so a reconnect can rebuild the
        /// channel with the same values.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// COM activation needs this parameterless constructor. No channel exists until
        /// Set_Appserver is called, so any other call made before it finds com null and fails
        /// through its general catch.
        /// </summary>
        public KBpCarec()
        {
        }

        /// <summary>
        /// Reconnects by rebuilding the channel with the stored host and port, then logs in again
        /// with the stored input. A login result of 1 is raised with the server's error text. A
        /// login that itself loses its connection or times out returns 0 instead, so nothing is
        /// raised here and the caller's retry goes ahead on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Sends a delta to the server. On a lost connection it reconnects and retries once; on a
        /// timeout it reconnects and reports the inactivity message without sending the delta
        /// again, as the server may already have applied it. A fault or error in the retry is raised
        /// as a plain WCF exception, not a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a Null variant
                // rather than Empty.
                if (a == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return a;
                }
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException is caught ahead of its base class CommunicationException, so the
                // server's fault message is passed on without a reconnect.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // ErrorCount and OwnerData are filled by this second call, so the caller sees only
                // the retry's values.
                object a = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (a == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return a;
                }
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                // Any other exception, such as the NullReferenceException raised before
                // Set_Appserver has run, becomes a COMException. Its text is the exception type
                // name followed directly by the message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments for the contract, which takes Params as an object array. A
        /// null CommandText becomes an empty string, and a DBNull Params becomes an empty string
        /// before it is wrapped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] pData;

            // An array is passed through unchanged and any other value is wrapped. For example,
            // Params = 5 gives pData = [5], and DBNull gives [""].
            if (Params is object[])
            {
                pData = (object[])Params;
            }
            else
            {
                pData = new object[1];
                pData[0] = Params;
            }
            try
            {
                object a = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pData, ref OwnerData);
                // Params is set to an empty string after each call, so values the server writes
                // back into pData do not reach the COM caller. RecsOut and OwnerData are returned.
                Params = "";
                return a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object a = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pData, ref OwnerData);
                Params = "";
                return a;
            }
            catch (System.TimeoutException)
            {
                // This is the only method here that repeats its call after a timeout: it
                // reconnects and reads again.
                InicializaServer();
                object a = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pData, ref OwnerData);
                Params = "";
                return a;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pData;

            // The cast sits outside the try, so a Data value that is neither DBNull nor an object
            // array raises InvalidCastException to the caller unwrapped. DBNull becomes a
            // one-element array holding an empty string.
            if (!(Data is System.DBNull))
            {
                pData = (object[])Data;
            }
            else
            {
                pData = new object[1];
                pData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and sends the request once more. Unlike AS_ApplyUpdates, a timeout
                // here only reports the inactivity message, without reconnecting.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (System.TimeoutException ex)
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
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // On a lost connection it does a single reconnect and retry. A failure in the
                // retry escapes unwrapped, since it is outside the try.
                InicializaServer();                
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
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
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single reconnect and retry. OwnerData is passed by reference to the retry
                // as well.
                InicializaServer();                
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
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
                // Row is sent as given, with none of the DBNull or array conversion that
                // AS_DataRequest applies.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects: a lost connection is reported as a COMException with the WCF message,
        /// and the command is not sent again.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Stores the endpoint values for reconnects and replaces the channel. Any earlier channel
        /// is aborted first, as on a reconnect it may be faulted.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;

            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // ServiceWrapper builds the channel from the two values. Dispose and the Abort above
            // cast it to IClientChannel, so the channel must implement that interface or those
            // casts throw.
            com = new ServiceWrapper<IKBpCarecWCF>(valueA, valueB).Channel;
        }
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so InicializaServer later replays exactly what the
                // caller passed.
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int a = com.ProgramLogin(pDataIN, out  pDataOUT, out  p_txtError);
                p_data_out = pDataOUT;
                return a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A lost connection or timeout is not raised: the method returns 0, sets
                // p_data_out to 0 and puts the WCF message in the error text. InicializaServer,
                // which only throws on 1, raises nothing for it.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Any other failure, including a cast error on p_data_in or a null channel,
                // becomes a COMException carrying only the message.
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            // DBNull becomes a one-element array holding an empty string. The cast for any other
            // value sits outside the try, so a non-array raises InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
            {
                pData = (object[])pDataIN;
            }
            try
            {
                object[] p_data_out;
                int a = com.Generic(pData, out  p_data_out);
                pDataOUT = p_data_out;
                return a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Generic never reconnects. A lost connection is reported with the inactivity
                // message, the same text as a timeout.
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return (DateTime)com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // From here on, the exception type name and the text are separated by two spaces,
                // while the AS_ methods join them directly.
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException ex)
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
                // Forwards the code as given, with no null check. No failure leads to a reconnect.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // This cast is inside the try, so a non-array pArrPrograma reaches the caller as a
                // COMException naming InvalidCastException. pDataOUT is only set on success, and
                // every failure path throws.
                object[] p_arr_pro = (object[])pArrPrograma;
                object[] p_data_out;
                com.BuscarPathProgramaArreglo(p_arr_pro, pStParams, pStTipUsua, pStCodUsua, out p_data_out);
                pDataOUT = p_data_out;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try, as in BuscarPathProgramaArreglo, and the server's
                // integer result is returned unchanged.
                object[] pData = (object[])pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Sends the array and returns nothing. Like GenerarRMT, it never reconnects.
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// It reconnects and runs the SQL once more on a lost connection. On a timeout it reconnects
        /// and reports the inactivity message without running the SQL again, as the server may
        /// already have run it. Failures in the retry escape without being wrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] p_data_in;
            object[] p_data_out;
            int a;
            try
            {
                // The cast is inside the try, so bad input becomes a COMException through the
                // general catch rather than an unwrapped InvalidCastException.
                p_data_in = (object[])pDataIN;
                a = com.EjecutarSQL(p_data_in, out  p_data_out, out  pStError);
                pDataOUT = p_data_out;
                return a;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The compiler does not count the cast in the try as done here, so it is made again.
                p_data_in = (object[])pDataIN;
                // pDataOUT and pStError come only from this second call.
                a = com.EjecutarSQL(p_data_in, out  p_data_out, out  pStError);
                pDataOUT = p_data_out;
                return a;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws;
                // otherwise Close ends the session in order. com keeps pointing at the closed
                // channel, so later calls through this object fail.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
