// Does the client program's part: creates KNmUndie, points it at the server, logs in and reads.
// Start: mono Example.exe HOST PORT USER PASSWORD
using System;
using KNmUndieBD;

namespace Example
{
    class Example
    {
        static void Main(string[] args)
        {
            KNmUndie server = new KNmUndie();
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string txtError;
            int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
            Console.WriteLine("ProgramLogin: " + result);
            Console.WriteLine("data out: " + (dataOut is object[] ? string.Join(", ", (object[])dataOut) : dataOut));
            Console.WriteLine("error: " + txtError);
            if (result == 0)
            {
                Console.WriteLine("server date: " + server.BuscarFechaServidor());
                Console.WriteLine("providers: " + ((Midas.IAppServer)server).AS_GetProviderNames());
            }
            server.Dispose();
        }
    }
}
