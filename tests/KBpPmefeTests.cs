using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
        readonly int port;
        ServiceHost host;
        readonly StringWriter printed = new StringWriter();
        readonly KBpPmefe client = new KBpPmefe();

        public KBpPmefeTests()
        {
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
    }
}
