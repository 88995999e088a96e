/*
 * Tests KNmRubro end to end against the AppServer service hosted in the test process. Server takes
 * a free loopback port, opens the host there and hands out clients that are either only connected
 * or already logged in as ana. KNmRubroTests share one Server through the class fixture. Every
 * Server uses the static packets, params and SQLite database of AppServer, so data written by one
 * test stays visible to the rest of the process. ReconnectTests build their own Server so they can
 * restart it, which drops the sessions but not that static data.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmRubroBD;
using KNmRubroWCF;
using Xunit;

namespace KNmRubroBD.Tests
{
    /// <summary>The stand-in application server, hosted on a free port of localhost.</summary>
    public class Server : IDisposable
    {
        /// <summary>
        /// The port is kept so that Restart reopens the host on the address that already-connected
        /// clients point to.
        /// </summary>
        readonly int port;
        ServiceHost host;

        public Server()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so that
            // AppServer.Start can bind to that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Start(port);
        }

        public void Restart()
        {
            // Closing the host ends every session, and with it each per-session AppServer instance
            // and its logged-in user. The packets, params and database live in static fields, so
            // they outlive the restart.
            host.Close();
            host = AppServer.Start(port);
        }

        /// <summary>A KNmRubro connected as the COM client does it, not logged in yet.</summary>
        public KNmRubro Connect()
        {
            KNmRubro rubro = new KNmRubro();
            rubro.Set_Appserver("localhost", port.ToString());
            return rubro;
        }

        /// <summary>A connected KNmRubro, logged in as ana.</summary>
        public KNmRubro Login()
        {
            KNmRubro rubro = Connect();
            object dataOut;
            string error;
            // Asserting here makes any test that needs a session fail at the login when the login
            // is refused.
            Assert.Equal(0, rubro.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            return rubro;
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    /// <summary>
    /// The one fixture Server is shared by all tests in this class. For that reason the tests use
    /// their own provider and table names, and check provider lists with Contains rather than
    /// Equal.
    /// </summary>
    public class KNmRubroTests : IClassFixture<Server>
    {
        readonly Server server;
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so ownerData and count never
        /// carry over between tests.
        /// </summary>
        object ownerData = null;
        int count;

        public KNmRubroTests(Server server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLogin_returns_the_user_or_the_servers_error()
        {
            KNmRubro rubro = server.Connect();
            object dataOut;
            string error;
            Assert.Equal(0, rubro.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            // On success the service sends back an array holding only the user name.
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal(1, rubro.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario y clave son obligatorios", error);
        }

        [Fact]
        public void AS_GetRecords_gives_back_the_packet_of_AS_ApplyUpdates()
        {
            KNmRubro rubro = server.Login();
            // 100000 bytes is over the 64 KB default message size of NetTcpBinding, so this call
            // only passes because the bindings raise that limit.
            byte[] packet = new byte[100000];
            // The service returns null here, and the client is expected to hand that back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, rubro.AS_ApplyUpdates("Rubros", packet, 0, out count, ref ownerData));
            Assert.Equal(0, count);
            object prms = DBNull.Value;
            Assert.Equal(packet, rubro.AS_GetRecords("Rubros", -1, out count, 0, null, ref prms, ref ownerData));
            // RecsOut is 1 whenever the service holds a packet for the provider, and 0 otherwise.
            Assert.Equal(1, count);
        }

        [Fact]
        public void AS_GetRecords_sends_Params_as_an_array_and_returns_the_services_Params()
        {
            KNmRubro rubro = server.Login();
            // Each pair holds the Params sent and the text expected from joining them with commas.
            // DBNull.Value should travel as an empty array, 7 as a one-element array, and an array
            // as itself.
            foreach (object[] sent in new[] { new object[] { DBNull.Value, "" }, new object[] { 7, "7" }, new object[] { new object[] { "a", 2 }, "a,2" } })
            {
                object prms = sent[0];
                rubro.AS_GetRecords("Parametros", -1, out count, 0, "", ref prms, ref ownerData);
                // The service leaves Params unchanged, so the array read back is the one the
                // client sent. AS_GetParams then returns the same values as the comma-joined text
                // the service stored for the provider.
                Assert.Equal(sent[1], string.Join(",", (object[])prms));
                Assert.Equal(sent[1], rubro.AS_GetParams("Parametros", ref ownerData));
            }
        }

        [Fact]
        public void The_other_provider_calls_reach_the_server()
        {
            KNmRubro rubro = server.Login();
            // Storing a packet makes Nombres a key of the service's packets, which
            // AS_GetProviderNames lists joined by commas.
            rubro.AS_ApplyUpdates("Nombres", "x", 0, out count, ref ownerData);
            Assert.Contains("Nombres", ((string)rubro.AS_GetProviderNames()).Split(','));
            Assert.Equal("fila", rubro.AS_RowRequest("Nombres", "fila", 0, ref ownerData));
            Assert.Equal("a,b", rubro.AS_DataRequest("Nombres", new object[] { "a", "b" }));
            // DBNull.Value is expected to reach the service as an empty array, which joins to an
            // empty string.
            Assert.Equal("", rubro.AS_DataRequest("Nombres", DBNull.Value));
            object prms = null;
            rubro.AS_Execute("Nombres", "create table ejecutar(a)", ref prms, ref ownerData);
            rubro.AS_Execute("Nombres", "insert into ejecutar values (1), (2)", ref prms, ref ownerData);
            // The service puts the count of rows changed by the statement into Params, so
            // inserting two rows gives 2.
            Assert.Equal(2, prms);
        }

        [Fact]
        public void Generic_sees_the_company_of_AsignaEmpresa()
        {
            KNmRubro rubro = server.Login();
            object dataOut;
            // A fresh login opens a new session with no company yet. The service returns the input
            // length, so a result of 1 with a trailing "" means DBNull.Value arrived as a
            // one-element array holding an empty string.
            Assert.Equal(1, rubro.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", null, "" }, (object[])dataOut);
            rubro.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal(2, rubro.Generic(new object[] { "x", 5 }, out dataOut));
            // dataOut is the session's user and company followed by the inputs, and the result is
            // the 2 inputs.
            Assert.Equal(new object[] { "ana", "E01", "x", 5 }, (object[])dataOut);
        }

        [Fact]
        public void The_other_calls_reach_the_server()
        {
            KNmRubro rubro = server.Login();
            // The service runs on this machine and returns its local time, so a one-minute window
            // is enough.
            Assert.InRange(rubro.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            rubro.ActualizarSalidas("NMRUBRO");
            object dataOut;
            rubro.BuscarPathProgramaArreglo(new object[] { "nm01", "nm02" }, "-x", "A", "ana", out dataOut);
            // The service appends ".exe " and the params text to each program name.
            Assert.Equal(new object[] { "nm01.exe -x", "nm02.exe -x" }, (object[])dataOut);
            Assert.Equal(3, rubro.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_returns_the_rows_or_the_SQL_error()
        {
            KNmRubro rubro = server.Login();
            object rows;
            string error;
            Assert.Equal(0, rubro.EjecutarSQL(new object[] { "create table rubros(codigo, nombre)" }, out rows, out error));
            Assert.Equal(0, rubro.EjecutarSQL(new object[] { "insert into rubros values (1, 'sueldo'), (2, 'bono')" }, out rows, out error));
            Assert.Equal(0, rubro.EjecutarSQL(new object[] { "select * from rubros order by codigo" }, out rows, out error));
            // Each row comes back as one string of its column values joined by tabs.
            Assert.Equal(new object[] { "1\tsueldo", "2\tbono" }, (object[])rows);
            Assert.Equal(1, rubro.EjecutarSQL(new object[] { "select * from no_existe" }, out rows, out error));
            // The SQLite error message names the missing table, and the service returns it with
            // result 1.
            Assert.Contains("no_existe", error);
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            KNmRubro rubro = server.Login();
            rubro.Dispose();
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => rubro.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void A_server_fault_becomes_a_COMException_with_its_message()
        {
            KNmRubro rubro = server.Connect();
            // Connect alone does not log in, so the service faults on the missing user. The client
            // is expected to raise a COMException carrying exactly the fault text.
            Assert.Equal("GenerarRMT: la sesión no ha ingresado", Assert.Throws<COMException>(() => rubro.GenerarRMT(new object[0])).Message);
        }
    }

    public class ReconnectTests
    {
        [Fact]
        public void After_a_server_restart_AS_GetRecords_logs_in_again_and_retries_but_no_write_is_sent_again()
        {
            // Disposing the Server closes its host at the end of the test.
            using (Server server = new Server())
            {
                KNmRubro rubro = server.Login();
                object ownerData = null, prms = DBNull.Value, rows;
                int count;
                string error;
                // The packet lands in the static packets, so it survives the restart that follows.
                rubro.AS_ApplyUpdates("Reinicio", "paquete", 0, out count, ref ownerData);
                server.Restart();
                // The new host has no session for this client, yet the read is expected to succeed
                // after the client logs in again and retries.
                Assert.Equal("paquete", rubro.AS_GetRecords("Reinicio", -1, out count, 0, "", ref prms, ref ownerData));
                // Here the first call after a restart times out, and a write that timed out may have run.
                server.Restart();
                Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => rubro.AS_ApplyUpdates("Reinicio", "otro", 0, out count, ref ownerData)).Message);
                // Reading back the first packet shows the write that timed out was not sent again.
                Assert.Equal("paquete", rubro.AS_GetRecords("Reinicio", -1, out count, 0, "", ref prms, ref ownerData));
                server.Restart();
                Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => rubro.EjecutarSQL(new object[] { "create table reinicio(a)" }, out rows, out error)).Message);
                // A result of 1 here means the table does not exist, so the timed-out CREATE never
                // ran. It also shows this call did reach the server again.
                Assert.Equal(1, rubro.EjecutarSQL(new object[] { "select * from reinicio" }, out rows, out error));
            }
        }

        [Fact]
        public void ProgramLogin_on_a_dropped_connection_returns_0_and_the_error()
        {
            using (Server server = new Server())
            {
                KNmRubro rubro = server.Login();
                server.Restart();
                object dataOut;
                string error;
                Assert.Equal(0, rubro.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
                // The result code is 0 even though login failed, so only the non-empty error and
                // the dataOut of 0 reveal the dropped connection.
                Assert.Equal(0, dataOut);
                Assert.NotEmpty(error);
            }
        }
    }
}
