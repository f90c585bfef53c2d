// Plain stand-in for the application server that owns IKBpCarecWCF: one session per client, data
// packets kept in memory, no database behind it. Every answer is computed from what the caller sent.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KBpCarecBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBpCarecService : IKBpCarecWCF
    {
        /// <summary>Data packets by provider name, shared by all sessions.</summary>
        private static readonly Dictionary<string, object> packets = new Dictionary<string, object>();
        private string user;
        private string company;

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KBpCarecService));
            host.AddServiceEndpoint(typeof(IKBpCarecWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKBpCarecWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            Start(port);
            Console.WriteLine("Servidor escuchando en net.tcp://localhost:" + port + "/IKBpCarecWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void CheckLogin()
        {
            if (user == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        private object Packet(string ProviderName)
        {
            CheckLogin();
            lock (packets)
            {
                if (!packets.ContainsKey(ProviderName))
                {
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                }
                return packets[ProviderName];
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (packets)
            {
                packets[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object packet = Packet(ProviderName);
            RecsOut = 1;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (packets)
            {
                return string.Join(",", packets.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Packet(ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("Salida del programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = company + "/" + pArrPrograma[i] + ".exe";
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
