using System;
using System.Net;
using System.Net.Sockets;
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
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KBpCarecService.Start(port);
    }

    public void Dispose()
    {
        host.Abort();
    }

    private int Login(string user, string password, out object dataOut, out string error)
    {
        client.Set_Appserver("localhost", port.ToString());
        return client.ProgramLogin(new object[] { user, password }, out dataOut, out error);
    }

    [Fact]
    public void LogsInAndReadsServerDate()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", "clave", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }
}
