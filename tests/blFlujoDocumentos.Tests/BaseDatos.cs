/*
 * Builds a fresh SQLite file for each test, the same way the host does: host.sql and the seed rows
 * run on a short-lived connection before the module's Access opens. The constructor then hands
 * that Access to cMain and, by default, creates the module schema, failing the test with the
 * module's error text if that fails. The read-back helpers each open their own connection, so they
 * see only committed data. Filas and Columnas return rows as strings, which keeps assertions
 * short.
 */
using blFlujoDocumentos;
using Microsoft.Data.Sqlite;
using talnoza.Data.DataAccess;

namespace blFlujoDocumentos.Tests
{
    /// <summary>
    /// Base de datos nueva por prueba, hecha como la hace el anfitrión: stubs/host.sql y unas filas
    /// propias (dos usuarios, dos almacenes, USD y MXN, un block activo del documento 70 serie A).
    /// </summary>
    internal class BaseDatos
    {
        /// <summary>
        /// Seeded keys: users 1 and 2, warehouses 1 Central and 2 Norte, currency 1 USD at rate 20
        /// and 2 MXN at rate 1, and block 1 with FUltimo already at 5.
        /// </summary>
        private const string FilasDelAnfitrion =
            "INSERT INTO TUser DEFAULT VALUES; INSERT INTO TUser DEFAULT VALUES;" +
            "INSERT INTO Almacen (Descripcion) VALUES ('Central'), ('Norte');" +
            "INSERT INTO Divisa (Codigo, TCambio) VALUES ('USD', 20), ('MXN', 1);" +
            "INSERT INTO BlockDocumentos (Serie, Documento, Activo, FUltimo) VALUES ('A', 70, 1, 5);";

        public readonly string Conexion = "Data Source=" + Path.Combine(Path.GetTempPath(), "blFlujo_" + Guid.NewGuid().ToString("N") + ".db");
        public readonly Access Acceso;
        public readonly cMain Motor = new cMain();

        public BaseDatos(bool conEsquema = true, string filasExtra = "")
        {
            // The rows are written and their connection closed before Access opens. The rows in
            // filasExtra run after the fixed ones, so they can refer to the keys above.
            Ejecutar(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "host.sql")) + FilasDelAnfitrion + filasExtra);
            Acceso = new Access(Conexion);
            Motor.createDriver(Acceso);
            // Passing conEsquema false lets a test call createSchema itself and check what it
            // does.
            if (conEsquema)
                Assert.True(Motor.createSchema(), Motor.lastErrorDescription);
        }

        public void Ejecutar(string sql)
        {
            using (var c = new SqliteConnection(Conexion))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        public object Valor(string sql)
        {
            using (var c = new SqliteConnection(Conexion))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = sql;
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Otra conexión con una lectura a medias: mientras no se libere, ningún commit termina.
        /// </summary>
        public IDisposable Leyendo()
        {
            var c = new SqliteConnection(Conexion);
            c.Open();
            var cmd = c.CreateCommand();
            cmd.CommandText = "SELECT * FROM TUser";
            var r = cmd.ExecuteReader();
            r.Read();
            // Only the connection is returned. The caller disposes it to end the pending read.
            return c;
        }

        public long Cuenta(string tabla, string filtro = "1 = 1")
        {
            // The table name and filter are spliced into the SQL text, so callers pass literal
            // SQL. SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
            return (long)Valor("SELECT COUNT(*) FROM " + tabla + " WHERE " + filtro);
        }

        /// <summary>
        /// Cada fila como sus valores separados por espacios (los números sin ceros de más).
        /// </summary>
        public List<string> Filas(string sql)
        {
            var filas = new List<string>();
            using (var c = new SqliteConnection(Conexion))
            {
                c.Open();
                var cmd = c.CreateCommand();
                cmd.CommandText = sql;
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        filas.Add(string.Join(" ", Enumerable.Range(0, r.FieldCount).Select(i => r.GetValue(i) is string texto ? texto :
                            Convert.ToDecimal(r.GetValue(i)).ToString(System.Globalization.CultureInfo.InvariantCulture))));
            }
            return filas;
        }

        public List<string> Columnas(string tabla)
        {
            return Filas("SELECT name FROM pragma_table_info('" + tabla + "')");
        }

        public T Cargar<T>(int sys_pk)
        {
            object entidad = Motor.obDriver.GetEntityObject(typeof(T).Name);
            // A missing row makes load return false and fails the test. The entity is loaded
            // through the module's own Access connection.
            Assert.True(Motor.obDriver.Manipulation.load((talnoza.Data.DataModel.Entity)entidad, sys_pk));
            return (T)entidad;
        }
    }
}
