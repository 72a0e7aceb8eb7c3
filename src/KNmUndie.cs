/*
 * Exposes a COM-visible object that forwards each call from a COM client to a session-based WCF
 * service through the channel held in com, and turns a service fault into a COMException carrying
 * its message. Set_Appserver must run first to build the channel, and ProgramLogin then logs in.
 * Both keep their inputs in fields so that InicializaServer can rebuild the channel and replay the
 * login. AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams,
 * AS_RowRequest and EjecutarSQL retry once on that rebuilt channel after a dropped connection, and
 * AS_GetRecords does so after a timeout as well. COM variants are reshaped into object[] before
 * sending, and the array outputs are handed back as object.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmUndieBD.ServiceReference;
using Microsoft.Win32;




namespace KNmUndieBD
{
    /// <summary>
    /// The fixed GUID is what identifies this interface to COM clients. Changing it, or changing or
    /// reordering the members, alters the binary contract that registered clients were built
    /// against.
    /// </summary>
    [ComVisible(true)]
    [Guid("DDA3773B-87FD-4A49-93B2-546F3DE81747")]
    public interface IKNmUndie
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out System.Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(System.Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out System.Object pDataOUT);
        int GenerarRMT(System.Object pDataIN);
        void AsignaEmpresa(System.Object pDataIN);
        int EjecutarSQL(System.Object pDataIN, out System.Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// Besides IKNmUndie, the class implements Midas.IAppServer through the AS_ methods, each of
    /// which forwards to the same-named operation on com. AutoDual generates a dual interface from
    /// the public members, and COM clients create the object by its ProgId.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("0C2AFC9E-02A2-46B3-B7D9-915A32D051E8")]
    [ProgId("KNmUndieBD.KNmUndie")]
    public class KNmUndie : IKNmUndie, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This is the only route to the service. Set_Appserver replaces it on every call, and
        /// Dispose casts it to IClientChannel to close it.
        /// </summary>
        private IKNmUndieWCF com;
        /// <summary>
        /// Holds the payload of the last ProgramLogin call, which InicializaServer sends again
        /// after rebuilding the channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output and error text of a replayed login. When that login returns 1,
        /// g_Txterror becomes the COMException message.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The host and port last given to Set_Appserver, which InicializaServer reuses to reach
        /// the same endpoint.
        /// </summary>
        private string g_host;
        private string g_port;
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must stay first in
            // every method. Otherwise a fault raised by the service would be taken for a dropped
            // connection and the call would be sent again.
            try
            {
                Object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop hands to the client
                // as a Null variant instead of an Empty one.
                if (x != null)
                    return x;
                else
                    return DBNull.Value;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // On a dropped connection, the call is made once more on a fresh, logged-in
                // channel. An exception from that second call leaves this catch block as it is.
                InicializaServer();
                Object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (x != null)
                    return x;
                else
                    return DBNull.Value;
            }
            catch (TimeoutException ex)
            {
                // A timeout is not retried: the server may already have applied the update.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }

            catch (Exception ex)
            {
                // The type name and message are joined with no separator, e.g.
                // "System.InvalidOperationException" followed directly by the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }

        /// <summary>
        /// The COM arguments are normalized before sending: a null CommandText becomes empty, and
        /// Params is always sent as an object[]. Example: Params = DBNull first becomes "" and is
        /// sent as [""]; Params = 5 is sent as [5]; an object[] is sent as it is.
        /// </summary>
        public System.Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }


            var ParamsValue = new object[1];
            if (Params is object[] && !(Params is DBNull) )
            {
                ParamsValue = (object[])Params;
            }
            else
            {
                ParamsValue[0] = Params;
            }


            try
            {
                Object x = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsValue, ref OwnerData);
                // After a successful call, the caller's Params is set to an empty string, and
                // whatever the service returns through ParamsValue is not copied back.
                Params = "";
                return x;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object x = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsValue, ref OwnerData);
                Params = "";
                return x;
            }
            catch (TimeoutException)
            {
                // Unlike in the other AS_ methods, a timeout here is also retried once, after
                // InicializaServer rebuilds the channel and logs in again with the stored payload.
                InicializaServer();
                Object x = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsValue, ref OwnerData);
                Params = "";
                return x;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
         
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            var DataValue = new object[1];
            // Any Data other than DBNull must already be an object[]. This cast runs before the
            // try block, so its InvalidCastException is not wrapped in a COMException. DBNull
            // becomes [""].
            if (!(Data is DBNull))
            {
                DataValue = (object[])Data;
            }
            else
            {
                DataValue[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, DataValue);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataValue);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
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
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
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
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                // Unlike in the other AS_ methods, a dropped connection is not retried here, and
                // the caller gets only the exception message.
                throw new COMException(ex.Message );
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This text is appended to the exception type name for timeouts and, in several of the
        /// non-AS_ methods, for dropped connections too.
        /// </summary>
        private String InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmUndie() { }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then repeats the last login with
        /// g_data_in. Only a login result of 1 stops it with g_Txterror. ProgramLogin's
        /// communication and timeout branches return 0, so the caller still goes on to its retry.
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
        /// This must be called before any other member, because until then com is null. The values
        /// are kept so that InicializaServer can recreate the channel later. The channel that the
        /// new one replaces is aborted.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            ServiceWrapper<IKNmUndieWCF> sw = new ServiceWrapper<IKNmUndieWCF>(host, port);
            if (com != null)
                ((IClientChannel)com).Abort();
            com = sw.Channel;
            
        }



        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }




        public void Dispose()
        {

            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws. A
                // channel in any other state gets an orderly Close.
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // This is stored before the cast and the call, so InicializaServer keeps the
                // payload even if this login fails.
                g_data_in = p_data_in;

                // p_data_in must be an object[]. Anything else throws InvalidCastException, which
                // the last catch turns into a COMException with only the message.
                object[] pArrayIn = (object[])p_data_in;
                object[] pArrayOut ;

                int Result=com.ProgramLogin(pArrayIn, out pArrayOut, out p_txtError);

                p_data_out=pArrayOut;
                
                return Result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection failures and timeouts are reported through the outputs instead of
                // being thrown: p_data_out becomes the number 0, p_txtError becomes the exception
                // message, and the result is 0.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        public int Generic(object pDataIN, out System.Object pDataOUT)
        {

            var pArrayIn= new object[1];

            // DBNull from COM becomes the single-element array [""]. Any other value must already
            // be an object[], and that cast runs outside the try block.
            if (pDataIN is DBNull)
            {
                pArrayIn[0]="";
            }
            else
            {
                pArrayIn=(object[])pDataIN;
            }

            try
            {
                object[] pArrayOUT;
                int mtError = com.Generic(pArrayIn, out pArrayOUT);
                pDataOUT = pArrayOUT;
                return mtError;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // There is no retry here: a dropped connection is reported like a timeout, with
                // the type name joined straight to InactivityMessage.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public System.DateTime BuscarFechaServidor()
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
                // From this method on, messages put two spaces between the type name and the text,
                // e.g. "System.TimeoutException" followed by two spaces and InactivityMessage.
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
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
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void BuscarPathProgramaArreglo(System.Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out System.Object pDataOUT)
        {
            try
            {

                // pArrPrograma must be an object[]. A cast failure happens inside the try, so it
                // is reported as a COMException with its type name.
                object[] parrPrograma = (object[])pArrPrograma;
                object[] pArrayOUT;   
                com.BuscarPathProgramaArreglo(parrPrograma, pStParams, pStTipUsua, pStCodUsua, out pArrayOUT);

                pDataOUT = pArrayOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " +InactivityMessage);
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

                object[] pArrayIn = (object[])pDataIN;

                // The service's integer result is returned unchanged. Dropped connections and
                // timeouts are not retried here and both produce InactivityMessage.
                return com.GenerarRMT(pArrayIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
               throw new COMException(ex.GetType().FullName + "  " +InactivityMessage );
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " +InactivityMessage);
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

                object[] pArrayIn = (object[])pDataIN;

                 // The call returns nothing, so success is shown only by the absence of an
                 // exception. A dropped connection is not retried here.
                 com.AsignaEmpresa(pArrayIn);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " +InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " +InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        public int EjecutarSQL(System.Object pDataIN, out System.Object pDataOUT, out string pStError)
        {

            try
            {

                object[] pArrayIn = (object[])pDataIN;
                object[] pArrayOUT;
                int Result = com.EjecutarSQL(pArrayIn, out pArrayOUT, out pStError);

                pDataOUT = pArrayOUT;

                return Result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because pArrayIn from the try block is out of scope in
                // this catch. The whole call is repeated on the rebuilt, logged-in channel.
                object[] pArrayIn = (object[])pDataIN;
                object[] pArrayOUT;
                int Result = com.EjecutarSQL(pArrayIn, out pArrayOUT, out pStError);
                pDataOUT = pArrayOUT;
                return Result;
            }
            catch (TimeoutException ex)
            {
                // A timeout is not retried: the server may already have run the statement.
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

    }
}
