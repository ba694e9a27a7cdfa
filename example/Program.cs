// Plays the desktop client's part: creates KNmMDANE as COM would, logs in and runs one query.
// Usage: Example.exe HOST PORT USER PASSWORD [SQL [VALUE...]]
using System;
using System.Linq;
using KNmMDANEBD;

class Program
{
    static int Main(string[] args)
    {
        KNmMDANE server = new KNmMDANE();
        server.Set_Appserver(args[0], args[1]);
        object login;
        string error;
        if (server.ProgramLogin(new object[] { args[2], args[3] }, out login, out error) == 1)
        {
            Console.WriteLine(error);
            return 1;
        }
        Console.WriteLine("Logged in: " + string.Join(", ", (object[])login));
        Console.WriteLine("Server date: " + server.BuscarFechaServidor());
        Console.WriteLine("Tables:\n" + server.AS_GetProviderNames());
        if (args.Length > 4)
        {
            object rows;
            int count = server.EjecutarSQL(args.Skip(4).ToArray<object>(), out rows, out error);
            Console.WriteLine(count + " rows:\n" + string.Join("\n", (object[])rows));
        }
        server.Dispose();
        return 0;
    }
}
