// Does a client program's part: Example.exe HOST PORT USER PASSWORD logs in and shows the server's date.
using System;
using System.Runtime.InteropServices;
using KBpCarecBD;

public static class Program
{
    public static void Main(string[] args)
    {
        KBpCarec carec = new KBpCarec();
        try
        {
            carec.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int result = carec.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + error);
            if (result == 0)
            {
                Console.WriteLine("Fecha del servidor: " + carec.BuscarFechaServidor());
            }
            carec.Dispose();
        }
        catch (COMException ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
}
