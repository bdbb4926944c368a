-- STAND-IN: tablas del programa anfitrión que el módulo lee y que createSchema nombra pero no crea,
-- en su forma más sencilla. El anfitrión (el ejemplo, las pruebas) las crea antes de llamar a la
-- biblioteca.
CREATE TABLE IF NOT EXISTS TUser (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT);
CREATE TABLE IF NOT EXISTS Almacen (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT, Descripcion TEXT);
CREATE TABLE IF NOT EXISTS Divisa (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT, Codigo TEXT, TCambio NUMERIC);
CREATE TABLE IF NOT EXISTS Producto (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT, IDivisa INTEGER, IClase INTEGER,
    Unidad TEXT, CostoUltimo NUMERIC, Precio1 NUMERIC);
CREATE TABLE IF NOT EXISTS BlockDocumentos (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT, Serie TEXT, Documento INTEGER,
    Activo INTEGER, FUltimo INTEGER);
CREATE TABLE IF NOT EXISTS FoliosDocumentos (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT, Block INTEGER, Folio INTEGER,
    Fecha TEXT, Cancelado INTEGER, UNIQUE (Block, Folio));
CREATE TABLE IF NOT EXISTS ExistenciaAlmacen (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT, IProducto INTEGER, IAlmacen INTEGER,
    Existencia NUMERIC, ExistMin NUMERIC, ExistMax NUMERIC);
-- Cantidad: cantidad del ingrediente por unidad del producto receta.
CREATE TABLE IF NOT EXISTS Receta (Sys_PK INTEGER PRIMARY KEY AUTOINCREMENT, IProducto INTEGER, IIngrediente INTEGER,
    Cantidad NUMERIC);
