/*
 * Starts an in-process AppServerHost on a free port, points one KNmMDANE client at it, and checks
 * each client call against what that server returns or writes to its SQLite database. Start and
 * Stop replace the server on the same port, so a test can make the client lose its session and
 * then see how the next call behaves. xUnit creates a new instance of the class for each test, so
 * every test gets its own port, client and servers, and Dispose aborts all of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using AppServer;
using KNmMDANEBD;
using Xunit;

/// <summary>
/// Drives KNmMDANE as the desktop client does, against the stand-in server started in this
/// process on a free port.
/// </summary>
public class KNmMDANETests : IDisposable
{
    /// <summary>
    /// The test expects this text directly after TimeoutException's full type name, with no
    /// separator, when Generic runs on a lost session.
    /// </summary>
    const string Expired = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

    /// <summary>
    /// Chosen once per test and reused by every Start, so a restarted server listens at the address
    /// the client already holds.
    /// </summary>
    readonly int port;
    /// <summary>
    /// Every host started, in order; Stop closes only the last one, while Dispose aborts all of
    /// them, closed ones included.
    /// </summary>
    readonly List<AppServerHost> servers = new List<AppServerHost>();
    readonly KNmMDANE client = new KNmMDANE();
    /// <summary>
    /// Passed by ref to each Midas call; the test never assigns it, so it starts as null.
    /// </summary>
    object owner;

    public KNmMDANETests()
    {
        // Binding to port 0 lets the system pick a free loopback port; the listener is stopped
        // again so AppServerHost can bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Only "ana" with password "secreto" can log in, because the server checks "USER:PASSWORD"
        // pairs.
        Start("ana:secreto");
        client.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // Abort tears a host down at once, without waiting for open sessions to close.
        foreach (AppServerHost server in servers)
            server.Abort();
    }

    void Start(params string[] users)
    {
        // Each host opens its own in-memory database holding only salidas and rmt, so tables made
        // before a restart are gone.
        AppServerHost server = new AppServerHost(port, users);
        server.Open();
        servers.Add(server);
    }

    /// <summary>Stops the running server, so the client's session is lost.</summary>
    void Stop()
    {
        // Closing the host also closes its database through the Closed handler.
        servers[servers.Count - 1].Close();
    }

    /// <summary>
    /// Always logs in as "ana"; the server returns 0 when it accepts the login and 1 when it
    /// refuses it.
    /// </summary>
    int Login(string password, out object user, out string error)
    {
        return client.ProgramLogin(new object[] { "ana", password }, out user, out error);
    }

    void Login()
    {
        object user;
        string error;
        Assert.Equal(0, Login("secreto", out user, out error));
    }

    object[] Sql(params object[] statement)
    {
        object rows;
        string error;
        client.EjecutarSQL(statement, out rows, out error);
        return (object[])rows;
    }

    [Fact]
    public void ProgramLoginChecksTheUserAndPassword()
    {
        object user;
        string error;
        Assert.Equal(0, Login("secreto", out user, out error));
        Assert.Equal(new object[] { "ana" }, user);
        Assert.Equal("", error);

        Assert.Equal(1, Login("mala", out user, out error));
        Assert.Equal("Usuario o contraseña incorrectos", error);
    }

    [Fact]
    public void GenericSendsTheSessionsUserAndCompany()
    {
        Login();
        client.AsignaEmpresa(new object[] { "E01" });
        object output;
        // The server puts the session's user and company in front of the input and returns the
        // input's length: {"a", 5} gives 2 and {"ana", "E01", "a", 5}.
        Assert.Equal(2, client.Generic(new object[] { "a", 5 }, out output));
        Assert.Equal(new object[] { "ana", "E01", "a", 5 }, output);

        // DBNull.Value given in place of an array is expected to arrive as one empty string: the
        // count is 1 and the output ends with "".
        Assert.Equal(1, client.Generic(DBNull.Value, out output));
        Assert.Equal(new object[] { "ana", "E01", "" }, output);
    }

    [Fact]
    public void BuscarFechaServidorGivesTheServersClock()
    {
        // The server runs in this process, so its clock must fall between the two local readings;
        // no login is needed.
        DateTime before = DateTime.Now;
        DateTime date = client.BuscarFechaServidor();
        Assert.InRange(date, before, DateTime.Now);
    }

    [Fact]
    public void ActualizarSalidasAndGenerarRMTAddRows()
    {
        Login();
        client.ActualizarSalidas("PRG1");
        Assert.Equal(2, client.GenerarRMT(new object[] { "x", "y" }));

        // fecha is left out because it holds the time of the insert.
        Assert.Equal(new object[] { "ana|PRG1" }, Sql("select usuario, programa from salidas"));
        Assert.Equal(new object[] { "x", "y" }, Sql("select valor from rmt"));
    }

    [Fact]
    public void BuscarPathProgramaArregloGivesAPathForEachProgram()
    {
        object paths;
        client.BuscarPathProgramaArreglo(new object[] { "uno", "dos" }, "-p", "U", "ana", out paths);
        string folder = Path.GetDirectoryName(typeof(AppServerHost).Assembly.Location);
        Assert.Equal(new object[] { Path.Combine(folder, "uno.exe") + " -p", Path.Combine(folder, "dos.exe") + " -p" }, paths);
    }

    [Fact]
    public void EjecutarSQLRunsStatementsWithValues()
    {
        object rows;
        string error;
        client.EjecutarSQL(new object[] { "create table t (a, b)" }, out rows, out error);
        // @p1 = "x" and @p2 = 7 insert ("x", 7) and (7, "x"); the statement returns no rows, so
        // the result is the 2 changed rows.
        Assert.Equal(2, client.EjecutarSQL(new object[] { "insert into t values (@p1, @p2), (@p2, @p1)", "x", 7 }, out rows, out error));
        Assert.Equal("", error);
        Assert.Equal(2, client.EjecutarSQL(new object[] { "select * from t order by a" }, out rows, out error));
        // SQLite sorts numbers before text, so 7 comes ahead of "x".
        Assert.Equal(new object[] { "7|x", "x|7" }, rows);
    }

    [Fact]
    public void MidasReadsAnswerFromTheProvider()
    {
        Sql("create table t (a, b)");
        Sql("insert into t values (1, 'u'), (2, 'v'), (3, 'w')");
        // The tables appear in creation order: the two made by the host, then t.
        Assert.Equal("salidas\nrmt\nt", client.AS_GetProviderNames());

        // 1 is bound as @p1, so "a > 1" matches 2|v and 3|w, and the Count of 2 caps the result at
        // those rows; the test then expects parameters to come back as "".
        object parameters = 1;
        int count;
        Assert.Equal("2|v\n3|w", client.AS_GetRecords("t", 2, out count, 0, "select * from t where a > @p1", ref parameters, ref owner));
        Assert.Equal(2, count);
        Assert.Equal("", parameters);

        Assert.Equal("a|b", client.AS_GetParams("t", ref owner));
        // Row 2 is matched against t's first column, a.
        Assert.Equal("2|v", client.AS_RowRequest("t", 2, 0, ref owner));
        // Each value is matched against column a with IN, giving rows 1 and 3.
        Assert.Equal("1|u\n3|w", client.AS_DataRequest("t", new object[] { 1, 3 }));
    }

    [Fact]
    public void AS_DataRequestSendsDBNullAsAnEmptyValue()
    {
        Sql("create table t (a, b)");
        Sql("insert into t values ('', 'empty'), ('a', 'full')");
        // DBNull.Value is expected to arrive as one empty value, so it matches only the row whose
        // a is ''.
        Assert.Equal("|empty", client.AS_DataRequest("t", DBNull.Value));
    }

    [Fact]
    public void MidasWritesChangeTheProvider()
    {
        Sql("create table t (a, b)");
        int errors;
        // When every line is inserted, the server returns null and the client is expected to give
        // DBNull.Value.
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("t", "1|u\n2|v", 0, out errors, ref owner));
        Assert.Equal(0, errors);

        // Each line is inserted on its own: "3|w" succeeds, while "4|x|y" has 3 values for a
        // 2-column table, and SQLite's error about this is collected.
        object message = client.AS_ApplyUpdates("t", "3|w\n4|x|y", 0, out errors, ref owner);
        Assert.Equal(1, errors);
        Assert.Contains("3 values", (string)message);

        object parameters = "z";
        // "z" is bound as @p1, so row 2|v becomes 2|z.
        client.AS_Execute("t", "update t set b = @p1 where b = 'v'", ref parameters, ref owner);
        Assert.Equal(new object[] { "1|u", "2|z", "3|w" }, Sql("select * from t order by a"));
    }

    [Fact]
    public void ALostSessionIsReconnectedWithTheLastLogin()
    {
        // The login is made before the stop so the client has credentials to reconnect with.
        Login();
        Sql("create table t (a)");
        Stop();
        Start("ana:secreto");
        object parameters = DBNull.Value;
        int count;
        // The new server's database has no t, which shows the query reached the restarted server
        // after the client logged in again.
        Assert.Equal("salidas\nrmt", client.AS_GetRecords("", -1, out count, 0, "select name from sqlite_master", ref parameters, ref owner));

        Stop();
        // The replacement server accepts only otro:clave, so the repeated login is refused and its
        // message is expected in the exception.
        Start("otro:clave");
        COMException refused = Assert.Throws<COMException>(() => client.AS_GetRecords("rmt", -1, out count, 0, "", ref parameters, ref owner));
        Assert.Equal("Usuario o contraseña incorrectos", refused.Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        client.Dispose();
        // After Dispose, a call is expected to fail with a message that starts with
        // ObjectDisposedException's full type name.
        COMException closed = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        Assert.StartsWith(typeof(ObjectDisposedException).FullName, closed.Message);
    }

    [Fact]
    public void AServerFaultReachesTheCallerWithItsMessage()
    {
        // SQLite's message reaches the client because the host sets
        // IncludeExceptionDetailInFaults.
        COMException fault = Assert.Throws<COMException>(() => Sql("select * from nada"));
        Assert.Contains("no such table: nada", fault.Message);
    }

    [Fact]
    public void GenericOnALostServerReportsAnExpiredSession()
    {
        Login();
        Stop();
        Start("ana:secreto");
        object output;
        COMException lost = Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out output));
        Assert.Equal(typeof(TimeoutException).FullName + Expired, lost.Message);
    }

    [Fact]
    public void WritesOnALostServerAreNotResent()
    {
        object parameters = "x";
        object rows;
        string error;
        int errors;
        // Under Mono a channel connects when it is created, and the server takes no other
        // connection until that one starts its session.
        Login();
        // Each write gets a fresh client whose session is lost through a restart, and it must fail
        // rather than be sent again.
        foreach (Action<KNmMDANE> write in new Action<KNmMDANE>[] {
            target => target.AS_Execute("rmt", "insert into rmt values (@p1)", ref parameters, ref owner),
            target => target.AS_ApplyUpdates("rmt", "x", 0, out errors, ref owner),
            target => target.EjecutarSQL(new object[] { "insert into rmt values ('x')" }, out rows, out error) })
        {
            KNmMDANE writer = new KNmMDANE();
            writer.Set_Appserver("localhost", port.ToString());
            Assert.Equal(0, writer.ProgramLogin(new object[] { "ana", "secreto" }, out rows, out error));
            Stop();
            Start("ana:secreto");
            Assert.Throws<COMException>(() => write(writer));
            KNmMDANE other = new KNmMDANE();
            other.Set_Appserver("localhost", port.ToString());
            // A count of 0 means rmt on the new server stayed empty, so the failed write was not
            // repeated.
            Assert.Equal(0, other.EjecutarSQL(new object[] { "select * from rmt" }, out rows, out error));
        }
    }
}
