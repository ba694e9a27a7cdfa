// Stand-in for the application server behind ServiceReference.IKactusService, not the real one:
// hosts KactusService on net.tcp://127.0.0.1:PORT/ over one in-memory SQLite database.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmMDANEBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    public class AppServerHost : ServiceHost
    {
        public readonly string[] Users;
        public readonly SqliteConnection Db = new SqliteConnection("Data Source=:memory:");

        /// <param name="users">The USER:PASSWORD pairs that may log in.</param>
        public AppServerHost(int port, params string[] users) : base(typeof(KactusService))
        {
            Users = users;
            Db.Open();
            using (SqliteCommand cmd = new SqliteCommand("create table salidas (usuario, programa, fecha); create table rmt (valor)", Db))
                cmd.ExecuteNonQuery();
            AddServiceEndpoint(typeof(IKactusService), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/");
            Description.Behaviors.Find<ServiceBehaviorAttribute>().IncludeExceptionDetailInFaults = true;
            Closed += (sender, e) => Db.Close();
        }

        static void Main(string[] args)
        {
            using (AppServerHost host = new AppServerHost(int.Parse(args[0]), args.Skip(1).ToArray()))
            {
                host.Open();
                Console.WriteLine("Stand-in application server listening on net.tcp://127.0.0.1:" + args[0] + "/, Enter stops it");
                // With no console input (started in the background) it runs until it is killed.
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
