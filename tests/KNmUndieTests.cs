using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmUndieBD;
using KNmUndieBD.ServiceReference;
using Xunit;

namespace KNmUndieBD.Tests
{
    /// <summary>
    /// The stand-in application server on a free loopback port. Each test, and each case that follows a closed
    /// session, gets its own: Mono's listener can lose a client that connects while a closed session is still listed.
    /// </summary>
    public class Server : IDisposable
    {
        public readonly int Port;
        public ServiceHost Host;

        public Server() : this(typeof(KNmUndieWCF.KNmUndieWCF)) { }

        internal Server(Type service)
        {
            // Port 0 makes the system choose a free port, and the listener is stopped right away
            // so the service host can bind the same number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Host = KNmUndieWCF.KNmUndieWCF.Open(Port, service);
        }

        /// <summary>Drops every session: the host is closed and opened again on the same port.</summary>
        public void Drop()
        {
            Host.Close();
            // Host.Description can still be read after Close, so the new host serves the same
            // type, LateServer included.
            Host = KNmUndieWCF.KNmUndieWCF.Open(Port, Host.Description.ServiceType);
        }

        public void Dispose()
        {
            Host.Close();
        }
    }

    /// <summary>The stand-in server, answering an update or a statement a second after it has done it.</summary>
    public class LateServer : KNmUndieWCF.KNmUndieWCF, IKNmUndieWCF
    {
        /// <summary>
        /// LateServer lists IKNmUndieWCF again, so the interface maps to these new methods and
        /// calls through the service contract reach them rather than the base ones. The base call
        /// stores the delta before the one-second sleep, so the work is done even when the client
        /// gives up first.
        /// </summary>
        public new object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result = base.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            Thread.Sleep(1000);
            return result;
        }

        public new int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            int result = base.EjecutarSQL(pDataIN, out pDataOUT, out pStError);
            Thread.Sleep(1000);
            return result;
        }
    }

    public class KNmUndieTests : IDisposable
    {
        /// <summary>
        /// KNmUndie's failure messages after a dropped session or a timeout end with this text; the
        /// cases below show the prefix each call puts before it.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly Server server = new Server();

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Opens a logged-in client on the test's own server, or on at when one is given, and fails
        /// the test if the login is refused.
        /// </summary>
        private KNmUndie Connect(Server at = null)
        {
            KNmUndie k = new KNmUndie();
            k.Set_Appserver("localhost", (at ?? server).Port.ToString());
            object dataOut;
            string txtError;
            Assert.Equal(0, k.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out txtError));
            return k;
        }

        /// <summary>Gives up on an answer after half a second, where the binding waits a minute.</summary>
        private static KNmUndie Impatient(KNmUndie k)
        {
            // Reads KNmUndie's private channel field com by reflection. A channel made by
            // ChannelFactory is an IContextChannel, so its per-call timeout can be set. 500 ms is
            // below LateServer's 1000 ms sleep, so those calls time out.
            object com = typeof(KNmUndie).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(k);
            ((IContextChannel)com).OperationTimeout = TimeSpan.FromMilliseconds(500);
            return k;
        }

        [Fact]
        public void LoginIsAcceptedOrRefused()
        {
            using (KNmUndie k = new KNmUndie())
            {
                k.Set_Appserver("localhost", server.Port.ToString());
                object dataOut;
                string txtError;
                Assert.Equal(1, k.ProgramLogin(new object[] { "ana", "" }, out dataOut, out txtError));
                Assert.Equal("user and password are required", txtError);
                Assert.Equal(0, k.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out txtError));
                Assert.Equal("ana", ((object[])dataOut)[0]);
            }
        }

        [Fact]
        public void ProviderWritesAreReadBack()
        {
            using (KNmUndie k = Connect())
            {
                Midas.IAppServer app = k;
                object ownerData = null;
                int errorCount;
                Assert.Equal(DBNull.Value, app.AS_ApplyUpdates("clientes", new byte[] { 1, 2 }, -1, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
                app.AS_ApplyUpdates("clientes", new byte[] { 3 }, -1, out errorCount, ref ownerData);

                object parameters = DBNull.Value;
                int recsOut;
                Assert.Equal(new byte[] { 1, 2, 3 }, app.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal(2, recsOut);
                Assert.Equal("", parameters);
                Assert.Contains("clientes", ((string)app.AS_GetProviderNames()).Split(','));
            }
        }

        [Fact]
        public void ProviderRequestsAndParams()
        {
            using (KNmUndie k = Connect())
            {
                Midas.IAppServer app = k;
                object ownerData = null;
                object parameters = "p1";
                app.AS_Execute("nomina", "UPDATE", ref parameters, ref ownerData);
                Assert.Equal("p1", app.AS_GetParams("nomina", ref ownerData));
                Assert.Equal(1, app.AS_DataRequest("nomina", DBNull.Value));
                Assert.Equal("fila", app.AS_RowRequest("nomina", "fila", 0, ref ownerData));
            }
        }

        [Fact]
        public void GenericAndSqlPassArraysBothWays()
        {
            using (KNmUndie k = Connect())
            {
                object dataOut;
                string error;
                Assert.Equal(2, k.Generic(new object[] { "a", 7 }, out dataOut));
                Assert.Equal(new object[] { "a", 7 }, dataOut);
                Assert.Equal(0, k.EjecutarSQL(new object[] { "SELECT 1", 5 }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1", 5 }, dataOut);
                Assert.Equal(1, k.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("SQL text is empty", error);
                // A string where an object[] is expected fails as an InvalidCastException. That
                // reaches the caller as a COMException whose message starts with the type name and
                // two spaces.
                COMException ex = Assert.Throws<COMException>(() => k.EjecutarSQL("SELECT 1", out dataOut, out error));
                Assert.StartsWith("System.InvalidCastException  ", ex.Message);
            }
        }

        [Fact]
        public void ProgramAndCompanyCalls()
        {
            using (KNmUndie k = Connect())
            {
                object dataOut;
                k.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "?x=1", "U", "ana", out dataOut);
                Assert.Equal(new object[] { "NM001?x=1", "NM002?x=1" }, dataOut);
                Assert.Equal(3, k.GenerarRMT(new object[] { 1, 2, 3 }));
                k.AsignaEmpresa(new object[] { "EMP01" });
                k.ActualizarSalidas("NM001");
                Assert.True(Math.Abs((k.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            }
        }

        [Fact]
        public void ServiceFaultsKeepTheirOwnText()
        {
            using (KNmUndie k = Connect())
            {
                object ownerData = null;
                object parameters = "";
                // A FaultException's text comes through as the whole COMException message, with no
                // type name or inactivity text added.
                Assert.Equal("command text is empty",
                    Assert.Throws<COMException>(() => k.AS_Execute("nomina", "", ref parameters, ref ownerData)).Message);
                Assert.Equal("program code is empty", Assert.Throws<COMException>(() => k.ActualizarSalidas("")).Message);
            }
        }

        [Fact]
        public void DroppedSessionIsRecoveredOrReported()
        {
            using (KNmUndie k = Connect())
            {
                object ownerData = null;
                int errorCount;
                // After Drop, a new per-session instance has no user and refuses calls until a
                // login. The read below still returns [9], so the client logged in again on its
                // own. The static records kept the delta.
                k.AS_ApplyUpdates("recupera", new byte[] { 9 }, -1, out errorCount, ref ownerData);
                server.Drop();
                object parameters = "";
                int recsOut;
                Assert.Equal(new byte[] { 9 }, k.AS_GetRecords("recupera", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            }
            using (Server fresh = new Server())
            using (KNmUndie k = Connect(fresh))
            {
                fresh.Drop();
                object dataOut;
                // Generic is not recovered after a drop. It fails with a message ending in an
                // exception type name followed by the inactivity text.
                COMException ex = Assert.Throws<COMException>(() => k.Generic(new object[] { "a" }, out dataOut));
                Assert.EndsWith("Exception" + Inactivity, ex.Message);
            }
            using (Server fresh = new Server())
            using (KNmUndie k = Connect(fresh))
            {
                fresh.Drop();
                object dataOut;
                string txtError;
                // Logging in again after a drop returns 0, yet dataOut is 0 rather than the user
                // array, and txtError is not empty.
                Assert.Equal(0, k.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out txtError));
                Assert.Equal(0, dataOut);
                Assert.NotEmpty(txtError);
            }
            // The server has done the work but answers too late: reported, not sent again.
            using (Server late = new Server(typeof(LateServer)))
            using (KNmUndie k = Impatient(Connect(late)))
            {
                object ownerData = null;
                int errorCount;
                // For the update, the message is the type name followed directly by the inactivity
                // text. For EjecutarSQL below, two spaces come between them.
                Assert.Equal("System.TimeoutException" + Inactivity, Assert.Throws<COMException>(
                    () => k.AS_ApplyUpdates("tarde", new byte[] { 5 }, -1, out errorCount, ref ownerData)).Message);
            }
            using (Server late = new Server(typeof(LateServer)))
            using (KNmUndie k = Impatient(Connect(late)))
            {
                object dataOut;
                string error;
                Assert.Equal("System.TimeoutException  " + Inactivity, Assert.Throws<COMException>(
                    () => k.EjecutarSQL(new object[] { "UPDATE nomina" }, out dataOut, out error)).Message);
            }
            using (Server fresh = new Server())
            using (KNmUndie k = Connect(fresh))
            {
                object parameters = "";
                object ownerData = null;
                int recsOut;
                // The update that timed out is read back once, as [5] and not [5,5], so the client
                // did not send it again. The static records carry it to this new host.
                Assert.Equal(new byte[] { 5 }, k.AS_GetRecords("tarde", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KNmUndie k = Connect();
            k.Dispose();
            object dataOut;
            // After Dispose, a call fails with ObjectDisposedException, reported as a COMException
            // whose message starts with that type name.
            Assert.StartsWith("System.ObjectDisposedException", Assert.Throws<COMException>(() => k.Generic(new object[] { "a" }, out dataOut)).Message);
        }
    }
}
