/*
 * Exposes the WCF service to COM callers: the service methods forward their arguments to the
 * channel held in com, reshape variant inputs into the object arrays the contract needs, and turn
 * most WCF failures into a COMException. Set_Appserver must run first, since com stays null until
 * it opens a channel; ProgramLogin then saves its payload in g_data_in. On a dropped connection or
 * timeout, several methods call InicializaServer, which opens a new channel from g_server and
 * g_service and replays the saved login. Recovery differs by method: some resend the request, some
 * only reconnect and throw, and others throw or return 1 without reconnecting.
 */
using KactusDiscovery;
using ComServiceProxy.ServiceReference;
using System;

using System.ServiceModel;
using System.Runtime.InteropServices;

namespace ComServiceProxy
{
    /// <summary>
    /// The Guid and ProgId identify the class in the COM registry, so changing them breaks callers
    /// registered against the old values; AutoDual exposes every public member, the IAppServer ones
    /// included, to both early and late binding.
    /// </summary>
    [ComVisible(true)]
    [Guid("F9DE665B-F500-46C3-931B-5E3E008E3D2E")]  
    [ProgId("ComServiceProxy.ComServiceClient")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ComServiceClient : IComServiceClient, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended straight after the exception's type name in most connection and timeout errors.
        /// For example, a timeout in AS_DataRequest yields "System.TimeoutException" followed by
        /// this text with no separator, while BuscarFechaServidor, ActualizarSalidas,
        /// BuscarPathProgramaArreglo, GenerarRMT, AsignaEmpresa and EjecutarSQL put two spaces
        /// between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Channel proxy to the service, replaced by Set_Appserver and by InicializaServer. In most
        /// methods a call made before Set_Appserver fails with a NullReferenceException inside the
        /// try and reaches the caller as a COMException whose text starts with
        /// "System.NullReferenceException".
        /// </summary>
        IWcfService com = null;
        /// <summary>
        /// Login payload saved by ProgramLogin and replayed by InicializaServer; g_data_out and
        /// g_txtError receive that replay's outputs, and g_txtError becomes the COMException text
        /// when the replay returns 1.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_txtError;

        /// <summary>
        /// Arguments saved by Set_Appserver so that InicializaServer can build a new channel from
        /// the same ones.
        /// </summary>
        string g_server;
        string g_service;

        public ComServiceClient()
        {
        }

        /// <summary>
        /// Builds a new channel with the saved arguments, then logs in again with the saved
        /// payload. A login return of 1, which a lost connection or timeout during this login
        /// also gives, is treated as failure and thrown.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver aborts the current channel before building a new one, so the login
            // below runs on the new channel; if ProgramLogin was never called, g_data_in is null
            // and the login sends a null array.
            Set_Appserver(g_server, g_service);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_txtError) == 1)
                throw (new System.Runtime.InteropServices.COMException(g_txtError));
        }
        #region IAppServer Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // Null is turned into DBNull.Value because the COM caller expects a variant it can
                // test as empty.
                object c = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (c == null)
                    return DBNull.Value;
                return c;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                // FaultException derives from CommunicationException, so its catch has to come
                // first; a fault raised by the service is passed on with its own message and never
                // triggers a reconnect.
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // The channel is renewed but Delta is not sent again: the first attempt may have
                // reached the server before the connection dropped, so the loss is reported.
                InicializaServer();
                // If the re-login inside InicializaServer returns 1, its COMException with the
                // login error is thrown instead and this one is never reached.
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message));
            }
            catch (System.TimeoutException te)
            {
                // TimeoutException is not a CommunicationException, so it needs its own catch;
                // here it gets the same reconnect-and-report treatment.
                InicializaServer();
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A missing command text is sent to the service as an empty string rather than null.
            if (CommandText == null)
                CommandText = "";

            // Params is normalised into the object[] the contract needs: an object[] passes
            // through unchanged, DBNull becomes {""}, and any other single value, such as the
            // integer 5, becomes {5}.
            if ((Params is System.DBNull))
                Params = "";

            object[] s;

            if (Params is object[] && !((Params is System.DBNull)))
                s = (object[])Params;
            else
            {
                s = new object[1];
                s[0] = Params;
            }

            try
            {
                object c = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref s, ref OwnerData);
                // On every successful return Params is reset to "", so values the service writes
                // back into s do not reach the COM caller; RecsOut and OwnerData do come back.
                Params = "";
                return c;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects, then sends the same s once more. This retry sits outside the try, so
                // a second failure leaves the method as the raw WCF exception, and a failed
                // re-login leaves it as InicializaServer's COMException.
                InicializaServer();
                object c = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref s, ref OwnerData);
                Params = "";
                return c;
            }
            catch (System.TimeoutException)
            {
                // A timeout is handled like a dropped connection here: reconnect, then one retry.
                InicializaServer();
                object c = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref s, ref OwnerData);
                Params = "";
                return c;
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] s;

            // Data must be DBNull, which becomes {""}, or an object[]. The cast runs before the
            // try, so any other value raises an InvalidCastException that is not converted into a
            // COMException.
            if (!((Data is System.DBNull)))
                s = (object[])Data;
            else
            {
                s = new object[1];
                s[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, s);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a dropped connection is retried after reconnecting; a timeout below is
                // reported without reconnecting, and the current channel is left in com.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, s);             
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // AS_GetProviderNames, AS_GetParams and AS_RowRequest follow the AS_DataRequest
                // pattern: reconnect and resend once after a dropped connection, but report a
                // timeout without reconnecting.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // AS_Execute never reconnects. A dropped connection is reported with the WCF
                // message alone, without the type name or the inactivity text, and the channel
                // stays as it is.
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }

        #endregion

        #region IComServiceClient Members

        /// <summary>
        /// Opens a new channel each time it is called. The old channel, often faulted, is aborted.
        /// </summary>
        public void Set_Appserver(string server, string service)
        {
            g_server = server;
            g_service = service;
            // The cast works because a WCF channel proxy also implements IClientChannel; Abort is
            // used because Close on a faulted channel would throw.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IWcfService>(server, service).Channel;
        }


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so InicializaServer replays exactly what the caller
                // passed. A payload that is not an object[] then fails inside the try and, like
                // any other unexpected error, is rethrown with its message only.
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;
                object[] Data;

                int i = com.ProgramLogin(pDataIN, out Data, out p_txtError);
                p_data_out = Data;
                return i;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Instead of reconnecting, a dropped connection or timeout comes back as code 1
                // with p_data_out set to the boxed integer 0. Because nothing here calls
                // InicializaServer, its replayed login cannot recurse.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (System.TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.Message));
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] s;
            // A DBNull input becomes {""}, and anything else must be an object[]; the cast is
            // outside the try, so an InvalidCastException reaches the caller unwrapped.
            if ((pDataIN is System.DBNull))
            {
                s = new object[1];
                s[0] = "";
            }
            else
                s = (object[])pDataIN;
            try
            {
                object[] Data;
                int i = com.Generic(s, out Data);
                pDataOUT = Data;
                return i;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Generic reports connection loss without reconnecting, and with no space between
                // the type name and the inactivity text.
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message));
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message));
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // From here to AsignaEmpresa, connection loss and timeouts are only reported; the
                // channel stays in com until Set_Appserver runs, directly or through
                // InicializaServer.
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message));
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message));
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try here, so an argument that is not an array is
                // reported as a COMException starting with "System.InvalidCastException".
                object[] s = (object[])pArrPrograma;
                object[] Data;
                com.BuscarPathProgramaArreglo(s, pStParams, pStTipUsua, pStCodUsua, out Data);
                pDataOUT = Data;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message));
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] s = (object[])pDataIN;
                return com.GenerarRMT(s);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message));
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] s = (object[])pDataIN;
                com.AsignaEmpresa(s);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message));
            }
            catch (System.TimeoutException te)
            {
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] s = (object[])pDataIN;
                object[] Data;
                int i = com.EjecutarSQL(s, out Data, out pStError);
                pDataOUT = Data;
                return i;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // As in AS_ApplyUpdates, the statement is not run again after a reconnect.
                InicializaServer();
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message));
            }
            catch (System.TimeoutException te)
            {
                InicializaServer();
                throw (new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + this.Message));
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] s = (object[])pDataIn;
                object[] Data;
                int i = com.Procesar(s, out Data, out pStError);
                pDataOut = Data;
                return i;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Procesar does not reconnect, unlike EjecutarSQL. Connection loss and timeouts
                // come back as code 1, with the WCF message in pStError and the boxed integer 0 in
                // pDataOut, the convention ProgramLogin also uses.
                pDataOut = 0;
                pStError = e.Message;
                return 1;
            }
            catch (System.TimeoutException te)
            {
                pDataOut = 0;
                pStError = te.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }

        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] s = (object[])pDataIn;
                object[] Data;
                int i = com.Progreso(s, out Data, out pStError);
                pDataOut = Data;
                return i;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw (new System.Runtime.InteropServices.COMException(fe.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Progreso reconnects and resends the same pDataIn after both dropped connections
                // and timeouts; the cast is repeated because s from the try block is out of scope
                // in a catch block.
                InicializaServer();

                object[] s = (object[])pDataIn;
                object[] Data;
                int i = com.Progreso(s, out Data, out pStError);
                pDataOut = Data;
                return i;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();

                object[] s = (object[])pDataIn;
                object[] Data;

                int i = com.Progreso(s, out Data, out pStError);
                pDataOut = Data;
                return i;
            }
            catch (Exception e)
            {
                throw (new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message));
            }
        }
        #endregion

        #region IDisposable Members

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on it would throw; otherwise Close
                // ends the session the contract requires in an orderly way.
                if ((((IClientChannel)com).State == CommunicationState.Faulted))
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion
    }


}
