/*
 * Forwards login, generic requests, the server date, exit updates, program-path lookup, RMT
 * generation, company assignment and SQL execution from COM callers to the service channel. It
 * converts the loosely typed COM arguments to object arrays and passes the array results back as
 * plain objects. Failures surface as COMException, with some differences: ProgramLogin reports
 * communication errors and timeouts through its return value and error text, EjecutarSQL
 * reconnects and retries once on a communication error, and the other methods throw with the
 * session-expired text. ProgramLogin also records its input so that the reconnect step in the
 * other part of the class can log in again.
 */
using System;

namespace KNmMDANEBD
{
    public partial class KNmMDANE
    {
        #region "Métodos Genericos"
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            // The input is stored before the try, so even a login that fails still leaves its data
            // for InicializaServer to replay.
            g_data_in = p_data_in;

            try
            {
                // Input that is not an object[] fails this cast inside the try and ends up as a
                // COMException from the general catch.
                object[] DataProgramLoginIN = (object[])p_data_in;
                object[] DataProgramLoginOUT;

                int Programa = com.ProgramLogin(DataProgramLoginIN, out DataProgramLoginOUT, out p_txtError);
                p_data_out = DataProgramLoginOUT;
                return Programa;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // These cases do not throw. They return 0, put a boxed 0 in p_data_out and pass
                // the exception message as the error text, which lets InicializaServer continue
                // after a failed re-login.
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
            catch (Exception e)
            {
                // Unlike the other methods, the text here is only the message, without the type
                // name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] DataGenericIN;
            // A COM Null is sent as a one-element array holding an empty string; any other value
            // has to be an object[] or the cast fails.
            if (pDataIN is System.DBNull)
            {
                DataGenericIN = new object[1];
                DataGenericIN[0] = "";
            }
            else
                DataGenericIN = (object[])pDataIN;

            try
            {
                object[] DataGenericOUT;
                int Programa = com.Generic(DataGenericIN, out DataGenericOUT);
                pDataOUT = DataGenericOUT;
                
                return Programa;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication errors are not retried here and are reported as an expired
                // session.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Errors from here down are reported as the full type name, two spaces and then
                // the text, for example System.TimeoutException followed by two spaces and the
                // Message notice.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(
            object pArrPrograma,
            string pStParams,
            string pStTipUsua,
            string pStCodUsua,
            out object pDataOUT)
        {
            try
            {
                object[] DataBuscarPathProgramaArregloIN = (object[])pArrPrograma;
                object[] DataBuscarPathProgramaArregloOUT;

                // The service fills the out array, which is passed back to the COM caller as a
                // plain object.
                com.BuscarPathProgramaArreglo(DataBuscarPathProgramaArregloIN, pStParams, pStTipUsua, pStCodUsua, out DataBuscarPathProgramaArregloOUT);
                pDataOUT = DataBuscarPathProgramaArregloOUT;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] DataGenerarRMTIN = (object[])pDataIN;
                // The service's integer result is returned unchanged.
                return com.GenerarRMT(DataGenerarRMTIN);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(
            object pDataIN)
        {
            try
            {
                object[] DataAsignaEmpresaIN = (object[])pDataIN;

                // No result is returned; success is shown only by the absence of an exception.
                com.AsignaEmpresa(DataAsignaEmpresaIN);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(
            object pDataIN,
            out object pDataOUT,
            out string pStError)
        {
            try
            {
                object[] DataEjecutarSQLIN = (object[])pDataIN;
                object[] DataEjecutarSQLOUT;

                // The service sets pStError itself, and it is passed back to the caller together
                // with the return code.
                int pRetorno = com.EjecutarSQL(DataEjecutarSQLIN, out DataEjecutarSQLOUT, out pStError);
                pDataOUT = DataEjecutarSQLOUT;

                return pRetorno;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new System.Runtime.InteropServices.COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The channel is rebuilt and the login replayed before the statement is sent a
                // second time. pDataIN is cast again because the try block's locals are out of
                // scope here.
                InicializaServer();
                object[] DataEjecutarSQLIN = (object[])pDataIN;
                object[] DataEjecutarSQLOUT;

                int pRetorno = com.EjecutarSQL(DataEjecutarSQLIN, out DataEjecutarSQLOUT, out pStError);
                pDataOUT = DataEjecutarSQLOUT;

                return pRetorno;
            }
            catch (System.TimeoutException ex)
            {
                // A timeout is reported as an expired session and not retried: the server may
                // already have run the statement, so sending it again could apply it twice.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Has the EventHandler signature used by the channel's Faulted event and does nothing when
        /// it is invoked.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion
    }
}
