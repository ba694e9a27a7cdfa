// Stand-in for the application server behind ServiceReference.IKactusService, not the real one:
// every answer is computed from the call and the host's SQLite database. A packet is text, a row
// a line, values separated by '|'.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KNmMDANEBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KactusService : IKactusService
    {
        string user = "";
        string company = "";

        static AppServerHost Server
        {
            get { return (AppServerHost)OperationContext.Current.Host; }
        }

        /// <summary>
        /// Runs sql with values as @p1, @p2...; returns at most max rows (-1: all), each '|'-joined,
        /// and sets changed to the rows it changed.
        /// </summary>
        static List<string> Run(string sql, IEnumerable<object> values, int max, out int changed)
        {
            SqliteConnection db = Server.Db;
            lock (db)
                using (SqliteCommand cmd = new SqliteCommand(sql, db))
                {
                    int i = 0;
                    foreach (object value in values)
                        cmd.Parameters.AddWithValue("@p" + ++i, value);
                    List<string> rows = new List<string>();
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        while ((max < 0 || rows.Count < max) && reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(string.Join("|", row));
                        }
                        reader.Close();
                        changed = reader.RecordsAffected;
                    }
                    return rows;
                }
        }

        static string Packet(string sql, params object[] values)
        {
            int changed;
            return string.Join("\n", Run(sql, values, -1, out changed));
        }

        /// <summary>"@p1, @p2..." for count values.</summary>
        static string Placeholders(int count)
        {
            return string.Join(", ", Enumerable.Range(1, count).Select(i => "@p" + i));
        }

        static string FirstColumn(string table)
        {
            return Packet("select name from pragma_table_info(@p1) where cid = 0", table);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (!Server.Users.Contains(pDataIN[0] + ":" + pDataIN[1]))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o contraseña incorrectos";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = (string)pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Packet("insert into salidas values (@p1, @p2, @p3)", user, pStCodProg, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            string folder = Path.GetDirectoryName(typeof(KactusService).Assembly.Location);
            pDataOUT = pArrPrograma.Select(program => (object)(Path.Combine(folder, program + ".exe") + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            foreach (object value in pDataIN)
                Packet("insert into rmt values (@p1)", value);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            int changed;
            List<string> rows = Run((string)pDataIN[0], pDataIN.Skip(1), -1, out changed);
            pDataOUT = rows.ToArray<object>();
            pStError = "";
            return rows.Count > 0 ? rows.Count : changed;
        }

        public object AS_GetProviderNames()
        {
            return Packet("select name from sqlite_master where type = 'table'");
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            int changed;
            List<string> rows = Run(CommandText == "" ? "select * from " + ProviderName : CommandText, Params, Count, out changed);
            RecsOut = rows.Count;
            return string.Join("\n", rows);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<string> errors = new List<string>();
            foreach (string line in ((string)Delta).Split('\n'))
            {
                string[] values = line.Split('|');
                try
                {
                    Packet("insert into " + ProviderName + " values (" + Placeholders(values.Length) + ")", values);
                }
                catch (Exception e)
                {
                    errors.Add(e.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Packet(CommandText, Params);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Packet("select group_concat(name, '|') from pragma_table_info(@p1)", ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Packet("select * from " + ProviderName + " where " + FirstColumn(ProviderName) + " = @p1", Row);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Packet("select * from " + ProviderName + " where " + FirstColumn(ProviderName) + " in (" + Placeholders(Data.Length) + ")", Data);
        }
    }
}
