/*
 * Logs in to the application server whose host and port are the first two arguments, and only when
 * the login returns 1 prints the server's date, stores one row of user and current time under the
 * provider Ejemplo, and reads that provider's rows back. Set_Appserver must come before any call,
 * and Dispose ends the session.
 */
using System;
using KBpPmefeBD;

namespace Example
{
    /// <summary>
    /// The desktop caller's part: Example.exe HOST PORT USER PASSWORD.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            KBpPmefe server = new KBpPmefe();
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: {0} {1}", login, error);
            if (login == 1)
            {
                Console.WriteLine("BuscarFechaServidor: {0}", server.BuscarFechaServidor());
                int errorCount, recsOut;
                object ownerData = null, parameters = DBNull.Value;
                server.AS_ApplyUpdates("Ejemplo", args[2] + ";" + DateTime.Now.ToString("s"), 0, out errorCount, ref ownerData);
                // A Count of -1 asks for every row, and recsOut receives how many came back.
                object records = server.AS_GetRecords("Ejemplo", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords ({0}):\n{1}", recsOut, records);
            }
            server.Dispose();
        }
    }
}
