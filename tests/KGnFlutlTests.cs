/*
 * Exercises KGnFlutl end to end against the in-process ServidorStub. xUnit builds a new instance
 * for each test, so the constructor opens a host on a fresh port and points the client at it, and
 * Dispose releases the client before closing the host. Most tests log in first because the stub
 * faults every other operation in a session without a user. The stub's records and stored commands
 * are static, so they outlive ReiniciarServidor, while its per-session user does not; the
 * reconnection test relies on that split. Consola captures the stub's console trace so tests can
 * check the exact arguments the client sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KGnFlutlBD;
using Xunit;

/// <summary>
/// Each test calls through its own stand-in application server, opened in-process on a free
/// loopback port, because Mono's net.tcp listener can stop accepting after a session that faulted.
/// </summary>
public class KGnFlutlTests : IDisposable
{
    private readonly int puerto;
    private ServiceHost host;
    private readonly KGnFlutl kgn = new KGnFlutl();
    private object ownerData;

    public KGnFlutlTests()
    {
        // Binding to port 0 lets the system pick a free loopback port; the listener is stopped at
        // once so the host can bind that same number.
        TcpListener oyente = new TcpListener(IPAddress.Loopback, 0);
        oyente.Start();
        puerto = ((IPEndPoint)oyente.LocalEndpoint).Port;
        oyente.Stop();
        host = ServidorStub.Abrir(puerto);
        kgn.Set_Appserver("localhost", puerto.ToString());
    }

    public void Dispose()
    {
        kgn.Dispose();
        host.Close();
    }

    /// <summary>
    /// Reopening on the same port drops the stub's sessions and their logged-in user, but its
    /// static records and commands survive.
    /// </summary>
    private void ReiniciarServidor()
    {
        host.Close();
        host = ServidorStub.Abrir(puerto);
    }

    private int Login(string usuario, out object datos, out string error)
    {
        // The stub reads only the first element, the user; the password is never checked.
        return kgn.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
    }

    private void Login()
    {
        object datos;
        string error;
        Assert.Equal(0, Login("ana", out datos, out error));
    }

    private object[] Registros(string proveedor, int cantidad, out int recsOut)
    {
        // DBNull params and an empty CommandText; AS_GetRecordsNormalizaSusParametros shows how
        // the client rewrites these before sending.
        object parametros = DBNull.Value;
        return (object[])kgn.AS_GetRecords(proveedor, cantidad, out recsOut, 0, "", ref parametros, ref ownerData);
    }

    /// <summary>
    /// What the stand-in wrote to the console while the action ran.
    /// </summary>
    private static string Consola(Action accion)
    {
        // The stub runs in this process, so its Console.WriteLine lands in the writer swapped in
        // here; the finally restores the old writer even when the action throws.
        TextWriter anterior = Console.Out;
        StringWriter salida = new StringWriter();
        Console.SetOut(salida);
        try
        {
            accion();
        }
        finally
        {
            Console.SetOut(anterior);
        }
        return salida.ToString();
    }

    [Fact]
    public void ProgramLogin()
    {
        object datos;
        string error;
        Assert.Equal(0, Login("ana", out datos, out error));
        Assert.Equal(new object[] { "ana" }, datos);
        // An empty user makes the stub return 1 with its message in pStError, which the test
        // expects to find in error.
        Assert.Equal(1, Login("", out datos, out error));
        Assert.Contains("Usuario vacio", error);
    }

    [Fact]
    public void LecturaPorProveedor()
    {
        Login();
        int errores;
        kgn.AS_ApplyUpdates("lectura", new object[] { "a", "b", "c" }, -1, out errores, ref ownerData);
        int recsOut;
        // A Count of -1 makes the stub take every record, so all three come back and recsOut is 3.
        Assert.Equal(new object[] { "a", "b", "c" }, Registros("lectura", -1, out recsOut));
        Assert.Equal(3, recsOut);
        Assert.Contains("lectura", ((string)kgn.AS_GetProviderNames()).Split(','));
        // The stub echoes RowRequest and DataRequest, so equality shows the values crossed the
        // channel and came back intact.
        Assert.Equal("fila", kgn.AS_RowRequest("lectura", "fila", 1, ref ownerData));
        Assert.Equal(new object[] { 1, "x" }, kgn.AS_DataRequest("lectura", new object[] { 1, "x" }));
    }

    [Fact]
    public void EscrituraPorProveedor()
    {
        Login();
        int errores = -1;
        // The stub returns null here; the test expects the client to hand back DBNull.Value
        // instead, and errores, seeded with -1, to be overwritten with 0.
        Assert.Equal(DBNull.Value, kgn.AS_ApplyUpdates("escritura", new object[] { "a" }, -1, out errores, ref ownerData));
        Assert.Equal(0, errores);
        object parametros = new object[] { 7, "x" };
        kgn.AS_Execute("escritura", "UPDATE t SET c = :p", ref parametros, ref ownerData);
        // The stub's AS_GetParams returns the Params it stored from the last AS_Execute for this
        // provider.
        Assert.Equal(new object[] { 7, "x" }, kgn.AS_GetParams("escritura", ref ownerData));
    }

    [Fact]
    public void Generic()
    {
        Login();
        object salida;
        Assert.Equal(2, kgn.Generic(new object[] { 1, "x" }, out salida));
        Assert.Equal(new object[] { 1, "x" }, salida);
    }

    [Fact]
    public void BuscarFechaServidor()
    {
        Login();
        Assert.InRange(kgn.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidasYBuscarPathProgramaArreglo()
    {
        Login();
        // empresa is empty because AsignaEmpresa was never called in this session; in the stub,
        // the trace is the only effect ActualizarSalidas has.
        Assert.Contains("ActualizarSalidas usuario=ana empresa= [\"NOM01\"]", Consola(() => kgn.ActualizarSalidas("NOM01")));
        object salida;
        kgn.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "-e 1", "A", "ana", out salida);
        // The stub appends ".exe " and pStParams to each program, so NOM01 with "-e 1" gives
        // "NOM01.exe -e 1".
        Assert.Equal(new object[] { "NOM01.exe -e 1", "NOM02.exe -e 1" }, salida);
    }

    [Fact]
    public void GenerarRMT()
    {
        Login();
        Assert.Equal(3, kgn.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void AsignaEmpresa()
    {
        Login();
        kgn.AsignaEmpresa(new object[] { "E01" });
        // The company set by AsignaEmpresa shows on a later call's trace, which means both calls
        // reached the same server session.
        Assert.Contains("usuario=ana empresa=E01", Consola(() => kgn.BuscarFechaServidor()));
    }

    [Fact]
    public void EjecutarSQL()
    {
        Login();
        object salida;
        string error;
        Assert.Equal(0, kgn.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
        Assert.Equal(new object[] { "SELECT 1" }, salida);
        Assert.Equal(1, kgn.EjecutarSQL(new object[] { "" }, out salida, out error));
        Assert.Contains("Sentencia vacia", error);
    }

    [Fact]
    public void ReconectaYRepiteElLogin()
    {
        Login();
        int errores;
        kgn.AS_ApplyUpdates("reconexion", new object[] { "a" }, -1, out errores, ref ownerData);
        ReiniciarServidor();
        int recsOut;
        // The restarted server has no user in its session, so this read succeeds only if the
        // client logs in again; the record "a" is still there because the stub's store is static.
        Assert.Equal(new object[] { "a" }, Registros("reconexion", -1, out recsOut));
        ReiniciarServidor();
        object parametros = new object[] { 1 };
        // After a second restart the test expects AS_Execute to raise a COMException.
        Assert.Throws<COMException>(() => kgn.AS_Execute("reconexion", "DELETE", ref parametros, ref ownerData));
    }

    [Fact]
    public void ProgramLoginSinServidorDevuelveCeroConElError()
    {
        // Mono opens the session at the first call; a session never opened would race the close.
        Login();
        // With the host closed, ProgramLogin is expected not to throw: it returns 0, sets datos to
        // 0 and puts a non-empty message in error.
        host.Close();
        object datos;
        string error;
        Assert.Equal(0, Login("ana", out datos, out error));
        Assert.Equal(0, datos);
        Assert.False(string.IsNullOrEmpty(error));
    }

    [Fact]
    public void DisposeCierraElCanal()
    {
        Login();
        // Points at the same server again while a channel is open; the connection count below
        // checks that nothing is left established.
        kgn.Set_Appserver("localhost", puerto.ToString());
        Login();
        kgn.Dispose();
        // Set_Appserver released the first channel, Dispose the second: no connection stays open.
        Assert.Equal(0, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(conexion => conexion.RemoteEndPoint.Port == puerto && conexion.State == TcpState.Established));
        // A call after Dispose is expected to surface as a COMException.
        Assert.Throws<COMException>(() => kgn.BuscarFechaServidor());
    }

    [Fact]
    public void FaultDelServidorEsCOMExceptionConSuMensaje()
    {
        // Before Login the stub faults with "Sesion no iniciada", and the test expects that text
        // inside the COMException message.
        Assert.Contains("Sesion no iniciada", Assert.Throws<COMException>(() => kgn.GenerarRMT(new object[] { 1 })).Message);
        Login();
        int recsOut;
        Assert.Contains("Proveedor desconocido: nadie", Assert.Throws<COMException>(() => Registros("nadie", -1, out recsOut)).Message);
    }

    [Fact]
    public void AS_GetRecordsNormalizaSusParametros()
    {
        Login();
        int errores;
        kgn.AS_ApplyUpdates("normaliza", new object[] { "a" }, -1, out errores, ref ownerData);
        int recsOut;
        object parametros = DBNull.Value;
        // The trace prints [ProviderName, Count, Options, CommandText, Params]. A null CommandText
        // is sent as "", DBNull params are sent as [""], and parametros comes back as "".
        Assert.Contains("[\"normaliza\", -1, 0, \"\", [\"\"]]", Consola(() => kgn.AS_GetRecords("normaliza", -1, out recsOut, 0, null, ref parametros, ref ownerData)));
        Assert.Equal("", parametros);
        parametros = 5;
        // A scalar 5 is wrapped as [5], and parametros again comes back as "".
        Assert.Contains("[\"normaliza\", -1, 0, \"\", [5]]", Consola(() => kgn.AS_GetRecords("normaliza", -1, out recsOut, 0, "", ref parametros, ref ownerData)));
        Assert.Equal("", parametros);
    }

    [Fact]
    public void DBNullSeEnviaComoArregloVacio()
    {
        Login();
        object salida;
        // DBNull is sent as { "" }, so the stub's Generic echoes one element and returns length 1.
        Assert.Equal(1, kgn.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "" }, salida);
        Assert.Equal(new object[] { "" }, kgn.AS_DataRequest("x", DBNull.Value));
    }
}
