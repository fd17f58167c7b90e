/*
 * Exposes to COM a client object that forwards each call, both the Midas.IAppServer data-provider
 * methods and the IKBpPmefe application calls, to a session-mode WCF service through the channel
 * held in com. Set_Appserver must run first to create that channel, and ProgramLogin records its
 * login input so InicializaServer can later rebuild the channel and replay the login. Methods
 * normalize COM arguments (DBNull to a one-element array, object to object[]) and turn failures
 * into COMException. On communication errors, and in some methods on timeouts, they reconnect and
 * retry once; the rest report an inactivity message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KBpPmefeBD.ServiceReference;


namespace KBpPmefeBD
{
    [ComVisible(true)]
    [Guid("890CB267-0E8F-4E0B-80F8-B176E8723E6C")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KBpPmefeBD.KBpPmefe")]
    public class KBpPmefe : IKBpPmefe, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text sent to COM callers after the exception type name when a call fails by timeout, or
        /// in some methods by communication error, and is not retried.
        /// </summary>
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Creates no channel; every service call fails until Set_Appserver has supplied one.
        /// </summary>
        public KBpPmefe()
        {
        }

        /// <summary>
        /// The service channel; replaced by Set_Appserver and released by Dispose.
        /// </summary>
        IKBpPmefeWCF com;
        /// <summary>
        /// Last login input passed to ProgramLogin, replayed by InicializaServer after a reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; only the error text is read, to build the
        /// exception when the replay fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint values kept by Set_Appserver so InicializaServer can rebuild the channel
        /// without help from the caller.
        /// </summary>
        string g_valueA;
        string g_valueB;
        /// <summary>
        /// Rebuilds the channel from the stored endpoint values and logs in again; Set_Appserver
        /// must run first so the replay login uses the new channel. A login result of 0 is failure
        /// and its error text is raised to the caller.
        /// </summary>
        private void InicializaServer()
        {
            
            Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin swallows communication and timeout errors and returns 0, so a server
            // that is still unreachable fails this check too, with the error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 0)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Stores the two endpoint values so a reconnect can reuse them, then replaces the current
        /// channel, aborting the old one.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The new wrapper is built before the old channel is dropped, so if construction
            // throws, the current channel stays in com.
            ServiceWrapper<IKBpPmefeWCF> wrapper = new ServiceWrapper<IKBpPmefeWCF>(valueA, valueB);
            // Abort, not Close, because the old channel may be faulted, where Close would throw;
            // Abort ends it at once without a round trip to the service.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = wrapper.Channel;
        }


        private void OnChannelFaulted(object sender, System.EventArgs e)
        {

        }


        #region IAppServer Members

        #region Implementación de AppServer

        /// <summary>
        /// Forwards an update batch; on a communication error or a timeout it reconnects, logs in
        /// again and sends the same Delta once more.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object deltaRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is returned as DBNull.Value, which COM interop marshals as a Null
                // variant instead of Empty.
                if (deltaRet == null)
                    return DBNull.Value;

                return deltaRet;
            }
            catch (FaultException fault)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // first: a fault reported by the service is passed on with its message and never
                // triggers a reconnect.
                throw new COMException(fault.Message);
            }

            catch (CommunicationException)
            {
                // Exceptions thrown in a catch block are not handled by the sibling clauses, so a
                // failed login here surfaces as the COMException from InicializaServer, and a
                // failure of the repeated call reaches the caller unwrapped.
                InicializaServer();
                object delta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (delta == null)
                    return DBNull.Value;

                return delta;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object delta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (delta == null)
                    return DBNull.Value;

                return delta;
            }
            catch (Exception ex)
            {
                // Other errors carry the type name joined to the message with no separator, for
                // example System.InvalidCastException followed directly by its text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        public object AS_GetRecords(
            string ProviderName, int Count, out int RecsOut, int
            Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service contract needs a non-null command text and an object[] for Params.
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes an empty string, which the next test wraps, so DBNull is sent as {""}
            // and a single value such as 5 as {5}; an object[] is passed as it is.
            if (Params is DBNull)
                Params = "";
            object[] objParams;
            if ((Params is object[]) && !(Params is DBNull))
                objParams = ((object[])Params);
            else
            {
                objParams = new object[1];
                objParams[0] = Params;
            }

            try
            {
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                // Params is set to an empty string after the call, so values the service wrote
                // back into objParams are not returned to the caller.
                Params = "";
                return data;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }

            catch (CommunicationException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Data must be DBNull or an object[]; any other value fails the cast before the try block,
        /// so that error reaches COM without being wrapped.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;
            if ((Data is DBNull))
            {
                objData = new object[1];
                objData[0] = "";
            }
            else
            {
                objData = ((object[])Data);
            }
            try
            {
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }

            catch (CommunicationException)
            {
                // Only communication errors are retried here; a timeout is reported as inactivity.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objData);
            }

            catch (TimeoutException err)
            {
                // The message is the exception type name followed directly by InactivityMessage,
                // with no space between them.
                throw new COMException(err.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same recovery rules as AS_DataRequest: one reconnect and retry on communication errors,
        /// no retry on timeouts.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Follows the AS_DataRequest recovery rules; OwnerData travels both ways by reference.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded untouched, unlike Data in AS_DataRequest, and is not normalized from
        /// DBNull.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }

            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref  OwnerData);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the retrying AS_ methods, it never reconnects: a communication error is passed on
        /// with its message only, and a timeout as the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref  OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }

            catch (CommunicationException cof)
            {

                throw new COMException(cof.Message);
            }

            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + InactivityMessage);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #region IKBpPmefe Members

        /// <summary>
        /// Never calls InicializaServer, which itself calls this method, so a failing login cannot
        /// recurse into another reconnect.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so the next reconnect replays this input even if this
                // login fails.
                g_data_in = p_data_in;
                object[] salida;
                // p_data_in must be an object[]; a failed cast lands in the last clause as a
                // COMException carrying only the message.
                int retorno = com.ProgramLogin((object[])p_data_in, out salida, out p_txtError);
                p_data_out = salida;
                return retorno;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                // Communication errors and timeouts are returned as 0, with the message in
                // p_txtError and 0 in p_data_out, not thrown; InicializaServer treats 0 as failure
                // and raises that text.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException err)
            {
                p_data_out = 0;
                p_txtError = err.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Forwards a general request; a DBNull input is sent as {""} and any other value must be
        /// an object[], since the cast runs before the try block.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] dataIN;
            if (pDataIN is DBNull)
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }
            else
                dataIN = (object[])pDataIN;


            try
            {
                object[] dataOUT;
                int retVal = com.Generic(dataIN, out dataOUT);
                pDataOUT = dataOUT;
                return retVal;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cof)
            {
                // No reconnect here: communication errors and timeouts both report the type name
                // and the inactivity message.
                throw new COMException(cof.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #endregion
        #endregion

        /// <summary>
        /// From here to the end, messages separate the type name from the text with two spaces,
        /// unlike the AS_ methods above.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }

            catch (CommunicationException cof)
            {
                throw new COMException(cof.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Has no retry; every failure becomes a COMException as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }

            catch (CommunicationException cof)
            {
                throw new COMException(cof.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma runs inside the try, so a value that is not an object[] becomes
        /// a COMException in the two-space format.
        /// </summary>
        public void BuscarPathProgramaArreglo(
        object pArrPrograma,
        string pStParams,
        string pStTipUsua,
        string pStCodUsua,
        out object pDataOUT
        )
        {
            try
            {
                object[] dataOUT;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOUT);
                pDataOUT = dataOUT;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cof)
            {
                throw new COMException(cof.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Same error handling as ActualizarSalidas; pDataIN must be an object[], checked by the
        /// cast inside the try.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cof)
            {
                throw new COMException(cof.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Sends pDataIN, which must be an object[], and returns nothing; failures follow the same
        /// no-retry rules.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException cof)
            {
                throw new COMException(cof.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Of the calls outside the AS_ group, the only one that retries: on a communication error
        /// or timeout it reconnects, logs in again and runs the same request once more.
        /// </summary>
        public int EjecutarSQL(
            object pDataIN,
            out object pDataOUT,
            out string pStError
            )
        {
            try
            {
                object[] dataOUT;
                int retVal = com.EjecutarSQL((object[])pDataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return retVal;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }

            catch (CommunicationException)
            {
                InicializaServer();
                object[] dataOUT;
                // The retry assigns both out parameters itself, since the failed first call did
                // not; its own errors are not caught.
                int retVal = com.EjecutarSQL((object[])pDataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return retVal;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] dataOUT;
                int retVal = com.EjecutarSQL((object[])pDataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;
                return retVal;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }



}
