/*
 * Runs one session against the application server as a COM client would, taking host, port, user,
 * password and an SQL statement as its five arguments. If the login is refused, it disposes the
 * client and exits with 1. Otherwise it prints the server date, stores a packet under the Rubros
 * provider and reads it back, runs the statement, prints its rows and exits with 0.
 */
using System;
using System.Text;
using KNmRubroBD;

namespace Example
{
    /// <summary>
    /// Plays the COM client's part: Example host port user password sql.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            KNmRubro rubro = new KNmRubro();
            rubro.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int res = rubro.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + res + " " + error);
            // Only a nonzero result stops here. The reconnect tests expect 0 together with a
            // non-empty error when the connection has dropped.
            if (res != 0)
            {
                rubro.Dispose();
                return 1;
            }
            Console.WriteLine("BuscarFechaServidor: " + rubro.BuscarFechaServidor());

            int errorCount, recsOut;
            object ownerData = null;
            object prms = DBNull.Value;
            rubro.AS_ApplyUpdates("Rubros", Encoding.UTF8.GetBytes("rubros de " + args[2]), 0, out errorCount, ref ownerData);
            object packet = rubro.AS_GetRecords("Rubros", -1, out recsOut, 0, "", ref prms, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " " + Encoding.UTF8.GetString((byte[])packet));

            object rows;
            res = rubro.EjecutarSQL(new object[] { args[4] }, out rows, out error);
            Console.WriteLine("EjecutarSQL: " + res + " " + error);
            // rows can come back null, so it is checked before the cast to an object array.
            if (rows != null)
                foreach (object row in (object[])rows)
                    Console.WriteLine(row);
            rubro.Dispose();
            return 0;
        }
    }
}
