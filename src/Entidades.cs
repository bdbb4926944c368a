/*
 * Entity classes here are what the data layer turns into tables: the class name is the table, and
 * each writable property of a simple or entity type is a column. A reference is stored as the
 * referred row's Sys_PK and is loaded back as a new object that holds only that key.
 * docf_Documento keeps its lines in Detalle, and each line points back through IDocumento. The
 * host classes at the end declare only the columns the module reads, because loading matches
 * columns to property names and skips the rest. [Required] marks what validateRequiredFields
 * checks, and that check only tests for null.
 */
using System;
using talnoza.Data.DataModel;

// Espacio de nombres del módulo que cLstPermisos importa.
namespace acFlujoDocumentos { }

namespace talnoza.Applications.acFlujoDocumentos.Data
{
    /// <summary>
    /// Documento del flujo con sus líneas de detalle.
    /// </summary>
    public class docf_Documento : Entity
    {
        [Required] public docf_Status IStatus { get; set; }
        [Required] public TUser IUsuario { get; set; }
        public TUser IDestinatario { get; set; }
        [Required] public docf_Tipo ITipo { get; set; }
        [Required] public Divisa IDivisa { get; set; }
        /// <summary>
        /// A decimal is never null, so this field passes the required check even when it is 0.
        /// </summary>
        [Required] public decimal TCambio { get; set; }
        [Required] public FoliosDocumentos IFolio { get; set; }
        public Almacen IAlmacen { get; set; }
        public Almacen IAlmacen_Destino { get; set; }
        /// <summary>
        /// This starts as an empty collection, so lines can be added to a new document at once. It
        /// is not a column. Saving with detail inserts the header first and then each line, so a
        /// line whose IDocumento is this object finds the new Sys_PK already set.
        /// </summary>
        public EntityCollection<docf_DDocumento> Detalle { get; set; } = new EntityCollection<docf_DDocumento>();
    }

    /// <summary>
    /// Línea de detalle de un documento.
    /// </summary>
    public class docf_DDocumento : Entity
    {
        /// <summary>
        /// After a load this holds a fresh Producto with only sys_pk set. Its other fields must be
        /// loaded separately.
        /// </summary>
        [Required] public Producto IProducto { get; set; }
        [Required] public decimal Exist_Almacen { get; set; }
        [Required] public decimal Exist_Global { get; set; }
        [Required] public string Unidad { get; set; }
        [Required] public decimal Factor { get; set; }
        [Required] public decimal Costo { get; set; }
        [Required] public decimal Precio { get; set; }
        [Required] public decimal Cantidad { get; set; }
        [Required] public decimal Ejercido { get; set; }
        /// <summary>
        /// This back-reference is written as the header's sys_pk. It must point at a saved
        /// document, or at the header being saved with detail.
        /// </summary>
        [Required] public docf_Documento IDocumento { get; set; }
    }

    public class docf_Status : Entity
    {
        /// <summary>
        /// Statuses are looked up by this ID rather than by sys_pk. For example, the status query
        /// filters on ID = 103.
        /// </summary>
        [Required] public int ID { get; set; }
        [Required] public string Descripcion { get; set; }
    }

    public class docf_Tipo : Entity
    {
        [Required] public int ID { get; set; }
        [Required] public string Descripcion { get; set; }
        [Required] public bool Rel_Cliente { get; set; }
        [Required] public bool Rel_Proveedor { get; set; }
        [Required] public bool Incl_DProductos { get; set; }
        [Required] public bool Incl_Exis_Almacen { get; set; }
        [Required] public bool Incl_CostoUltimo { get; set; }
        [Required] public bool Incl_PrecioVenta { get; set; }
        [Required] public bool Incl_ExistGlobal { get; set; }
        [Required] public bool Rel_Cardex { get; set; }
        [Required] public bool Rel_Compra { get; set; }
        [Required] public bool Rel_Venta { get; set; }
        [Required] public bool Rel_Poliza { get; set; }
        [Required] public bool Incl_Limite_Dias_EstadoFinal { get; set; }
        [Required] public bool Incl_Campo1 { get; set; }
        [Required] public bool Incl_Campo2 { get; set; }
        [Required] public bool Incl_Campo3 { get; set; }
        [Required] public bool Omitir_Asunto { get; set; }
        [Required] public bool Omitir_Notas { get; set; }
        /// <summary>
        /// Activo is the only flag without [Required]. A bool is never null, so this makes no
        /// difference to validation.
        /// </summary>
        public bool Activo { get; set; }
        [Required] public Divisa IDivisa_Predeterminada { get; set; }
    }

    public class docf_HistorialStatus : Entity
    {
        [Required] public docf_Documento IDocumento { get; set; }
        public docf_Status IStatusanterior { get; set; }
        public docf_Status IStatusnuevo { get; set; }
        public TUser IUsuarioanterior { get; set; }
        public TUser IUsuarionuevo { get; set; }
        public string Notas { get; set; }
        public TUser Usuario { get; set; }
    }

    /// <summary>
    /// Cambio de status permitido.
    /// </summary>
    public class docf_CambioEstado : Entity
    {
        /// <summary>
        /// Each row is one allowed transition, from the IActual status to the INuevo status.
        /// </summary>
        [Required] public docf_Status IActual { get; set; }
        [Required] public docf_Status INuevo { get; set; }
    }

    public class docf_tipomovimiento : Entity
    {
        public int ID { get; set; }
        public string Descripcion { get; set; }
    }

    public class docf_tipo_tipomov : Entity
    {
        public docf_Tipo ITipo { get; set; }
        public docf_tipomovimiento ITipo_Mov { get; set; }
    }

    /// <summary>
    /// Classes without properties become tables with only the Sys_PK column when Struct.CreateTable
    /// creates them.
    /// </summary>
    public class docf_Permiso : Entity { }

    public class docf_BlockXGrupoUsuarios : Entity { }

    public class docf_BlockXTipo : Entity { }

    public class docf_bitcompra : Entity { }

    // Tablas del programa anfitrión (stubs/host.sql), con los campos que lee el módulo.

    public class TUser : Entity { }

    public class Almacen : Entity
    {
        public string Descripcion { get; set; }
    }

    public class Divisa : Entity
    {
        public decimal TCambio { get; set; }
    }

    public class Producto : Entity
    {
        public Divisa IDivisa { get; set; }
    }

    public class BlockDocumentos : Entity
    {
        /// <summary>
        /// A NULL FUltimo loads as 0, because a missing value for a value type becomes its default.
        /// </summary>
        public int FUltimo { get; set; }
    }

    public class FoliosDocumentos : Entity
    {
        public BlockDocumentos Block { get; set; }
        public int Folio { get; set; }
        /// <summary>
        /// Struct stores a DateTime as TEXT, and loading converts the text back with
        /// Convert.ChangeType under the invariant culture.
        /// </summary>
        public DateTime Fecha { get; set; }
        public bool Cancelado { get; set; }
    }
}
