using System;
using talnoza.Data.DataAccess;

namespace talnoza.Applications.acFlujoDocumentos.Data.AccessDriver
{
    /// <summary>
    /// Driver de acceso a datos del módulo de flujo de documentos sobre un Access abierto.
    /// </summary>
    public class Driver
    {
        public Driver(Access acc)
        {
            this.Access = acc ?? throw new ArgumentNullException(nameof(acc));
            this.Manipulation = new Manipulation(acc);
            this.Query = new Query(acc, ConsultasNombradas.Consultas);
            this.Struct = new Struct(acc);
        }

        public Access Access { get; }

        public Manipulation Manipulation { get; }

        public Query Query { get; }

        public Struct Struct { get; }

        /// <summary>
        /// Nueva entidad de la clase con ese nombre.
        /// </summary>
        public object GetEntityObject(string name)
        {
            return Activator.CreateInstance(typeof(Almacen).Assembly.GetType(typeof(Almacen).Namespace + "." + name, true));
        }
    }
}
