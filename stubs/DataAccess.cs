// STAND-IN: reemplazo pequeño del marco de acceso a datos del programa anfitrión (no se puede
// obtener). Sólo los miembros que llama el módulo, con el trabajo real hecho sobre SQLite a través
// de Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;
using talnoza.Data.DataModel;

// Espacios de nombres del marco que se importan sin usar ninguno de sus tipos.
namespace Induxsoft.Data { }
namespace inDriver.Data { }

namespace talnoza.Data.DataAccess
{
    /// <summary>
    /// Última excepción capturada por una carga, un guardado o una consulta.
    /// </summary>
    public class ExceptionInfo
    {
        public Exception Exception;
    }

    /// <summary>
    /// Acceso abierto a una base de datos SQLite.
    /// </summary>
    public class Access
    {
        /// <summary>
        /// Abre la conexión, p. ej. new Access("Data Source=archivo.db")
        /// </summary>
        public Access(string connectionString)
        {
            this.Connection = new SqliteConnection(connectionString);
            this.Connection.Open();
        }

        internal SqliteConnection Connection { get; }

        /// <summary>
        /// Transacción abierta, o null. Todo comando la lleva.
        /// </summary>
        internal SqliteTransaction Transaction { get; set; }

        public ExceptionInfo LastException { get; } = new ExceptionInfo();

        public Definition getDataDefinition()
        {
            return new Definition(this);
        }

        internal SqliteCommand command(string sql, Parameters parameters)
        {
            SqliteCommand cmd = this.Connection.CreateCommand();
            cmd.Transaction = this.Transaction;
            cmd.CommandText = sql;
            if (parameters != null)
                foreach (KeyValuePair<string, object> p in parameters.items)
                    cmd.Parameters.AddWithValue("@" + p.Key, p.Value ?? DBNull.Value);
            return cmd;
        }

        internal void execute(string sql, Parameters parameters = null)
        {
            using (SqliteCommand cmd = this.command(sql, parameters))
                cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Parámetros de una consulta; la consulta se refiere a cada uno como @nombre.
    /// </summary>
    public class Parameters
    {
        internal readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

        public void add(string name, object value)
        {
            items.Add(new KeyValuePair<string, object>(name, value));
        }
    }

    /// <summary>
    /// Carga, guarda y controla transacciones de entidades: la tabla es el nombre de la clase y
    /// cada propiedad una columna; una referencia se guarda como el Sys_PK de la entidad referida.
    /// </summary>
    public class Manipulation
    {
        private readonly Access acc;

        public Manipulation(Access acc)
        {
            this.acc = acc;
        }

        public bool load(Entity entity, int sys_pk)
        {
            Parameters p = new Parameters();
            p.add("Sys_PK", sys_pk);
            return load(entity, "Sys_PK = @Sys_PK", p);
        }

        public bool load(Entity entity, string where)
        {
            return load(entity, where, null);
        }

        private bool load(Entity entity, string where, Parameters p)
        {
            try
            {
                using (SqliteCommand cmd = acc.command("SELECT * FROM " + entity.GetType().Name + " WHERE " + where + " LIMIT 1", p))
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    if (!r.Read())
                        return false;
                    List<PropertyInfo> campos = Entity.campos(entity.GetType()).ToList();
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        PropertyInfo campo = campos.FirstOrDefault(c => string.Equals(c.Name, r.GetName(i), StringComparison.OrdinalIgnoreCase));
                        if (campo != null)
                            campo.SetValue(entity, valor(campo.PropertyType, r.IsDBNull(i) ? null : r.GetValue(i)));
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                acc.LastException.Exception = e;
                return false;
            }
        }

        private static object valor(Type tipo, object v)
        {
            if (v == null)
                return tipo.IsValueType ? Activator.CreateInstance(tipo) : null;
            if (typeof(Entity).IsAssignableFrom(tipo))
            {
                Entity referida = (Entity)Activator.CreateInstance(tipo);
                referida.sys_pk = Convert.ToInt32(v);
                return referida;
            }
            return Convert.ChangeType(v, tipo, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool save(Entity entity)
        {
            return save(entity, true);
        }

        /// <summary>
        /// Inserta (sys_pk 0) o actualiza la entidad; con conDetalle guarda después sus líneas.
        /// </summary>
        public bool save(Entity entity, bool conDetalle)
        {
            try
            {
                string tabla = entity.GetType().Name;
                List<PropertyInfo> campos = Entity.campos(entity.GetType()).Where(c => c.Name != "sys_pk").ToList();
                Parameters p = new Parameters();
                foreach (PropertyInfo c in campos)
                {
                    object v = c.GetValue(entity);
                    p.add(c.Name, v is Entity referida ? referida.sys_pk : v);
                }

                if (entity.sys_pk == 0)
                {
                    string sql = "INSERT INTO " + tabla + " (" + string.Join(", ", campos.Select(c => c.Name)) +
                        ") VALUES (" + string.Join(", ", campos.Select(c => "@" + c.Name)) + ") RETURNING Sys_PK";
                    using (SqliteCommand cmd = acc.command(sql, p))
                        entity.sys_pk = Convert.ToInt32(cmd.ExecuteScalar());
                }
                else
                {
                    p.add("Sys_PK", entity.sys_pk);
                    acc.execute("UPDATE " + tabla + " SET " + string.Join(", ", campos.Select(c => c.Name + " = @" + c.Name)) +
                        " WHERE Sys_PK = @Sys_PK", p);
                }

                if (conDetalle)
                    foreach (PropertyInfo d in entity.GetType().GetProperties())
                        if (d.GetValue(entity) is IEnumerable<Entity> lineas)
                            foreach (Entity linea in lineas)
                                if (!save(linea, true))
                                    return false;
                return true;
            }
            catch (Exception e)
            {
                acc.LastException.Exception = e;
                return false;
            }
        }

        public void begin()
        {
            acc.Transaction = acc.Connection.BeginTransaction();
        }

        public void commit()
        {
            acc.Transaction?.Commit();
            acc.Transaction = null;
        }

        public void rollback()
        {
            acc.Transaction?.Rollback();
            acc.Transaction = null;
        }
    }

    /// <summary>
    /// Ejecuta las consultas y comandos nombrados que el módulo le entrega.
    /// </summary>
    public class Query
    {
        private readonly Access acc;
        private readonly IDictionary<string, string> consultas;

        public Query(Access acc, IDictionary<string, string> consultas)
        {
            this.acc = acc;
            this.consultas = consultas;
        }

        public DataSet dataset(string name, Parameters parameters)
        {
            try
            {
                DataTable tabla = new DataTable(name);
                using (SqliteCommand cmd = acc.command(consultas[name], parameters))
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    for (int i = 0; i < r.FieldCount; i++)
                        tabla.Columns.Add(r.GetName(i), typeof(object));
                    while (r.Read())
                    {
                        object[] fila = new object[r.FieldCount];
                        r.GetValues(fila);
                        tabla.Rows.Add(fila);
                    }
                }
                DataSet ds = new DataSet();
                ds.Tables.Add(tabla);
                return ds;
            }
            catch (Exception e)
            {
                acc.LastException.Exception = e;
                return null;
            }
        }

        public bool execute(string name, Parameters parameters)
        {
            try
            {
                acc.execute(consultas[name], parameters);
                return true;
            }
            catch (Exception e)
            {
                acc.LastException.Exception = e;
                return false;
            }
        }
    }

    /// <summary>
    /// Crea la tabla de una entidad a partir de sus propiedades.
    /// </summary>
    public class Struct
    {
        private readonly Access acc;

        public Struct(Access acc)
        {
            this.acc = acc;
        }

        public bool CreateTable(Entity entity)
        {
            try
            {
                string columnas = string.Concat(Entity.campos(entity.GetType()).Where(c => c.Name != "sys_pk")
                    .Select(c => ", " + c.Name + " " + tipoSql(c.PropertyType)));
                acc.execute("CREATE TABLE IF NOT EXISTS " + entity.GetType().Name +
                    " (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT" + columnas + ")");
                return true;
            }
            catch (Exception e)
            {
                acc.LastException.Exception = e;
                return false;
            }
        }

        private static string tipoSql(Type tipo)
        {
            if (tipo == typeof(string) || tipo == typeof(DateTime))
                return "TEXT";
            if (tipo == typeof(decimal))
                return "NUMERIC";
            return "INTEGER";
        }
    }
}
