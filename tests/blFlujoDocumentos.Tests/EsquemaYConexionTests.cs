/*
 * Tests how cMain is wired to a database and set up: attaching a Driver, creating the current
 * schema or the createSchema2 variant, storing a status and checking permissions. Each test builds
 * its own BaseDatos, so no state carries between tests. The assertions read the database back
 * through BaseDatos (row counts, column lists) rather than trusting the motor's return values
 * alone.
 */
using blFlujoDocumentos;
using sGApps;
using talnoza.Applications.acFlujoDocumentos.Data;
using talnoza.Applications.acFlujoDocumentos.Data.AccessDriver;

namespace blFlujoDocumentos.Tests
{
    public class EsquemaYConexionTests
    {
        [Fact]
        public void CreateDriver_SetDBAccess_Y_DriverNulo()
        {
            // Built without the schema, so the schema is created further down through a second
            // cMain.
            var bd = new BaseDatos(conEsquema: false);
            Driver driver = bd.Motor.obDriver;
            // The driver wraps the same Access object the helper holds, so the motor and the
            // helper's queries see one database.
            Assert.Same(bd.Acceso, driver.Access);

            // A null Access only sets the error text; the assertions show the driver already in
            // place is kept.
            bd.Motor.createDriver(null);
            Assert.Equal("Error al crear objeto driver.", bd.Motor.lastErrorDescription);
            Assert.Same(driver, bd.Motor.obDriver);

            // This second cMain gets a new Driver over the same Access, so the schema it creates
            // is the one bd.Cuenta counts.
            var otro = new cMain();
            otro.setDBAccess(new Driver(bd.Acceso));
            Assert.True(otro.createSchema(), otro.lastErrorDescription);
            Assert.Equal(6, bd.Cuenta("docf_Status"));
        }

        [Fact]
        public void CreateSchema_CreaTablasYDatosIniciales()
        {
            var bd = new BaseDatos();

            // The underscore is escaped because in LIKE a bare "_" matches any one character,
            // which would count tables that only look like docf_ names.
            Assert.Equal(12, bd.Cuenta("sqlite_master", "type = 'table' AND name LIKE 'docf\\_%' ESCAPE '\\'"));
            Assert.Equal(4, bd.Cuenta("docf_tipomovimiento"));
            // All four document types point to the MXN currency row as their default.
            Assert.Equal(4, bd.Cuenta("docf_Tipo", "IDivisa_Predeterminada = (SELECT Sys_PK FROM Divisa WHERE Codigo = 'MXN')"));
            Assert.Equal(6, bd.Cuenta("docf_Status", "ID BETWEEN 101 AND 106"));
            Assert.Equal(5, bd.Cuenta("docf_CambioEstado"));
            Assert.Equal(10, bd.Cuenta("docf_tipo_tipomov"));
            // Of the ten type/movement links, type ID 3 has two with movement type 1.
            Assert.Equal(2, bd.Cuenta("docf_tipo_tipomov", "ITipo = (SELECT Sys_PK FROM docf_Tipo WHERE ID = 3) AND ITipo_Mov = 1"));
        }

        [Fact]
        public void CreateSchema2_CreaTablasOriginalesConSusCampos()
        {
            var bd = new BaseDatos(conEsquema: false);

            // createSchema2 runs on a database with no docf tables yet.
            Assert.True(bd.Motor.createSchema2(), bd.Motor.lastErrorDescription);

            // Space-separated column names in the order the table declares them.
            var esperadas = new Dictionary<string, string>
            {
                ["docf_Tipo"] = "ID Descripcion Rel_Cliente Rel_Proveedor Incl_DProductos Incl_Exis_Almacen Incl_CostoUltimo " +
                    "Incl_PrecioVenta Incl_ExistGlobal Rel_Cardex Rel_Compra Rel_Venta Rel_Poliza Incl_Limite_Dias_EstadoFinal " +
                    "Incl_Campo1 Incl_Campo2 Incl_Campo3 Omitir_Asunto Omitir_Notas IDivisa_Predeterminada",
                ["docf_Status"] = "ID Descripcion ITipo",
                ["docf_CambioEstado"] = "IActual INuevo",
                ["docf_Permiso"] = "IUserGroup IStatus",
                ["docf_BlockXGrupoUsuarios"] = "IGrupo ITipo IBlock",
                ["docf_BlockXTipo"] = "ITipo IBlock",
                ["docf_Documento"] = "IStatus IUsuario ITipo Notas Asunto IDivisa TCambio ICliente IProveedor IAlmacen " +
                    "IAlmacen_Destino ICardex ICompra IVenta IPoliza Limite_Dias_EstadoFinal Campo1 Campo2 Campo3 IFolio IDestinatario",
                ["docf_DDocumento"] = "IProducto Exist_Almacen Exist_Global Unidad Factor Costo Precio Cantidad Ejercido IDocumento",
                ["docf_HistorialStatus"] = "IDocumento IStatus IUsuario Notas",
                ["docf_HistorialStatusEnvio"] = "IDocumento IRemitente IDestinatario IStatus"
            };
            // Sys_PK is put first and the string is split, so each table must match name for name
            // and in order.
            foreach (var tabla in esperadas)
                Assert.Equal(("Sys_PK " + tabla.Value).Split(' '), bd.Columnas(tabla.Key));
            // El esquema original no tiene tipos de movimiento: los datos iniciales se detienen ahí.
            Assert.Equal(0, bd.Cuenta("docf_Tipo"));
        }

        [Fact]
        public void Insertarstatus_GuardaElStatus()
        {
            var bd = new BaseDatos();

            docf_Status status = bd.Motor.insertarstatus("En revision", 200);

            Assert.True(status.sys_pk > 0);
            // Key, ID and description must all match on one row.
            Assert.Equal(1, bd.Cuenta("docf_Status", "Sys_PK = " + status.sys_pk + " AND ID = 200 AND Descripcion = 'En revision'"));
        }

        [Fact]
        public void ValidarPermiso_SegunElAdministradorDeUsuarios()
        {
            // No user-manager object is set, so validarPermiso returns false and leaves an error
            // text.
            var motor = new cMain();

            Assert.False(motor.validarPermiso("DocF.Requisicion"));
            Assert.NotEqual("", motor.lastErrorDescription);

            // The manager is built with one permission name; only that name passes, and a refusal
            // leaves no error text.
            motor.setCOMobjects(new UsuariosManager("DocF.Requisicion"));
            Assert.True(motor.validarPermiso("DocF.Requisicion"));
            Assert.False(motor.validarPermiso("DocF.Cancelar"));
            Assert.Equal("", motor.lastErrorDescription);
        }
    }
}
