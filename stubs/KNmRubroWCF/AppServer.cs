// Stand-in for the application server's IKNmRubroWCF service, which can't be had here. It hosts the
// contract of src/ServiceReference/IKNmRubroWCF.cs at net.tcp://localhost:{port}/IKNmRubroWCF, with
// one service instance per session, and answers each call from its input and the session: the
// user logged in, the company assigned, one data packet and its params per provider (shared by all
// sessions) and an in-memory SQLite database kept while it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using KNmRubroBD.ServiceReference;
using Microsoft.Data.Sqlite;

namespace KNmRubroWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmRubroWCF
    {
        static readonly object Lock = new object();
        static readonly Dictionary<string, object> Packets = new Dictionary<string, object>();
        static readonly Dictionary<string, string> ProviderParams = new Dictionary<string, string>();
        static SqliteConnection Database;

        string user;
        object company;

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("IKNmRubroWCF escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max };
            host.AddServiceEndpoint(typeof(IKNmRubroWCF), binding, "net.tcp://localhost:" + port + "/IKNmRubroWCF");
            host.Open();
            return host;
        }

        // Prints the call and faults when the session has not logged in.
        void Call(string call)
        {
            Console.WriteLine(call + " (" + user + ")");
            if (user == null)
                throw new FaultException(call + ": la sesión no ha ingresado");
        }

        static SqliteCommand Command(string sql)
        {
            if (Database == null)
            {
                Database = new SqliteConnection("Data Source=:memory:");
                Database.Open();
            }
            SqliteCommand command = Database.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates " + ProviderName);
            lock (Lock)
                Packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords " + ProviderName);
            object packet;
            lock (Lock)
            {
                Packets.TryGetValue(ProviderName, out packet);
                ProviderParams[ProviderName] = string.Join(",", Params ?? new object[0]);
            }
            RecsOut = packet == null ? 0 : 1;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest " + ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (Lock)
                return string.Join(",", Packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams " + ProviderName);
            string result;
            lock (Lock)
                ProviderParams.TryGetValue(ProviderName, out result);
            return result;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest " + ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute " + ProviderName);
            try
            {
                lock (Lock)
                    Params = Command(CommandText).ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                throw new FaultException(e.Message);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            string usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string clave = pDataIN != null && pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            pDataOUT = null;
            if (usuario == "" || clave == "")
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = usuario;
            pStError = "";
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic");
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor (" + user + ")");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas");
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Falta el código del programa");
            Console.WriteLine(user + " salió del programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa");
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL");
            string sql = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (sql.Trim() == "")
            {
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            try
            {
                List<object> rows = new List<object>();
                lock (Lock)
                    using (SqliteDataReader reader = Command(sql).ExecuteReader())
                        while (reader.Read())
                            rows.Add(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
                pDataOUT = rows.ToArray();
                return 0;
            }
            catch (SqliteException e)
            {
                pStError = e.Message;
                return 1;
            }
        }
    }
}
