/*
 * Exposes a WCF service to COM clients by forwarding each call of the Midas IAppServer interface
 * and of IKGnActiv to a channel that KactusDiscovery.ServiceWrapper builds. Set_Appserver must run
 * first to create the channel, and ProgramLogin then logs in and keeps its input so the session
 * can be rebuilt later. On a CommunicationException or TimeoutException, some methods call
 * InicializaServer to rebuild the channel, log in again and retry once. Other failures become
 * COMExceptions. Dispose closes the channel, or aborts it if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using KGnActivBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace KGnActivBD
{
    /// <summary>
    /// COM contract for the calls that are not part of IAppServer; each maps to a method of the
    /// same name on the WCF contract.
    /// </summary>
    [ComVisible(true)]
    [Guid("63670484-895F-4961-9F7E-3B190FB17814")]   
    public interface IKGnActiv
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Returns the service's result code; the class itself uses 1 to mean failure, both when it
        /// reports a lost connection and when InicializaServer checks a re-login.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string  pStError);
    }
    /// <summary>
    /// One instance owns one channel and its login state; a reconnect in any method replaces com
    /// for every later call on the same instance.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KGnActivBD.KGnActiv")]
    [Guid("01F2975E-8D23-4C76-A0D6-2CF59B1F267B")]

    public class KGnActiv : KGnActivBD.IKGnActiv, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text shown to the COM caller, after the exception type name, when some methods give up
        /// on a timeout or lost connection; it tells the user the inactivity time was exceeded and
        /// to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs; a call made before that fails inside its try block and
        /// reaches the caller as a COMException naming the null-reference exception type.
        /// </summary>
        ServiceReference.IKGnActivWCF com;
        //Variables de conservación de estado
        object g_data_in;
        /// <summary>
        /// Targets for ProgramLogin's out values during InicializaServer; they keep the latest
        /// re-login result and error text.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Kept so InicializaServer can rebuild the channel with the same two values Set_Appserver
        /// last received.
        /// </summary>
        string g_valueA;
        string g_valueB;

        /// <summary>
        /// Does no setup; the client must call Set_Appserver and then ProgramLogin before using the
        /// data methods.
        /// </summary>
        public KGnActiv()
        {
        }

        /// <summary>
        /// Rebuilds the session in two ordered steps: a new channel first, because ProgramLogin
        /// sends through com, then a replay of the last login input. A login that returns 1,
        /// including one that hits a timeout or lost connection, becomes a COMException carrying
        /// the service's error text.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_valueA, this.g_valueB);
            //Entrar al programa, que regenere los datos y credenciales
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }
        
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // Every call replaces the channel reference, so the previous channel is no longer
            // reachable through com.
            com = new KactusDiscovery.ServiceWrapper<IKGnActivWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// The FaultException catch must come before the CommunicationException catch, because
        /// FaultException derives from it and would otherwise trigger a reconnect instead of
        /// passing the service's message through.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resultado;
            try
            {
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is turned into DBNull.Value so the COM caller gets a database null
                // instead of an empty reference.
                return (resultado == null) ? System.DBNull.Value : resultado;
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries exactly once; an exception thrown by the retry or by
                // InicializaServer is not caught by the sibling handlers and leaves the method
                // as-is. ErrorCount and OwnerData then hold the retry's values.
                this.InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (resultado == null) ? System.DBNull.Value : resultado;
            }
            catch (TimeoutException)
            {
                // TimeoutException is not a CommunicationException, so it needs its own catch to
                // get the same reconnect and retry.
                this.InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (resultado == null) ? System.DBNull.Value : resultado;
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator, e.g.
                // "System.InvalidCastException" directly followed by the message text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }            
        }
        

        /// <summary>
        /// Normalizes COM inputs before the call, because the contract needs a non-null command
        /// text and an object array for Params.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            // Traces: DBNull becomes "" and then { "" }; a single value 5 becomes { 5 }; an object
            // array is passed unchanged.
            if (Params is System.DBNull)
                Params = "";
            object[] _params = ((Params is object[]) && !(Params is System.DBNull)) ? (object[])Params : new object[] { Params };
            object resultado;
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                // Params is overwritten with "" after the call, so values the service returns in
                // _params are never handed back to the caller.
                Params = "";
                return resultado;
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// The cast runs outside the try block, so Data that is neither DBNull nor an object array
        /// throws InvalidCastException straight to the caller instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] _Data =  !(Data is System.DBNull) ? (object[])Data : new object[] { "" };
            try
            {
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only a lost connection is retried here; a timeout is reported with the
                // inactivity message and no reconnect.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Same handling as AS_DataRequest: one reconnect and retry on a lost connection, and the
        /// inactivity message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }            
        }


        /// <summary>
        /// Same retry rules as AS_GetProviderNames; OwnerData carries the service's value back
        /// after either attempt.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Same retry rules as AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Never reconnects; a lost connection is reported with its own message, without the type
        /// name.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Login input is stored before the call, so InicializaServer can replay it even when this
        /// attempt fails.
        /// </summary>
        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // The cast sits inside the try block, so a non-array input becomes a COMException
                // with only the cast error's message.
                Object[] _p_data_in = (object[])p_data_in;
                Object[] _p_data_out;
                Int32 resultado = com.ProgramLogin(_p_data_in, out _p_data_out, out p_txtError);
                p_data_out = _p_data_out;
                return resultado;
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                // A lost connection or timeout is returned as result 1 with output 0 and the error
                // text instead of being thrown, and InicializaServer relies on that code.
                p_data_out = 0;
                p_txtError = exc.Message;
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }


        /// <summary>
        /// DBNull input is sent as { "" }. This cast runs before the try block, so other non-array
        /// input throws InvalidCastException unwrapped. No failure here triggers a reconnect.
        /// </summary>
        public Int32 Generic(object pDataIN, out Object pDataOUT)
        {
            object[] _pDataIN = (!(pDataIN is System.DBNull)) ? (object[])pDataIN : new object[] { "" };
            try
            {
                Object[] _pDataOUT;
                Int32 resultado = com.Generic(_pDataIN, out _pDataOUT);
                pDataOUT = _pDataOUT;
                return resultado;
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect; all messages join the type name and text with two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as BuscarFechaServidor: every failure becomes a COMException, with no
        /// retry.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// The cast is inside the try block, so a non-array pArrPrograma reaches the caller as a
        /// COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams , string pStTipUsua , string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] _pArrPrograma = (Object[])pArrPrograma;
                Object[] _pDataOut;
                com.BuscarPathProgramaArreglo(_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOut);
                pDataOUT = _pDataOut;
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as BuscarPathProgramaArreglo: the cast is inside the try block and there
        /// is no retry.
        /// </summary>
        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] _pDataIN = (Object[])pDataIN;
                return com.GenerarRMT(_pDataIN);
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as GenerarRMT; there is no return value, so success is only the absence of
        /// an exception.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] _pDataIN = (Object[])pDataIN;
                com.AsignaEmpresa(_pDataIN);
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnect on a lost connection or timeout. Each branch redoes the
        /// cast and call, and an error in the retry propagates unwrapped.
        /// </summary>
        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                Object[] p_pDataIN = (Object[])pDataIN;
                Object[] p_pDataOUT;
                Int32 resultado = com.EjecutarSQL(p_pDataIN, out p_pDataOUT, out pStError);
                pDataOUT = p_pDataOUT;
                return resultado;
            }
            catch (FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                Object[] p_pDataIN = (Object[])pDataIN;
                Object[] p_pDataOUT;
                Int32 resultado = com.EjecutarSQL(p_pDataIN, out p_pDataOUT, out pStError);
                pDataOUT = p_pDataOUT;
                return resultado;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                Object[] p_pDataIN = (Object[])pDataIN;
                Object[] p_pDataOUT;
                Int32 resultado = com.EjecutarSQL(p_pDataIN, out p_pDataOUT, out pStError);
                pDataOUT = p_pDataOUT;
                return resultado;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// The channel is cast to IClientChannel to reach its state. A faulted channel is aborted
        /// because calling Close on it throws, while a healthy one is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }

    }





}
