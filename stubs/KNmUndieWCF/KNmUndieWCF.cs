// Stand-in for the application server: the real one is a whole server program and is not rebuilt.
// It serves IKNmUndieWCF on net.tcp://127.0.0.1:PORT/KNmUndieWCF, one instance per session, and
// computes its answers from what it is sent. Start: mono KNmUndieWCF.exe PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmUndieBD.ServiceReference;

namespace KNmUndieWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmUndieWCF : IKNmUndieWCF
    {
        private static readonly Dictionary<string, List<byte[]>> records = new Dictionary<string, List<byte[]>>();
        private static readonly Dictionary<string, object> providerParams = new Dictionary<string, object>();
        private static int sessions;
        private string user;
        private object company;

        public static ServiceHost Open(int port, Type service)
        {
            ServiceHost host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IKNmUndieWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/KNmUndieWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]), typeof(KNmUndieWCF));
            Console.WriteLine("KNmUndieWCF stand-in listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void LoggedIn()
        {
            if (user == null)
                throw new FaultException("login required");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "user and password are required";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user, Interlocked.Increment(ref sessions) };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedIn();
            lock (records)
            {
                if (!records.ContainsKey(ProviderName))
                    records[ProviderName] = new List<byte[]>();
                records[ProviderName].Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LoggedIn();
            lock (records)
            {
                List<byte[]> list;
                RecsOut = 0;
                if (!records.TryGetValue(ProviderName, out list))
                    return null;
                List<byte[]> taken = Count == -1 ? list : list.Take(Count).ToList();
                RecsOut = taken.Count;
                return taken.SelectMany(r => r).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LoggedIn();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            lock (records)
                return string.Join(",", records.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LoggedIn();
            lock (providerParams)
            {
                object value;
                providerParams.TryGetValue(ProviderName, out value);
                return value;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            LoggedIn();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LoggedIn();
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("command text is empty");
            lock (providerParams)
                providerParams[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("program code is empty");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(p => (object)(p + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "SQL text is empty";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
