using System;
using System.Collections.Generic;

namespace talnoza.Applications.acFlujoDocumentos.Data.AccessDriver
{
    /// <summary>
    /// Consultas y comandos nombrados del módulo, sobre las tablas del anfitrión.
    /// Los valores llegan sólo como @parámetros.
    /// </summary>
    internal static class ConsultasNombradas
    {
        internal static readonly Dictionary<string, string> Consultas = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            // Sube el último folio del block hasta el folio recién guardado.
            ["cmdDocFlujo_UpdateBlockDocumentos_bl"] =
                "UPDATE BlockDocumentos SET FUltimo = @FolioF WHERE Sys_PK = @BlockPK AND (FUltimo IS NULL OR FUltimo < @Folio)",

            // Productos debajo del mínimo en el almacén @pA. ExistDiferencia es el máximo menos la
            // existencia; es negativa cuando no hay máximo, y entonces se pide el mínimo.
            ["qryDocFlujo_ExistenciasDebajoMinimoXAlmacen_bl"] =
                "SELECT e.IProducto AS producto_sys_pk, e.Existencia AS existencia, " +
                "(SELECT SUM(g.Existencia) FROM ExistenciaAlmacen g WHERE g.IProducto = e.IProducto) AS existenciaglobal, " +
                "p.Unidad AS unidad, p.CostoUltimo AS costoultimo, p.Precio1 AS precio1, e.ExistMin AS Existmin, " +
                "CASE WHEN e.ExistMax > 0 THEN e.ExistMax - e.Existencia ELSE -1 END AS ExistDiferencia " +
                "FROM ExistenciaAlmacen e INNER JOIN Producto p ON p.Sys_PK = e.IProducto " +
                "WHERE e.IAlmacen = @pA AND e.Existencia < e.ExistMin",

            // Lo mismo sobre todos los almacenes juntos.
            ["qryDocFlujo_ExistenciasDebajoMinimo_bl"] =
                "SELECT e.IProducto AS producto_sys_pk, SUM(e.Existencia) AS existencia, SUM(e.Existencia) AS existenciaglobal, " +
                "p.Unidad AS unidad, p.CostoUltimo AS costoultimo, p.Precio1 AS precio1, SUM(e.ExistMin) AS Existmin, " +
                "CASE WHEN SUM(e.ExistMax) > 0 THEN SUM(e.ExistMax) - SUM(e.Existencia) ELSE -1 END AS ExistDiferencia " +
                "FROM ExistenciaAlmacen e INNER JOIN Producto p ON p.Sys_PK = e.IProducto " +
                "GROUP BY e.IProducto, p.Unidad, p.CostoUltimo, p.Precio1 " +
                "HAVING SUM(e.Existencia) < SUM(e.ExistMin)",

            // Status inicial de una requisición de ingredientes: Pedido (ID 103).
            ["qryDocFlujo_CargarStatus"] =
                "SELECT Sys_PK FROM docf_Status WHERE ID = 103",

            // Líneas del documento de producción @pDocumento, con la existencia en su almacén destino.
            ["qryDocFlujo_NvaRequisicionDeIngredientesAPartirDeRecetas_bl"] =
                "SELECT p.Sys_PK AS sys_pk, p.IClase AS IClase, d.Unidad AS unidad, d.Cantidad AS cantidad, " +
                "(SELECT e.Existencia FROM ExistenciaAlmacen e WHERE e.IProducto = p.Sys_PK AND e.IAlmacen = doc.IAlmacen_Destino) AS existenciaAlmacen, " +
                "(SELECT SUM(e.Existencia) FROM ExistenciaAlmacen e WHERE e.IProducto = p.Sys_PK) AS existenciaGlobal, " +
                "p.CostoUltimo AS costoultimo, p.Precio1 AS precio1 " +
                "FROM docf_DDocumento d INNER JOIN docf_Documento doc ON doc.Sys_PK = d.IDocumento " +
                "INNER JOIN Producto p ON p.Sys_PK = d.IProducto " +
                "WHERE d.IDocumento = @pDocumento",

            // Ingredientes de la receta @PKProducto, con la cantidad por unidad de la receta.
            ["qryDocFlujo_IngredientesDeRecetas"] =
                "SELECT p.Sys_PK AS sys_pk, p.IClase AS IClase, r.Cantidad AS cantidadNecesaria, p.Unidad AS unidad, " +
                "(SELECT SUM(e.Existencia) FROM ExistenciaAlmacen e WHERE e.IProducto = p.Sys_PK) AS existenciaGlobal, " +
                "p.CostoUltimo AS costoultimo, p.Precio1 AS precio1 " +
                "FROM Receta r INNER JOIN Producto p ON p.Sys_PK = r.IIngrediente " +
                "WHERE r.IProducto = @PKProducto",

            ["qryDocFlujo_ExistenciaProducto"] =
                "SELECT Existencia AS existenciaAlmacen FROM ExistenciaAlmacen WHERE IProducto = @PKProducto AND IAlmacen = @PKAlmacen"
        };
    }
}
