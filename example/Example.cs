// Short example: does the legacy client's part, creating KGnFlutl and calling it as the client would.
// Example.exe HOST PORT USER PASSWORD PROVIDER [VALUE...]
using System;
using System.Linq;
using KGnFlutlBD;

public static class Example
{
    public static int Main(string[] args)
    {
        KGnFlutl kgn = new KGnFlutl();
        kgn.Set_Appserver(args[0], args[1]);
        object datos;
        string error;
        int login = kgn.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
        Console.WriteLine("ProgramLogin: " + login);
        if (login == 1)
        {
            Console.WriteLine(error);
            return 1;
        }
        Console.WriteLine("BuscarFechaServidor: " + kgn.BuscarFechaServidor());
        object ownerData = null;
        int errores;
        kgn.AS_ApplyUpdates(args[4], args.Skip(5).ToArray<object>(), -1, out errores, ref ownerData);
        object parametros = DBNull.Value;
        int recsOut;
        object registros = kgn.AS_GetRecords(args[4], -1, out recsOut, 0, null, ref parametros, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + string.Join(", ", (object[])registros) + " (RecsOut " + recsOut + ")");
        kgn.Dispose();
        return 0;
    }
}
