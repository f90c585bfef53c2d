/*
 * Runs the KBpCarec client against a KBpCarecService hosted in the same process on a free loopback
 * port, and checks each client member against the answers the stub computes from the arguments.
 * xUnit builds a new instance per test, so every test gets its own host and client. Restart closes
 * the host and opens a new one on the same port, which drops the per-session login and company but
 * keeps the static packet store. The tests use this to check how the client reconnects.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KBpCarecBD;
using Xunit;

public class KBpCarecTests : IDisposable
{
    private readonly int port;
    private ServiceHost host;
    private readonly KBpCarec client = new KBpCarec();

    public KBpCarecTests()
    {
        // Port 0 lets the system pick a free port; the listener is stopped right away so that the
        // service host can bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KBpCarecService.Start(port);
    }

    public void Dispose()
    {
        // Abort ends the host at once, without waiting for open client sessions to close.
        host.Abort();
    }

    private int Login(string user, string password, out object dataOut, out string error)
    {
        client.Set_Appserver("localhost", port.ToString());
        return client.ProgramLogin(new object[] { user, password }, out dataOut, out error);
    }

    private void LoggedIn()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", "clave", out dataOut, out error));
    }

    /// <summary>
    /// The new host starts with no sessions, so the next call reaches a session whose user is null.
    /// Packets stored earlier are still there because the dictionary is static.
    /// </summary>
    private void Restart()
    {
        host.Close();
        host = KBpCarecService.Start(port);
    }

    [Fact]
    public void LogsIn()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", "clave", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        Assert.Equal(1, Login("ana", "", out dataOut, out error));
        Assert.Equal("Usuario o clave vacíos", error);
    }

    [Fact]
    public void ReadsServerDate()
    {
        LoggedIn();
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    /// <summary>
    /// The stub overwrites any packet already stored under the same provider name.
    /// </summary>
    private object Store(string provider, byte[] packet)
    {
        int errors;
        object owner = null;
        return client.AS_ApplyUpdates(provider, packet, 0, out errors, ref owner);
    }

    /// <summary>
    /// DBNull.Value goes in as Params, and the test expects an empty string back from the round
    /// trip.
    /// </summary>
    private object Fetch(string provider)
    {
        int recs;
        object parameters = DBNull.Value;
        object owner = null;
        object packet = client.AS_GetRecords(provider, -1, out recs, 0, null, ref parameters, ref owner);
        Assert.Equal("", parameters);
        return packet;
    }

    [Fact]
    public void StoresAndFetchesData()
    {
        LoggedIn();
        // The stub returns null, and the client is expected to hand it back as DBNull.Value.
        Assert.Equal(DBNull.Value, Store("clientes", new byte[] { 1, 2, 3 }));
        Assert.Equal(new byte[] { 1, 2, 3 }, Fetch("clientes"));
        Restart();
        // The first write after the restart must fail with a COMException. The fetch that follows
        // must still see the packet stored before the restart.
        COMException ex = Assert.Throws<COMException>(() => Store("clientes", new byte[] { 4 }));
        Assert.EndsWith("ingrese nuevamente", ex.Message);
        Assert.Equal(new byte[] { 1, 2, 3 }, Fetch("clientes"));
    }

    [Fact]
    public void ListsProvidersAndReportsUnknownOne()
    {
        LoggedIn();
        Store("nomina", new byte[] { 4 });
        Assert.Contains("nomina", ((string)client.AS_GetProviderNames()).Split(','));
        object owner = "x";
        // The stub throws a FaultException from Packet, and its text must come through unchanged
        // as the COMException message.
        COMException ex = Assert.Throws<COMException>(() => client.AS_GetParams("ninguno", ref owner));
        Assert.Equal("Proveedor desconocido: ninguno", ex.Message);
    }

    [Fact]
    public void AnswersDataAndRowRequests()
    {
        LoggedIn();
        // A lone DBNull is sent as the array {""}, which string.Join turns into "". CallsGeneric
        // shows the same mapping.
        Assert.Equal("", client.AS_DataRequest("p", DBNull.Value));
        object owner = null;
        Assert.Equal("fila", client.AS_RowRequest("p", "fila", 0, ref owner));
    }

    [Fact]
    public void ExecutesCommand()
    {
        LoggedIn();
        object parameters = null;
        object owner = null;
        client.AS_Execute("p", "borrar", ref parameters, ref owner);
        Assert.Equal("borrar", parameters);
    }

    [Fact]
    public void CallsGeneric()
    {
        LoggedIn();
        object dataOut;
        // Generic in the stub echoes the array and returns its length, so 1 and {""} reveal what
        // the client sent.
        Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
    }

    [Fact]
    public void FindsProgramPathsOfCompany()
    {
        LoggedIn();
        // The company is kept per session, so it must be set after login. Each name then becomes
        // company + "/" + name + ".exe", for example "acme/nom.exe".
        client.AsignaEmpresa(new object[] { "acme" });
        object paths;
        client.BuscarPathProgramaArreglo(new object[] { "nom", "con" }, "", "U", "ana", out paths);
        Assert.Equal(new object[] { "acme/nom.exe", "acme/con.exe" }, (object[])paths);
    }

    [Fact]
    public void ReportsProgramExit()
    {
        LoggedIn();
        // The stub writes to Console in this same process, so redirecting Console.Out captures it.
        // The finally block restores the old writer even if the call throws.
        StringWriter output = new StringWriter();
        TextWriter before = Console.Out;
        Console.SetOut(output);
        try
        {
            client.ActualizarSalidas("NOM001");
        }
        finally
        {
            Console.SetOut(before);
        }
        Assert.Contains("NOM001", output.ToString());
    }

    [Fact]
    public void GeneratesRmt()
    {
        LoggedIn();
        // GenerarRMT in the stub returns the array length, here 2.
        Assert.Equal(2, client.GenerarRMT(new object[] { "a", "b" }));
    }

    [Fact]
    public void RunsSql()
    {
        LoggedIn();
        object dataOut;
        string error;
        Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
        Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Equal("Sentencia SQL vacía", error);
    }

    [Fact]
    public void ReconnectsAndLogsInAgain()
    {
        LoggedIn();
        Store("bancos", new byte[] { 9 });
        Restart();
        Assert.Equal(new byte[] { 9 }, Fetch("bancos"));
        Restart();
        object dataOut;
        string error;
        // After the second restart, the first call must throw and the identical repeat must
        // succeed.
        Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "select 2" }, out dataOut, out error));
        Assert.Equal(0, client.EjecutarSQL(new object[] { "select 2" }, out dataOut, out error));
        Assert.Equal(new object[] { "select 2" }, (object[])dataOut);
    }

    [Fact]
    public void ReconnectWithRefusedLoginRaisesServerText()
    {
        object dataOut;
        string error;
        // The refused login leaves the session user null.
        Login("ana", "", out dataOut, out error);
        Restart();
        COMException ex = Assert.Throws<COMException>(() => Fetch("bancos"));
        // The expected message is the stub's ProgramLogin error, so after reconnecting the client
        // must repeat the last login it was given, here the refused one.
        Assert.Equal("Usuario o clave vacíos", ex.Message);
    }

    [Fact]
    public void DisconnectsOnDispose()
    {
        LoggedIn();
        client.Dispose();
        Assert.Throws<COMException>(() => client.BuscarFechaServidor());
    }

    [Fact]
    public void LoginAfterServerIsGoneReturnsMessage()
    {
        LoggedIn();
        host.Close();
        object dataOut;
        string error;
        // With the host closed, the call must not throw. The result and dataOut are both 0, and
        // the reason is left in error.
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void ValueThatIsNoArray()
    {
        LoggedIn();
        object paths;
        // A plain string where an array is expected must fail in both calls, but with different
        // exception types.
        Assert.Throws<COMException>(() => client.BuscarPathProgramaArreglo("nom", "", "U", "ana", out paths));
        Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("p", "no es arreglo"));
    }
}
