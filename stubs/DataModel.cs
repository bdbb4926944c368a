// STAND-IN: reemplazo pequeño del modelo de datos del marco del programa anfitrión (no se puede
// obtener): definición de tablas, clases de campo y la base de las entidades, sobre SQLite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using talnoza.Data.DataAccess;

namespace talnoza.Data.DataModel
{
    /// <summary>
    /// Marca un campo requerido de una entidad.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredAttribute : Attribute
    {
    }

    /// <summary>
    /// Base de las entidades: la clase es la tabla, cada propiedad simple o de entidad es una columna.
    /// </summary>
    public abstract class Entity
    {
        public int sys_pk { get; set; }

        internal static IEnumerable<PropertyInfo> campos(Type tipo)
        {
            return tipo.GetProperties().Where(p => p.CanWrite && (typeof(Entity).IsAssignableFrom(p.PropertyType) ||
                p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) ||
                p.PropertyType == typeof(decimal) || p.PropertyType == typeof(DateTime)));
        }

        /// <summary>
        /// Verdadero si cada campo requerido tiene valor (una referencia sólo debe no ser null).
        /// </summary>
        public bool validateRequiredFields()
        {
            return GetType().GetProperties().Where(p => p.IsDefined(typeof(RequiredAttribute)))
                .All(p => p.GetValue(this) != null);
        }

        /// <summary>
        /// Regresa la entidad a nueva y vacía.
        /// </summary>
        public void clear()
        {
            object nueva = Activator.CreateInstance(GetType());
            foreach (PropertyInfo p in GetType().GetProperties().Where(p => p.CanWrite))
                p.SetValue(this, p.GetValue(nueva));
        }
    }

    /// <summary>
    /// Líneas de detalle de una entidad; se guardan después de ella.
    /// </summary>
    public class EntityCollection<T> : IEnumerable<T> where T : Entity, new()
    {
        private readonly List<T> items = new List<T>();

        public T NewItem()
        {
            return new T();
        }

        public void add(T item)
        {
            items.Add(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Campo de una tabla. El tercer valor de los constructores se lee como "único".
    /// </summary>
    public abstract class Field
    {
        protected Field(string name, bool required, bool unique)
        {
            this.name = name;
            this.required = required;
            this.unique = unique;
        }

        internal string name;
        internal bool required;
        internal bool unique;

        internal abstract string sqlType { get; }
    }

    public class intField : Field
    {
        public intField(string name, bool required, bool unique) : base(name, required, unique) { }
        internal override string sqlType => "INTEGER";
    }

    public class boolField : Field
    {
        public boolField(string name, bool required, bool unique) : base(name, required, unique) { }
        internal override string sqlType => "BOOLEAN";
    }

    public class stringField : Field
    {
        internal int length;
        public stringField(string name, bool required, bool unique, int length) : base(name, required, unique)
        {
            this.length = length;
        }
        internal override string sqlType => "VARCHAR(" + length + ")";
    }

    public class decimalField : Field
    {
        internal int precision;
        internal int scale;
        public decimalField(string name, bool required, bool unique, int precision, int scale) : base(name, required, unique)
        {
            this.precision = precision;
            this.scale = scale;
        }
        internal override string sqlType => "DECIMAL(" + precision + "," + scale + ")";
    }

    /// <summary>
    /// Referencia a otra tabla: guarda el valor de su campo clave.
    /// </summary>
    public class entityField : Field
    {
        public string entity;
        public string keyfield;
        public entityField(string name, bool required, bool unique) : base(name, required, unique) { }
        internal override string sqlType => "INTEGER REFERENCES " + entity + "(" + keyfield + ")";
    }

    /// <summary>
    /// Definición de datos de una base: crea tablas y lleva sus columnas al día con los campos
    /// que se le han indicado.
    /// </summary>
    public class Definition
    {
        private readonly Access acc;
        private readonly Dictionary<string, List<Field>> tablas = new Dictionary<string, List<Field>>(StringComparer.OrdinalIgnoreCase);

        public Definition(Access acc)
        {
            this.acc = acc;
        }

        public void createTable(string name)
        {
            acc.execute("CREATE TABLE IF NOT EXISTS " + name + " (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT)");
        }

        public void addFields(string name, List<object> fields)
        {
            if (!tablas.ContainsKey(name))
                tablas[name] = new List<Field>();
            tablas[name].AddRange(fields.Cast<Field>());
            update_table(name);
        }

        /// <summary>
        /// Agrega a la tabla física las columnas que le faltan de los campos definidos; una tabla
        /// sin campos definidos aquí se deja como está.
        /// </summary>
        public void update_table(string name)
        {
            if (!tablas.ContainsKey(name))
                return;
            HashSet<string> existentes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Parameters p = new Parameters();
            p.add("tabla", name);
            using (var cmd = acc.command("SELECT name FROM pragma_table_info(@tabla)", p))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                    existentes.Add(r.GetString(0));

            foreach (Field f in tablas[name].Where(f => !existentes.Contains(f.name)))
            {
                acc.execute("ALTER TABLE " + name + " ADD COLUMN " + f.name + " " + f.sqlType);
                if (f.unique)
                    acc.execute("CREATE UNIQUE INDEX IF NOT EXISTS UX_" + name + "_" + f.name + " ON " + name + " (" + f.name + ")");
            }
        }

        public void create_sys_catalog()
        {
            createTable("sys_catalog");
        }

        public void create_sys_lockinfo()
        {
            createTable("sys_lockinfo");
        }

        public void create_sys_session()
        {
            createTable("sys_session");
        }
    }
}
