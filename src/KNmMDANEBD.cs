/*
 * Puts a WCF service channel behind a COM-visible object so COM callers can use it as a Midas app
 * server. Set_Appserver builds the channel from a host and port and has to run before any other
 * call, since every method uses that channel. ProgramLogin, in the other part of the class, stores
 * the login data that InicializaServer replays when a connection drops. Each AS_ method forwards
 * to the channel and turns failures into COMException; most of them rebuild the channel, log in
 * again and retry once on a communication error. Dispose closes or aborts the channel.
 */
using System;
using KactusDiscovery;

namespace KNmMDANEBD
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.GuidAttribute("E13DE097-1036-4E47-ADCE-3FF89A165616")]
    [System.Runtime.InteropServices.ProgId("KNmMDANEBD.KNmMDANE")]

    public partial class
    KNmMDANE :  IKNmMDANE, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Client variables
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        // your client variables
        private ServiceReference.IKactusService com;
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer after a dropped
        /// connection; it stays null until ProgramLogin has run.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so InicializaServer can rebuild the channel to the same
        /// host and port.
        /// </summary>
        private String g_host;
        private String g_port;

        /// <summary>
        /// Default constructor
        /// </summary>
        public KNmMDANE()
        {
        }

        /// <summary>
        /// Reconnect step used by the retry paths: it opens a new channel to the stored endpoint,
        /// then logs in again with the stored login input. It relies on Set_Appserver and
        /// ProgramLogin having already run.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // Only a result of 1 is treated as a failed login. ProgramLogin turns communication
            // errors and timeouts into a result of 0, so those cases do not throw here, and the
            // caller goes on to retry on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        /// <summary>
        /// Create a Session
        /// </summary>
        public void Set_Appserver(string host, string port)
        {

            g_host = host;
            g_port = port;
            // The wrapper creates the typed channel for this host and port; only its Channel is
            // kept, in com.
            ServiceWrapper<ServiceReference.IKactusService> siteDiscovery = new ServiceWrapper<ServiceReference.IKactusService>(host, port);
            // Any previous channel is aborted, not closed, so its connection is released even when
            // its server is gone.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            com = siteDiscovery.Channel;
        }

        /// Exposed methods.
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch has to come first.
            // Otherwise a fault raised by the server would cause a reconnect and a second attempt
            // instead of being reported.
            try
            {
                object ReturnObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant.
                if (ReturnObject == null)
                    return System.DBNull.Value;

                return ReturnObject;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry runs inside the catch clause, so an exception from the second attempt
                // is not handled by the sibling catches and reaches the caller unwrapped.
                InicializaServer();
                object ReturnObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (ReturnObject == null)
                    return System.DBNull.Value;

                return ReturnObject;
            }
            catch (System.TimeoutException tex)
            {
                // A timeout is reported as session expiry and not retried: the server may still
                // apply the delta, so sending it again could apply it twice.
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other error becomes a COMException whose text is the full type name followed
                // directly by the message, with no separator between them.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is replaced with an empty string before it goes on the wire.
            if (CommandText == null)
                CommandText = "";

            // Params is normalised to an array: a COM Null becomes "" and is then wrapped as {""},
            // an object[] passes through unchanged, and any other single value is wrapped, so 5
            // becomes {5}.
            if (Params is System.DBNull)
                Params = "";

            object[] DataParams;
            if (Params is object[])
                DataParams = (object[])Params;
            else
            {
                DataParams = new object[1];
                DataParams[0] = Params;
            }

            try
            {
                object ReturnObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref DataParams, ref OwnerData);
                // The caller's Params is reset to "" after the call; whatever the service wrote
                // back into DataParams is not copied out.
                Params = "";

                return ReturnObject;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object ReturnObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref DataParams, ref OwnerData);
                Params = "";

                return ReturnObject;
            }
            catch (System.TimeoutException)
            {
                // A timeout here reconnects and retries in the same way as a communication error
                // does, unlike in the other AS_ methods.
                InicializaServer();
                object ReturnObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref DataParams, ref OwnerData);
                Params = "";

                return ReturnObject;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] DataParams;
            // The cast runs before the try, so a Data value that is neither DBNull nor object[]
            // raises InvalidCastException directly instead of a COMException.
            if (!(Data is System.DBNull))
                DataParams = (object[])Data;
            else
            {
                DataParams = new object[1];
                // A COM Null is sent as a one-element array holding an empty string.
                DataParams[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, DataParams);                
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataParams);
            }
            catch (System.TimeoutException tex)
            {
                // The text is the exception's full type name joined directly to the
                // inactivity-timeout notice held in Message, which asks the user to log in again.
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // OwnerData is passed by ref again on the retry, so it holds whatever the first
                // attempt left in it, if that attempt changed it before failing.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Of the AS_ methods, this is the only one that does not reconnect on a communication
        /// error; it passes that error's message straight on.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Close on a faulted channel would throw, so a faulted channel is aborted and any other
        /// channel gets a graceful Close. Nothing happens if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if(com!=null)
            {
                if(((System.ServiceModel.IClientChannel)com).State==System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }else{
                    ((System.ServiceModel.ICommunicationObject)com).Close();
                }
            }
        }

    }
}
