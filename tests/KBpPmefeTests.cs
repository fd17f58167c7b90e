using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBpPmefeBD;
using Xunit;

// The tests read what the stand-in prints, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test drives KBpPmefe as a desktop caller does, against the stand-in's service hosted
    /// here on a free port.
    /// </summary>
    public class KBpPmefeTests : IDisposable
    {
        /// <summary>
        /// Chosen once per test by the constructor and reused by RestartServer, so a restarted host
        /// listens where the client's channel already points.
        /// </summary>
        readonly int port;
        /// <summary>
        /// Not readonly, because RestartServer replaces it with a fresh host on the same port.
        /// </summary>
        ServiceHost host;
        readonly StringWriter printed = new StringWriter();
        readonly KBpPmefe client = new KBpPmefe();

        public KBpPmefeTests()
        {
            // Port 0 makes the OS assign a free port; the listener is stopped at once, only to
            // learn that number before the host binds it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.CreateHost(port);
            host.Open();
            Console.SetOut(TextWriter.Synchronized(printed));
        }

        public void Dispose()
        {
            client.Dispose();
            host.Close();
        }

        int Login(string user, out object dataOut, out string error)
        {
            client.Set_Appserver("localhost", port.ToString());
            return client.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("ana", out dataOut, out error));
        }

        [Fact]
        public void ProgramLogin_ReturnsOneAndTheUser()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void Generic_ReturnsTheServiceAnswer()
        {
            Login();
            object dataOut;
            Assert.Equal(2, client.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerClock()
        {
            Login();
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsAPathForEachProgram()
        {
            Login();
            object dataOut;
            client.BuscarPathProgramaArreglo(new object[] { "NOMINA", "CONTAB" }, "", "U", "ana", out dataOut);
            string folder = Path.GetDirectoryName(typeof(AppServer.Program).Assembly.Location);
            Assert.Equal(new object[] { Path.Combine(folder, "NOMINA.exe"), Path.Combine(folder, "CONTAB.exe") }, dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServiceAnswer()
        {
            Login();
            Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServiceAnswer()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheService()
        {
            Login();
            client.ActualizarSalidas("P01");
            Assert.Contains("ActualizarSalidas(\"P01\")", printed.ToString());
        }

        [Fact]
        public void AsignaEmpresa_ReachesTheService()
        {
            Login();
            client.AsignaEmpresa(new object[] { "01" });
            Assert.Contains("AsignaEmpresa({\"01\"})", printed.ToString());
        }

        [Fact]
        public void AS_Execute_ReachesTheService()
        {
            Login();
            object parameters = "x", ownerData = null;
            client.AS_Execute("pExecute", "DELETE FROM T", ref parameters, ref ownerData);
            // Params and OwnerData are logged after ProviderName and CommandText; a null OwnerData
            // prints as null.
            Assert.Contains("AS_Execute(\"pExecute\", \"DELETE FROM T\", \"x\", null)", printed.ToString());
        }

        [Fact]
        public void AS_GetRecords_ReturnsTheAppliedRows()
        {
            Login();
            int errorCount, recsOut;
            object ownerData = null, parameters = DBNull.Value;
            client.AS_ApplyUpdates("pRecords", "1;uno", 0, out errorCount, ref ownerData);
            client.AS_ApplyUpdates("pRecords", "2;dos", 0, out errorCount, ref ownerData);
            Assert.Equal(0, errorCount);
            // Rows come back in insertion order, joined by newlines; a Count of -1 takes all of
            // them, so two applied deltas give RecsOut 2.
            Assert.Equal("1;uno\n2;dos", client.AS_GetRecords("pRecords", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void AS_GetProviderNames_ListsTheProviders()
        {
            Login();
            int errorCount;
            object ownerData = null;
            client.AS_ApplyUpdates("pNames", "1", 0, out errorCount, ref ownerData);
            Assert.Contains("pNames", ((string)client.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetParams_ReturnsTheServiceAnswer()
        {
            Login();
            int errorCount;
            object ownerData = null;
            client.AS_ApplyUpdates("pParams", "1", 0, out errorCount, ref ownerData);
            Assert.Equal(1, client.AS_GetParams("pParams", ref ownerData));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheServiceAnswer()
        {
            Login();
            object ownerData = null;
            Assert.Equal("fila", client.AS_RowRequest("pRow", "fila", 0, ref ownerData));
        }

        [Fact]
        public void AS_DataRequest_ReturnsTheServiceAnswer()
        {
            Login();
            Assert.Equal("a,b", client.AS_DataRequest("pData", new object[] { "a", "b" }));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login();
            client.Dispose();
            // After Dispose the client raises COMException instead of reaching the server.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLogin_RefusedLoginReturnsZeroAndBadInputRaises()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("", out dataOut, out error));
            Assert.Equal("Falta el usuario", error);
            Assert.Throws<COMException>(() => client.ProgramLogin("ana", out dataOut, out error));
        }

        [Fact]
        public void Calls_WithoutChannelOrLoginRaise()
        {
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            client.Set_Appserver("localhost", port.ToString());
            COMException noLogin = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            Assert.Equal("Sesión no iniciada", noLogin.Message);
        }

        [Fact]
        public void AS_GetRecords_SendsParamsAsAnArray()
        {
            Login();
            int recsOut;
            object ownerData = null;
            // Three shapes of Params are sent: DBNull, a single value and an array. The log lines
            // show DBNull sent as an array of one empty string, a single value wrapped in a
            // one-element array and an array passed as it is; in every case the caller's Params
            // comes back as an empty string.
            foreach (object sent in new object[] { DBNull.Value, "x", new object[] { "a", "b" } })
            {
                object parameters = sent;
                client.AS_GetRecords("pShapes", -1, out recsOut, 0, "", ref parameters, ref ownerData);
                Assert.Equal("", parameters);
            }
            string calls = printed.ToString();
            Assert.Contains("AS_GetRecords(\"pShapes\", -1, 0, \"\", {\"\"}, null)", calls);
            Assert.Contains("AS_GetRecords(\"pShapes\", -1, 0, \"\", {\"x\"}, null)", calls);
            Assert.Contains("AS_GetRecords(\"pShapes\", -1, 0, \"\", {\"a\", \"b\"}, null)", calls);
        }

        [Fact]
        public void DBNull_StandsForAnEmptyValue()
        {
            Login();
            int errorCount;
            object ownerData = null, dataOut;
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("pNull", "1", 0, out errorCount, ref ownerData));
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal("", client.AS_DataRequest("pNull", DBNull.Value));
            Assert.Contains("AS_DataRequest(\"pNull\", {\"\"})", printed.ToString());
        }

        [Fact]
        public void RetriedCalls_LogInAgainAfterTheServerRestarts()
        {
            Login();
            // RestartServer drops every session, including this client's logged-in one.
            RestartServer();
            // The stand-in answers only a session that has logged in, so an answer shows the replay.
            int recsOut;
            object ownerData = null, parameters = DBNull.Value, dataOut;
            string error;
            // pRestart has no rows, so an empty string as the answer shows the call went through
            // on a logged-in session after the restart.
            Assert.Equal("", client.AS_GetRecords("pRestart", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            RestartServer();
            // A second restart shows the same recovery for EjecutarSQL, which returns 1, the
            // length of its input.
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            RestartServer();
            // After a third restart, Generic is expected to raise COMException rather than recover
            // like the two calls above.
            Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out dataOut));
        }

        /// <summary>
        /// Closes the host and opens a new one on the same port; the static provider rows survive,
        /// but the per-session login does not.
        /// </summary>
        void RestartServer()
        {
            host.Close();
            host = AppServer.Program.CreateHost(port);
            host.Open();
        }
    }
}
