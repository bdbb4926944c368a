/*
 * Tests folio numbering for block 70 series A and the status history. nuevoFolio only proposes a
 * folio (sys_pk stays 0); fijarFolio stores it and moves the block's FUltimo, so the two are
 * called in that order. The block starts with last folio 5, so the first proposal is 6. Rows are
 * also inserted straight into FoliosDocumentos to force taken numbers.
 */
using talnoza.Applications.acFlujoDocumentos.Data;

namespace blFlujoDocumentos.Tests
{
    public class FoliosYHistorialTests
    {
        [Fact]
        public void NuevoFolio_SiguienteElegidoRepetidoYSinBlock()
        {
            var bd = new BaseDatos();

            // FUltimo is 5, so 6 is proposed; nothing is stored yet, hence sys_pk 0.
            FoliosDocumentos folio = bd.Motor.nuevoFolio(70, "A");
            Assert.Equal(6, folio.Folio);
            Assert.Equal(1, folio.Block.sys_pk);
            Assert.Equal(0, folio.sys_pk);
            Assert.False(folio.Cancelado);
            Assert.True((DateTime.Now - folio.Fecha).Duration() < TimeSpan.FromMinutes(1));

            // The third argument asks for a given number; once 9 is stored, asking for 9 again
            // returns null.
            FoliosDocumentos elegido = bd.Motor.nuevoFolio(70, "A", 9);
            Assert.Equal(9, elegido.Folio);
            Assert.True(bd.Motor.fijarFolio(elegido));
            Assert.Null(bd.Motor.nuevoFolio(70, "A", 9));
            Assert.Equal("El folio 9 ya existe.", bd.Motor.lastErrorDescription);

            // Series B has no block, so no folio is built.
            Assert.Null(bd.Motor.nuevoFolio(70, "B"));
            Assert.StartsWith("No se pudo cargar el block de documentos: 70 de la serie B", bd.Motor.lastErrorDescription);
        }

        [Fact]
        public void UltimoFolio_SigueAlFolioFijado()
        {
            var bd = new BaseDatos();

            // nuevoFolio alone leaves FUltimo at 5; only fijarFolio moves it to 6.
            Assert.Equal(5, bd.Motor.ultimoFolio(70, "A"));
            Assert.True(bd.Motor.fijarFolio(bd.Motor.nuevoFolio(70, "A")));
            Assert.Equal(6, bd.Motor.ultimoFolio(70, "A"));
        }

        [Fact]
        public void FijarFolio_GuardaSubeSiEstaTomadoYSeDetiene()
        {
            var bd = new BaseDatos();

            Assert.True(bd.Motor.fijarFolio(bd.Motor.nuevoFolio(70, "A")));
            Assert.Equal(1, bd.Cuenta("FoliosDocumentos", "Block = 1 AND Folio = 6"));
            Assert.Equal(6L, bd.Valor("SELECT FUltimo FROM BlockDocumentos"));

            // Un folio tomado sube al siguiente libre, y el block lo sigue.
            FoliosDocumentos repetido = bd.Motor.nuevoFolio(70, "A", 3);
            // With 3 and 4 taken, fijarFolio tries 3, then 4, stores 5 and writes 5 back into the
            // object; FUltimo stays at 6, above the stored 5.
            bd.Ejecutar("INSERT INTO FoliosDocumentos (Block, Folio) VALUES (1, 3), (1, 4)");
            Assert.True(bd.Motor.fijarFolio(repetido));
            Assert.Equal(5, repetido.Folio);
            Assert.Equal(1, bd.Cuenta("FoliosDocumentos", "Folio = 5 AND Sys_PK = " + repetido.sys_pk));
            Assert.Equal(6L, bd.Valor("SELECT FUltimo FROM BlockDocumentos"));

            // Sin incrementar, un folio tomado no se guarda.
            FoliosDocumentos sinIncrementar = bd.Motor.nuevoFolio(70, "A");
            // 6 was stored at the start of this test, so fijarFolio returns false and the object
            // keeps sys_pk 0.
            sinIncrementar.Folio = 6;
            Assert.False(bd.Motor.fijarFolio(sinIncrementar, false, true));
            Assert.Equal(0, sinIncrementar.sys_pk);

            // Los intentos llegan hasta el folio inicial + 5.
            bd.Ejecutar("INSERT INTO FoliosDocumentos (Block, Folio) VALUES (1, 10), (1, 11), (1, 12), (1, 13), (1, 14), (1, 15)");
            FoliosDocumentos agotado = bd.Motor.nuevoFolio(70, "A");
            agotado.Folio = 10;
            // Starting at 10, the tries 10 through 15 are all taken, so nothing is stored: the
            // table keeps 6, 3, 4, 5 and the six inserted rows, 10 in all.
            Assert.False(bd.Motor.fijarFolio(agotado));
            Assert.Equal(0, agotado.sys_pk);
            Assert.Equal(10, bd.Cuenta("FoliosDocumentos"));

            bd.Ejecutar("DELETE FROM FoliosDocumentos WHERE Folio = 15");
            // Folio is set back to 10 so the search starts from the same place; freeing 15, the
            // last allowed try, lets it be stored and FUltimo becomes 15.
            agotado.Folio = 10;
            Assert.True(bd.Motor.fijarFolio(agotado));
            Assert.Equal(15, agotado.Folio);
            Assert.Equal(15L, bd.Valor("SELECT FUltimo FROM BlockDocumentos"));
        }

        [Fact]
        public void GuardarHistorialStatus_GuardaUnRegistroOExplicaElError()
        {
            var bd = new BaseDatos();
            // The document gets Sys_PK 1, with status 1 and user 1 as its starting values.
            bd.Ejecutar("INSERT INTO docf_Documento (IStatus, IUsuario, ITipo, IDivisa, TCambio, IFolio) VALUES (1, 1, 1, 2, 1, 1)");
            var usuario = bd.Cargar<TUser>(2);

            // Arguments, as the row check shows: document 1, new status 2, new user 2, notes,
            // previous user 1, previous status 1; Usuario comes from the loaded user 2.
            Assert.True(bd.Motor.guardarHistorialStatus(1, 2, 2, "Autorizado", 1, 1, usuario), bd.Motor.lastErrorDescription);
            Assert.Equal(1, bd.Cuenta("docf_HistorialStatus", "IDocumento = 1 AND IStatusnuevo = 2 AND IUsuarionuevo = 2 AND " +
                "IUsuarioanterior = 1 AND IStatusanterior = 1 AND Usuario = 2 AND Notas = 'Autorizado'"));

            // A new user of 0 is rejected before anything is written.
            Assert.False(bd.Motor.guardarHistorialStatus(1, 2, 0, "", 1, 1, usuario));
            Assert.Equal("Error al guardar historial de cambio de status: Los parámetros no tienen datos correctos", bd.Motor.lastErrorDescription);

            // Previous status 99 does not exist; the count of 1 shows neither failed call stored a
            // row.
            Assert.False(bd.Motor.guardarHistorialStatus(1, 2, 2, "", 1, 99, usuario));
            Assert.Equal("Error al guardar historial de cambio de status: Error al obtener datos del status anterior.", bd.Motor.lastErrorDescription);
            Assert.Equal(1, bd.Cuenta("docf_HistorialStatus"));
        }
    }
}
