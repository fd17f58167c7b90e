// Stand-in for the remote application server at the other end of IKBpPmefeWCF: a plain console
// host that lets the client library run. It keeps the providers' rows in memory, shared by all
// sessions, and answers each call from the call's own input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KBpPmefeBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKBpPmefeWCF
    {
        static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        string user;

        /// <summary>
        /// Prints the call with its arguments, then refuses it unless this session has logged in.
        /// </summary>
        void Call(string operation, params object[] args)
        {
            Console.WriteLine("{0}({1})", operation, string.Join(", ", args.Select(Text)));
            if (user == null && operation != "ProgramLogin")
                throw new FaultException("Sesión no iniciada");
        }

        static string Text(object value)
        {
            object[] array = value as object[];
            if (array != null)
                return "{" + string.Join(", ", array.Select(Text)) + "}";
            return value is string ? "\"" + value + "\"" : value == null ? "null" : Convert.ToString(value);
        }

        static List<string> Rows(string providerName)
        {
            List<string> rows;
            if (!providers.TryGetValue(providerName, out rows))
                providers[providerName] = rows = new List<string>();
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers)
                Rows(ProviderName).Add(Convert.ToString(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (providers)
            {
                List<string> rows = Rows(ProviderName);
                string[] records = rows.Take(Count == -1 ? rows.Count : Count).ToArray();
                RecsOut = records.Length;
                return string.Join("\n", records);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            lock (providers)
                return Rows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        /// <summary>
        /// pDataIN is {user, password}; 1 is success, 0 a refused login with its reason.
        /// </summary>
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", (object)pDataIN);
            string name = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (name == "")
            {
                pDataOUT = null;
                pStError = "Falta el usuario";
                return 0;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            string folder = Path.GetDirectoryName(typeof(AppServerService).Assembly.Location);
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(folder, p + ".exe")).ToArray();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }

    public static class Program
    {
        /// <summary>
        /// The service at net.tcp://localhost:{port}/KBpPmefe, one instance per session; not yet open.
        /// </summary>
        public static ServiceHost CreateHost(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKBpPmefeWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KBpPmefe");
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = CreateHost(port);
            host.Open();
            Console.WriteLine("Listening on net.tcp://localhost:{0}/KBpPmefe; Enter stops.", port);
            Console.ReadLine();
            host.Close();
        }
    }
}
