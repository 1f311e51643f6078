/*
 * Checks that a KGnFlutl used before Set_Appserver fails with a COMException whose message names a
 * NullReferenceException.
 */
using System.Runtime.InteropServices;
using KGnFlutlBD;
using Xunit;

public class SinServidorTests
{
    [Fact]
    public void LlamadaAntesDeSetAppserverEsCOMException()
    {
        COMException error = Assert.Throws<COMException>(() => new KGnFlutl().BuscarFechaServidor());
        Assert.Contains("NullReferenceException", error.Message);
    }
}
