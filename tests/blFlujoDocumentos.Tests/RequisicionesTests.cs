/*
 * Tests the two requisition builders. documento_atm_prodDebajoDelMinimo turns products below
 * minimum stock into a document. generarRequisicionIngredientes expands the recipes on an existing
 * document into their ingredients. Each takes a new folio from block 70 series A and saves the
 * document, its lines, the folio and the block together. The later steps check that a failed save
 * leaves no folio, document or block change behind.
 */
using talnoza.Applications.acFlujoDocumentos.Data;

namespace blFlujoDocumentos.Tests
{
    public class RequisicionesTests
    {
        // Divisas: 1 USD (20), 2 MXN (1). Almacenes: 1 Central, 2 Norte.
        // Productos 1-3 para el mínimo: el 1 con máximo, el 2 en USD sin máximo, el 3 arriba del mínimo.
        // Recetas: 4 (clase 2) lleva 0.5 de la subreceta 5 (clase 5), 2 del 6 (USD) y 1 del 7; la 5 lleva 3 del 7.
        private const string Productos =
            "INSERT INTO Producto (IDivisa, IClase, Unidad, CostoUltimo, Precio1) VALUES " +
            "(2, 1, 'PZA', 4, 6), (1, 1, 'KG', 10, 15), (2, 1, 'PZA', 1, 2), " +
            "(2, 2, 'PZA', 0, 0), (2, 5, 'KG', 0, 0), (1, 1, 'KG', 2, 3), (2, 1, 'LT', 5, 7);" +
            "INSERT INTO ExistenciaAlmacen (IProducto, IAlmacen, Existencia, ExistMin, ExistMax) VALUES " +
            "(1, 1, 2, 5, 10), (2, 1, 1, 4, NULL), (3, 1, 20, 5, 30), (1, 2, 3, 1, 5), (6, 1, 7, 0, NULL), (7, 2, 9, 0, NULL);" +
            "INSERT INTO Receta (IProducto, IIngrediente, Cantidad) VALUES (4, 5, 0.5), (4, 6, 2), (4, 7, 1), (5, 7, 3);";

        /// <summary>
        /// Each row comes back as "IProducto Cantidad Costo Precio Exist_Almacen Exist_Global", to
        /// be compared with the expected strings.
        /// </summary>
        private const string Lineas =
            "SELECT IProducto, Cantidad, Costo, Precio, Exist_Almacen, Exist_Global FROM docf_DDocumento WHERE IDocumento = ";

        /// <summary>
        /// Uses users 1 and 2, a fresh unsaved folio, currency 2 (MXN), type 2 and status ID 101;
        /// the tests pass 1 for the per-warehouse case and 0 for the global one.
        /// </summary>
        private static docf_Documento DebajoDelMinimo(BaseDatos bd, Almacen almacen, int cantidadConfigurada)
        {
            return bd.Motor.documento_atm_prodDebajoDelMinimo(bd.Cargar<TUser>(1), bd.Cargar<TUser>(2), almacen,
                bd.Motor.nuevoFolio(70, "A"), bd.Cargar<Divisa>(2), bd.Cargar<docf_Tipo>(2), 101, cantidadConfigurada);
        }

        [Fact]
        public void ProdDebajoDelMinimo_PorAlmacen()
        {
            var bd = new BaseDatos(filasExtra: Productos);

            docf_Documento doc = DebajoDelMinimo(bd, bd.Cargar<Almacen>(1), 1);

            Assert.NotNull(doc);
            Assert.Equal(1, bd.Cuenta("docf_Documento", "Sys_PK = " + doc.sys_pk + " AND IAlmacen = 1 AND IDivisa = 2 AND TCambio = 1" +
                " AND IStatus = (SELECT Sys_PK FROM docf_Status WHERE ID = 101) AND IFolio = " + doc.IFolio.sys_pk));
            Assert.Equal(1, bd.Cuenta("FoliosDocumentos", "Folio = 6 AND Sys_PK = " + doc.IFolio.sys_pk));
            Assert.Equal(6L, bd.Valor("SELECT FUltimo FROM BlockDocumentos"));
            // Product 1 in Central: stock 2 and maximum 10 give 8, with global stock 5 (2 + 3).
            // Product 2 has no maximum and gets 4, its minimum; its USD cost 10 and price 15
            // appear times 20 as 200 and 300. Product 3 is above its minimum and is left out.
            Assert.Equal(new[] { "1 8 4 6 2 5", "2 4 200 300 1 1" }, bd.Filas(Lineas + doc.sys_pk + " ORDER BY IProducto"));

            // In Norte, product 1 has 3 against a minimum of 1, so nothing is below the minimum.
            Assert.Null(DebajoDelMinimo(bd, bd.Cargar<Almacen>(2), 1));
            Assert.Equal("No se encontraron productos debajo del mínimo en el almacén: Norte", bd.Motor.lastErrorDescription);

            Assert.Null(DebajoDelMinimo(bd, null, 1));
            Assert.Equal("No se han indicado los parámetros(objetos) correctos.", bd.Motor.lastErrorDescription);

            // Si el commit falla, la transacción se deshace y la siguiente requisición se guarda.
            bd.Motor.createDriver(new talnoza.Data.DataAccess.Access(bd.Conexion + ";Default Timeout=1"));
            using (bd.Leyendo())
                Assert.Null(DebajoDelMinimo(bd, bd.Cargar<Almacen>(1), 1));
            Assert.Equal(7, DebajoDelMinimo(bd, bd.Cargar<Almacen>(1), 1)?.IFolio.Folio);

            // Si el documento no se guarda, el folio y el block vuelven atrás con la transacción.
            bd.Ejecutar("DROP TABLE docf_DDocumento");
            // Saving the lines fails, so folio 8 and the block change are undone: 2 documents, 2
            // folios and FUltimo 7 remain.
            Assert.Null(DebajoDelMinimo(bd, bd.Cargar<Almacen>(1), 1));
            Assert.StartsWith("Error al guardar documento.", bd.Motor.lastErrorDescription);
            Assert.Equal(2, bd.Cuenta("docf_Documento"));
            Assert.Equal(2, bd.Cuenta("FoliosDocumentos"));
            Assert.Equal(7L, bd.Valor("SELECT FUltimo FROM BlockDocumentos"));
        }

        [Fact]
        public void ProdDebajoDelMinimo_Global()
        {
            var bd = new BaseDatos(filasExtra: Productos);

            docf_Documento doc = DebajoDelMinimo(bd, bd.Cargar<Almacen>(2), 0);

            Assert.NotNull(doc);
            // Global mode gives product 1 a quantity of 10, and its warehouse stock shows 5, the
            // sum of both warehouses; product 2 is listed even though Norte holds none of it.
            Assert.Equal(new[] { "1 10 4 6 5 5", "2 4 200 300 1 1" }, bd.Filas(Lineas + doc.sys_pk + " ORDER BY IProducto"));
        }

        [Fact]
        public void GenerarRequisicionIngredientes_ExpandeYJuntaLasRecetas()
        {
            var bd = new BaseDatos(filasExtra: Productos);
            // Source document 1 asks for 4 of product 1 (no recipe) and 4 of recipe 4.
            bd.Ejecutar("INSERT INTO docf_Documento (IStatus, IUsuario, ITipo, IDivisa, TCambio, IFolio, IAlmacen_Destino) VALUES (1, 1, 3, 2, 1, 0, 1);" +
                "INSERT INTO docf_DDocumento (IProducto, Unidad, Cantidad, IDocumento) VALUES (1, 'PZA', 4, 1), (4, 'PZA', 4, 1);");

            docf_Documento req = bd.Motor.generarRequisicionIngredientes(1, 2, "A", 1, 0);

            Assert.NotNull(req);
            Assert.Equal(1, bd.Cuenta("docf_Documento", "Sys_PK = " + req.sys_pk + " AND IAlmacen = 1 AND IAlmacen_Destino = 1 AND ITipo = 2" +
                " AND IStatus = (SELECT Sys_PK FROM docf_Status WHERE ID = 103)" +
                " AND IFolio = (SELECT Sys_PK FROM FoliosDocumentos WHERE Block = 1 AND Folio = 6)"));
            // Recipe 4 times 4: subrecipe 5 at 0.5 gives 2 units, which need 6 of product 7, plus
            // 4 of 7 directly, 10 in all; product 6 at 2 each gives 8, at USD cost 2 and price 3
            // times 20. Products 4 and 5 are not listed. Product 7 shows 0 in Central and 9
            // overall.
            Assert.Equal(new[] { "1 4 4 6 2 5", "6 8 40 60 7 7", "7 10 5 7 0 9" }, bd.Filas(Lineas + req.sys_pk + " ORDER BY IProducto"));

            // Same timeout check as above: the failed call's folio 7 goes to the next requisition.
            bd.Motor.createDriver(new talnoza.Data.DataAccess.Access(bd.Conexion + ";Default Timeout=1"));
            using (bd.Leyendo())
                Assert.Null(bd.Motor.generarRequisicionIngredientes(1, 2, "A", 1, 0));
            Assert.Equal(7, bd.Motor.generarRequisicionIngredientes(1, 2, "A", 1, 0)?.IFolio.Folio);

            // A document of 0 and an empty series both give the same message.
            Assert.Null(bd.Motor.generarRequisicionIngredientes(0, 2, "A", 1, 0));
            Assert.Equal("No se han indicado los parámetros correctos", bd.Motor.lastErrorDescription);
            Assert.Null(bd.Motor.generarRequisicionIngredientes(1, 2, "", 1, 0));
            Assert.Equal("No se han indicado los parámetros correctos", bd.Motor.lastErrorDescription);
        }
    }
}
