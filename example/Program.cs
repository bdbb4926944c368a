// Ejemplo: hace el papel del programa anfitrión. Crea una base SQLite nueva con stubs/host.sql y
// unas filas propias, abre un Access, se lo entrega a cMain y corre sus trabajos.
using blFlujoDocumentos;
using Microsoft.Data.Sqlite;
using sGApps;
using talnoza.Applications.acFlujoDocumentos.Data;
using talnoza.Data.DataAccess;

// Each run gets its own folder under the temp path, named with a GUID in "N" format (32 hex
// digits, no hyphens), so the database file always starts out empty.
string carpeta = Path.Combine(Path.GetTempPath(), "blFlujoDocumentos_ejemplo_" + Guid.NewGuid().ToString("N"));
Directory.CreateDirectory(carpeta);
string conexion = "Data Source=" + Path.Combine(carpeta, "anfitrion.db");

using (var c = new SqliteConnection(conexion))
{
    c.Open();
    var cmd = c.CreateCommand();
    // The host.sql schema comes from the output folder and is followed by the seed rows. These are
    // one user, one warehouse, one currency with exchange rate 1, an active block for document 70
    // series A with FUltimo 0, and two products. Only product 1 meets the below-minimum condition
    // of the named queries: its stock of 2 is under its minimum of 10, and its ExistDiferencia is
    // 25 - 2 = 23. Product 2 has 50 against a minimum of 5.
    cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "host.sql")) +
        "INSERT INTO TUser DEFAULT VALUES;" +
        "INSERT INTO Almacen (Descripcion) VALUES ('Almacen central');" +
        "INSERT INTO Divisa (Codigo, TCambio) VALUES ('MXN', 1);" +
        "INSERT INTO BlockDocumentos (Serie, Documento, Activo, FUltimo) VALUES ('A', 70, 1, 0);" +
        "INSERT INTO Producto (IDivisa, IClase, Unidad, CostoUltimo, Precio1) VALUES (1, 1, 'PZA', 12.5, 20), (1, 1, 'KG', 30, 45);" +
        "INSERT INTO ExistenciaAlmacen (IProducto, IAlmacen, Existencia, ExistMin, ExistMax) VALUES (1, 1, 2, 10, 25), (2, 1, 50, 5, NULL);";
    // A single ExecuteNonQuery runs the whole multi-statement text. This setup connection is
    // disposed before the Access below opens its own connection on the same file.
    cmd.ExecuteNonQuery();
}
Console.WriteLine("Base de datos: " + conexion);

var motor = new cMain();
motor.createDriver(new Access(conexion));
Console.WriteLine("createDriver: obDriver " + (motor.obDriver != null ? "creado" : "null") + "; error: '" + motor.lastErrorDescription + "'");
Console.WriteLine("createSchema: " + motor.createSchema() + "; error: '" + motor.lastErrorDescription + "'");

// The manager grants only "DocF.Requisicion". Its CheckItem answers false for any other id, such
// as "DocF.Cancelar" on the next lines.
motor.setCOMobjects(new UsuariosManager("DocF.Requisicion"));
Console.WriteLine("validarPermiso(DocF.Requisicion): " + motor.validarPermiso("DocF.Requisicion") + "; error: '" + motor.lastErrorDescription + "'");
Console.WriteLine("validarPermiso(DocF.Cancelar): " + motor.validarPermiso("DocF.Cancelar") + "; error: '" + motor.lastErrorDescription + "'");

// Requisición de los productos debajo del mínimo en el almacén.
var manipulacion = motor.obDriver.Manipulation;
// GetEntityObject creates the class with this exact name in the namespace of Almacen. A name that
// matches no class throws instead of returning null.
var usuario = (TUser)motor.obDriver.GetEntityObject("TUser");
var almacen = (Almacen)motor.obDriver.GetEntityObject("Almacen");
var divisa = (Divisa)motor.obDriver.GetEntityObject("Divisa");
var tipo = (docf_Tipo)motor.obDriver.GetEntityObject("docf_Tipo");
// Each load fills the entity from the row with Sys_PK 1. It returns false and leaves the defaults
// in place when no row matches. Referenced entities come back holding only their sys_pk.
manipulacion.load(usuario, 1);
manipulacion.load(almacen, 1);
manipulacion.load(divisa, 1);
// This overload places the text as-is after WHERE, so the docf_Tipo is chosen by its ID column and
// not by Sys_PK.
manipulacion.load(tipo, "ID = 2");
docf_Documento requisicion = motor.documento_atm_prodDebajoDelMinimo(usuario, usuario, almacen, motor.nuevoFolio(70, "A"),
    divisa, tipo, 101, 1);
Console.WriteLine("documento_atm_prodDebajoDelMinimo: " + (requisicion == null ? "null" : "documento " + requisicion.sys_pk +
    ", folio " + requisicion.IFolio.Folio) + "; error: '" + motor.lastErrorDescription + "'");
if (requisicion != null)
    foreach (docf_DDocumento linea in requisicion.Detalle)
        Console.WriteLine("  producto " + linea.IProducto.sys_pk + ": " + linea.Cantidad + " " + linea.Unidad +
            ", costo " + linea.Costo + ", existencia " + linea.Exist_Almacen);
Console.WriteLine("ultimoFolio(70, A): " + motor.ultimoFolio(70, "A"));
