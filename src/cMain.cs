/*
 * Runs the business logic of a document-flow module. One cMain instance holds a data-access
 * driver, its data definition, a user-manager object and the last error text, and every operation
 * goes through the driver's GetEntityObject, Manipulation, Query and Struct members. setDBAccess
 * or createDriver must run first, and setCOMobjects must run before validarPermiso. The two
 * requisition builders fill a docf_Documento with lines from stored queries, then reserve the
 * folio through fijarFolio and save the document in one transaction. createSchema creates the
 * tables and seeds catalogs through insertardatosiniciales. Most failures return null or false and
 * store text in lastErrorDescription instead of throwing.
 */
using talnoza.Applications.acFlujoDocumentos.Data;
using talnoza.Applications.acFlujoDocumentos.Data.AccessDriver;
using talnoza.Data.DataAccess;
using talnoza.Data.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlTypes;

namespace blFlujoDocumentos
{
    /// <summary>
    /// One instance carries all state, so every method shares the driver, the definition and
    /// lastErrorDescription. Methods that clear the error text on entry erase whatever the previous
    /// call left in it. If a method runs before setDBAccess or createDriver, oDriver is null: some
    /// methods catch the resulting exception, and those whose first driver call sits outside a try
    /// let it reach the caller.
    /// </summary>
    public class cMain
    {
        /// <summary>
        /// Documento number that generarRequisicionIngredientes hands to nuevoFolio, so it decides
        /// which active BlockDocumentos row supplies that requisition's folios. It is public and
        /// mutable, so changing it switches the block for every later requisition built by this
        /// instance.
        /// </summary>
        public int cDocumento_IDDoc = 70;

        /// <summary>
        /// Definición de datos de la base de datos.
        /// <para>Se obtiene al establecer el driver con setDBAccess</para>
        /// </summary>
        private Definition definicion = null;

        /// <summary>
        /// Driver de acceso a la base de datos.
        /// <para>Establecer el driver con setDBAccess</para>
        /// </summary>
        private Driver oDriver = null;

        /// <summary>
        /// Última descripción de error
        /// </summary>
        public string lastErrorDescription = "";

        /// <summary>
        /// Lista de usuarios
        /// </summary>
        private object UM = null;

        /// <summary>
        /// Asignar driver de la base de datos.
        /// </summary>
        /// <param name="odriver"></param>
        public void setDBAccess(Driver odriver)
        {
            // Reuses a driver built elsewhere. The definition is read from that driver's Access,
            // so createSchema and createSchema2 act on the same database the driver writes to. A
            // null odriver throws NullReferenceException here, and nothing catches it.
            this.oDriver = odriver;
            this.definicion = this.oDriver.Access.getDataDefinition();
        }

        /// <summary>
        /// Indicar al motor de negocio los objetos establecidos.
        /// </summary>
        /// <param name="oUserMan"> Objeto COM sGApps.UsuariosManager</param>
        public void setCOMobjects(object oUserMan)
        {
            // The object is stored without any type check. Its shape is first tested when
            // validarPermiso calls CheckItem through dynamic binding, so a wrong object only shows
            // up there, as a caught exception and a false result.
            this.clearLastErrDescription();
            this.UM = oUserMan;
        }

        /// <summary>
        /// Crear Objeto Driver de Acceso a Datos para el Modulo de Flujo de Documentos
        /// </summary>
        /// <param name="acc">Acceso a base de datos abierto</param>
        public void createDriver(Access acc)
        {
            // Gives the same result as setDBAccess but builds the driver from an open Access. If
            // getDataDefinition throws, oDriver already refers to the new driver while definicion
            // keeps its earlier value.
            try
            {
                this.oDriver = new Driver(acc);
                this.definicion = this.oDriver.Access.getDataDefinition();
            }
            catch
            {
                // The exception is swallowed and the method returns nothing, so callers learn of
                // the failure only through lastErrorDescription or a later null-driver error.
                this.setLastErrDescription("Error al crear objeto driver.");
            }
        }

        /// <summary>
        /// Obtener el objeto Driver instanciado actualmente.
        /// </summary>
        public Driver obDriver
        {
            get
            {
                return this.oDriver;
            }
        }

        /// <summary>
        /// Asks the user-manager object whether permission item stIDPermiso is granted and returns
        /// CheckItem's result converted to bool. Any failure raises a run-time exception that is
        /// caught and turned into false, with its message in lastErrorDescription. This covers no
        /// object being set, no matching CheckItem member and a result that cannot convert to bool.
        /// A false return therefore does not by itself tell a denial from an error; an empty
        /// lastErrorDescription marks a real denial.
        /// </summary>
        public bool validarPermiso(String stIDPermiso)
        {
            this.clearLastErrDescription();
            try
            {
                // Both flags start true and go by ref, so CheckItem may overwrite them, but their
                // values are not read after the call. sReasons goes by value, so any reason text
                // is not returned to this method.
                System.Boolean bAllowView = true;
                System.Boolean bAllowEdit = true;
                String sReasons = "";
                // The cast to dynamic moves the member lookup to run time. With UM still null, the
                // binder throws, and the exception lands in the catch below.
                return ((dynamic)UM).CheckItem(stIDPermiso, ref bAllowView, ref bAllowEdit, sReasons);
            }
            catch (Exception e)
            {
                this.setLastErrDescription(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Limpiar la descripción del último error
        /// </summary>
        private void clearLastErrDescription()
        {
            lastErrorDescription = "";
        }

        /// <summary>
        /// Guardar la descripción del último error
        /// </summary>
        /// <param name="er">Descripción del error</param>
        public void setLastErrDescription(string er)
        {
            lastErrorDescription = er;
        }

        /// <summary>
        /// Writes one docf_HistorialStatus row that records a document's move from a previous
        /// status and user to new ones, together with notes and the acting usuario entity. It
        /// returns true when the save succeeds. Otherwise it returns false, with
        /// lastErrorDescription prefixed by a fixed text. lastErrorDescription is not cleared on
        /// entry, so after a true return it may still hold an older error.
        /// </summary>
        public bool guardarHistorialStatus(int inpkDocumento, int inpkStatus, int inpkUsuario, string stNotas,
            int pkusuarioanterior, int pkstatusanterior, TUser usuario)
        {
            docf_HistorialStatus oHistorial;
            docf_Documento oDocumento = null;
            docf_Status oStatus = null;
            TUser oUsuario = null;

            try
            {
                // All five keys must be positive. Zero or a negative value in any of them throws
                // into the catch with the wrong-parameters message. The usuario entity is not
                // checked here and is stored as given.
                if (inpkDocumento > 0 && inpkStatus > 0 && inpkUsuario > 0 &&
                    pkusuarioanterior > 0 && pkstatusanterior > 0)
                {
                    // The document, the new status and the new user are loaded by primary key
                    // through the int overload of load. Only the two loads further down, for the
                    // previous status and the previous user, are tested for a false result.
                    oHistorial = (docf_HistorialStatus)this.oDriver.GetEntityObject("docf_HistorialStatus");

                    oDocumento = (docf_Documento)this.oDriver.GetEntityObject("docf_Documento");
                    this.oDriver.Manipulation.load(oDocumento, inpkDocumento);

                    oStatus = (docf_Status)this.oDriver.GetEntityObject("docf_Status");
                    this.oDriver.Manipulation.load(oStatus, inpkStatus);

                    oUsuario = (TUser)this.oDriver.GetEntityObject("TUser");
                    this.oDriver.Manipulation.load(oUsuario, inpkUsuario);

                    // The previous and new statuses are separate docf_Status instances.
                    // IStatusanterior gets a fresh entity loaded from pkstatusanterior, while
                    // IStatusnuevo reuses oStatus. The two users follow the same pattern.
                    oHistorial.IDocumento = oDocumento;
                    oHistorial.IStatusanterior = (docf_Status)this.oDriver.GetEntityObject("docf_Status");
                    bool resultado = this.oDriver.Manipulation.load(oHistorial.IStatusanterior, pkstatusanterior);
                    if (!resultado)
                        throw new Exception("Error al obtener datos del status anterior.");

                    oHistorial.IStatusnuevo = oStatus;

                    oHistorial.IUsuarioanterior = (TUser)this.oDriver.GetEntityObject("TUser");
                    resultado = this.oDriver.Manipulation.load(oHistorial.IUsuarioanterior, pkusuarioanterior);
                    if (!resultado)
                        throw new Exception("Error al obtener datos del usuario anterior.");

                    oHistorial.IUsuarionuevo = oUsuario;
                    oHistorial.Notas = stNotas;
                    // Usuario is the TUser entity passed in, kept apart from IUsuarionuevo, which
                    // was loaded from inpkUsuario. If the save that follows returns false, the
                    // driver's LastException is rethrown as text, so the stored error carries that
                    // whole exception string after the prefix.
                    oHistorial.Usuario = usuario;

                    // insert
                    if (this.oDriver.Manipulation.save(oHistorial))
                        return true;
                    else
                        throw new Exception(this.oDriver.Access.LastException.Exception.ToString());
                }
                else
                    throw new Exception("Los parámetros no tienen datos correctos");
            }
            catch (Exception e)
            {
                // Every failure path above, including the parameter check and the two load checks,
                // arrives here as an exception and is reported with this prefix.
                this.setLastErrDescription("Error al guardar historial de cambio de status: " + e.Message);
                return false;
            }
            finally
            {
                oDocumento = null;
                oStatus = null;
                oUsuario = null;
                oHistorial = null;
            }
        }

        // ============================= METODOS DE FUNCIONALIDAD BL ============================================

        /// <summary>
        /// Obtener un objeto documento para la requisición de artículos en un almacén
        /// Sólo funciona para requisiciones internas
        /// </summary>
        /// <param name="remitente">El que hace el pedido</param>
        /// <param name="destinatario">El que suple o realiza el pedido</param>
        /// <param name="almacen">El almacén del que se extraerán los artículos</param>
        /// <returns>Objeto de tipo docf_Documento</returns>
        public docf_Documento documento_atm_prodDebajoDelMinimo(TUser remitente, TUser destinatario, Almacen almacen, 
                                                                FoliosDocumentos folio, Divisa divisa, docf_Tipo tipo, 
                                                                int inIDStatus, int cantidad_configurada)
        {
            // Builds and saves a requisition for the products that are below their minimum stock,
            // returning the saved document or null. All six entity arguments must be non-null.
            // inIDStatus is matched against the status's ID column, not its primary key. When
            // cantidad_configurada equals 1, the search is limited to the given warehouse; any
            // other value searches without a warehouse filter.
            this.clearLastErrDescription();

            if (remitente != null && destinatario != null && almacen != null && folio != null && divisa != null && tipo != null)
            {
                // This first driver call sits outside the try, so a missing driver throws to the
                // caller instead of producing null plus an error message.
                docf_Documento oDoc = (docf_Documento)this.oDriver.GetEntityObject("docf_Documento");
                docf_DDocumento oDDoc = null;

                Parameters parameters = new Parameters();
                bool transaccionIniciada = false;

                try
                {
                    String qryDoc;

                    // Only the per-warehouse query receives a parameter, pA, set to the
                    // warehouse's sys_pk. The other query runs with an empty Parameters object.
                    if (cantidad_configurada == 1)
                    {
                        parameters.add("pA", almacen.sys_pk);
                        qryDoc = "qryDocFlujo_ExistenciasDebajoMinimoXAlmacen_bl";
                    }
                    else
                        qryDoc = "qryDocFlujo_ExistenciasDebajoMinimo_bl";

                    DataSet tablaResul = this.oDriver.Query.dataset(qryDoc, parameters);

                    // A null DataSet means the driver could not run the query. An empty first
                    // table also returns null, but with a "nothing below minimum" message that
                    // names the warehouse when the search was per warehouse.
                    if (tablaResul == null)
                    {
                        this.setLastErrDescription("No se ha pudo ejecutar la consulta a la base de datos.");
                        return null;
                    }

                    if (tablaResul.Tables[0].Rows.Count < 1)
                    {
                        if (cantidad_configurada == 1)
                        {
                            this.setLastErrDescription("No se encontraron productos debajo del mínimo en el almacén: " + almacen.Descripcion);
                        }
                        else
                        { this.setLastErrDescription("No se encontraron productos debajo del mínimo."); }
                         
                        return null;
                    }

                    docf_Status oStatus = (docf_Status)this.oDriver.GetEntityObject("docf_Status");

                    // The status is loaded through a filter string, so the value must match
                    // docf_Status.ID rather than sys_pk. For example, 101 is the ID that
                    // insertardatosiniciales gives to Nuevo.
                    bool resultado = this.oDriver.Manipulation.load(oStatus, "ID=" + inIDStatus);

                    if (!resultado)
                    {
                        this.setLastErrDescription("Error al cargar el Status");
                        return null;
                    }

                    // remitente becomes the issuing user and destinatario the recipient. The
                    // document's TCambio is copied from the chosen currency now, and every line
                    // price below is converted into that rate.
                    oDoc.IStatus = oStatus;
                    oDoc.IUsuario = remitente;
                    oDoc.IDestinatario = destinatario;                    
                    oDoc.ITipo = tipo;
                    oDoc.IDivisa = divisa;
                    oDoc.TCambio = divisa.TCambio;
                    oDoc.IFolio = folio;
                    oDoc.IAlmacen = almacen;

                    foreach (DataRow detalle in tablaResul.Tables[0].Rows)
                    {
                        // Fresh Divisa and Producto entities for each row keep one line's loaded
                        // values from leaking into the next. NewItem supplies the line object, and
                        // the add call at the end of the loop appends it to Detalle.
                        Divisa mdivisaProducto = (Divisa)this.oDriver.GetEntityObject("Divisa");
                        Producto oProducto = (Producto)this.oDriver.GetEntityObject("Producto");
                        oDDoc = oDoc.Detalle.NewItem();
                        
                        // If a product or its currency cannot be loaded, the whole document is
                        // abandoned. Null is returned before any transaction starts, so nothing
                        // has been written.
                        resultado = this.oDriver.Manipulation.load(oProducto, Convert.ToInt32(detalle["producto_sys_pk"]));
                        if (!resultado)
                        {       
                            this.setLastErrDescription("No se encontro el producto");
                            return null;
                        }
                        oDDoc.IProducto = oProducto;                                                
                        resultado = this.oDriver.Manipulation.load(mdivisaProducto, oProducto.IDivisa.sys_pk);
                        if (!resultado) 
                        {                                        
                            this.setLastErrDescription("No existe esa divisa");
                            return null;
                        }
                        // Factor is fixed at 1, so Cantidad is read in the unit string copied from
                        // the row. Ejercido starts at 0 because nothing has been fulfilled yet on
                        // a new request.
                        oDDoc.Exist_Almacen = Convert.ToDecimal(detalle["existencia"]);
                        oDDoc.Exist_Global = Convert.ToDecimal(detalle["existenciaglobal"]);
                        oDDoc.Unidad = detalle["unidad"].ToString();
                        oDDoc.Factor = 1;
                        // Converts from the product's currency into the document's: value ×
                        // product TCambio ÷ document TCambio. For example, costoultimo 10 with
                        // product TCambio 20 and document TCambio 1 gives Costo 200; with document
                        // TCambio 20 it stays 10. A document TCambio of 0 throws
                        // DivideByZeroException, which ends in the catch.
                        oDDoc.Costo = Convert.ToDecimal(detalle["costoultimo"]) * mdivisaProducto.TCambio / divisa.TCambio;
                        oDDoc.Precio = Convert.ToDecimal(detalle["precio1"]) * mdivisaProducto.TCambio / divisa.TCambio;
                        
                        // Sets the quantity to order. When ExistDiferencia is negative, the
                        // minimum Existmin is ordered instead; otherwise ExistDiferencia itself is
                        // ordered. For example, ExistDiferencia 4 orders 4, and ExistDiferencia -2
                        // with Existmin 10 orders 10.
                        if (Convert.ToDecimal(detalle["ExistDiferencia"]) < 0)
                        {
                            oDDoc.Cantidad = Convert.ToDecimal(detalle["Existmin"]);
                        }
                        else
                        {
                            oDDoc.Cantidad = Convert.ToDecimal(detalle["ExistDiferencia"]);
                        }
                        oDDoc.Ejercido = 0;
                        oDDoc.IDocumento = oDoc;
                        oDoc.Detalle.add(oDDoc);
                        oDDoc = null;
                    }

                    tablaResul = null;

                    // Required-field validation runs before any database write, so a failure here
                    // leaves nothing to roll back.
                    if (oDoc.validateRequiredFields())
                    {
                        //Insercion en base de datos valida
                        this.oDriver.Manipulation.begin();
                        // The flag is set right after begin, so the catch rolls back any exception
                        // raised between begin and commit and only then.
                        transaccionIniciada = true;
                        // fijarFolio runs inside this transaction (boWithTrans is false) and may
                        // advance folio.Folio when a save collides, so the document keeps the
                        // number that was actually reserved. The folio row, the block update and
                        // the document commit or roll back together.
                        if (!this.fijarFolio(folio, true, false))
                        {
                            this.oDriver.Manipulation.rollback();
                            oDoc = null;
                            return null;
                        }

                        // A failed document save also rolls back the folio save and the block
                        // update made by fijarFolio within this same transaction.
                        if (!this.oDriver.Manipulation.save(oDoc))
                        {
                            this.setLastErrDescription("Error al guardar documento. " );
                            this.oDriver.Manipulation.rollback();
                            oDoc = null;
                            return null;
                        }

                        // The returned object is the instance just saved, with the lines built in
                        // the loop.
                        this.oDriver.Manipulation.commit();
                        return oDoc;
                    }
                    else
                    {
                        this.setLastErrDescription("No se pudieron obtener o asignar los valores de campos requeridos.");
                        oDoc = null;
                        return null;
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including a missing column or DBNull in a converted field,
                    // ends here. A transaction begun above is rolled back.
                    if (transaccionIniciada)
                        this.oDriver.Manipulation.rollback();
                    oDoc = null;
                    this.setLastErrDescription(e.Message);
                    return null;
                }
            }
            else
            {
                // A null among any of the six entities ends here without touching the database.
                this.setLastErrDescription("No se han indicado los parámetros(objetos) correctos.");
                return null;
            }
        }

        /// <summary>
        /// Obtener un objeto de tipo cFoliosDocumentos, para poder ser utilizado en
        /// un documento nuevo
        /// </summary>
        /// <param name="inDocumento">ID del tipo de documento (se obtiene en la tabla docf_tipo)</param>
        /// <param name="stSerie">Serie para obtener un folio</param>
        /// <returns>Una entidad tipo cFoliosDocumentos o NULL</returns>
        public FoliosDocumentos nuevoFolio(int inDocumento, string stSerie)
        {
            // Passing 0 as the folio makes the three-argument overload take the next number after
            // the block's FUltimo.
            return nuevoFolio(inDocumento, stSerie, 0);
        }

        /// <summary>
        /// Prepares a FoliosDocumentos for a new document but does not save it; fijarFolio saves it
        /// later. Returns null with lastErrorDescription set when no active block exists for the
        /// series and document, or when a requested folio is already used. There is no try block,
        /// so driver exceptions reach the caller.
        /// </summary>
        public FoliosDocumentos nuevoFolio(int inDocumento, string stSerie, int inFolio)
        {
            this.clearLastErrDescription();

            FoliosDocumentos oFolios = (FoliosDocumentos)this.oDriver.GetEntityObject("FoliosDocumentos");
            BlockDocumentos oBlockDoc = (BlockDocumentos)this.oDriver.GetEntityObject("BlockDocumentos");

            // The series goes into the filter string with single quotes doubled and null treated
            // as empty. Activo <>0 restricts the lookup to active blocks.
            if (this.oDriver.Manipulation.load(oBlockDoc,
                      "Serie = '" + (stSerie ?? "").Replace("'", "''") + "' AND Documento = " + inDocumento + " AND Activo <>0"))
            {
                oFolios.Block = oBlockDoc;

                // An explicit folio is accepted only if folioCorrecto finds no FoliosDocumentos
                // row already using it in this block. With no folio given, the number is FUltimo +
                // 1, so FUltimo 41 yields 42. That automatic number is not checked here;
                // fijarFolio handles a collision when it saves.
                if (inFolio > 0)
                {
                    //Confirmar que el folio que se ingreso, no se haya utilizado
                    if (this.folioCorrecto(oFolios.Block.sys_pk, inFolio))
                        oFolios.Folio = inFolio;
                    else
                    {
                        this.setLastErrDescription("El folio " + inFolio + " ya existe.");
                        oFolios = null;
                        return null;
                    }
                }
                else
                    oFolios.Folio = oFolios.Block.FUltimo + 1;

                // Fecha records the local time at which the folio is prepared, not the time it is
                // later saved.
                oFolios.Fecha = DateTime.Now;
                oFolios.Cancelado = false;

                return oFolios;
            }
            // The message concatenates the raw stSerie, so a null series shows as empty text.
            this.setLastErrDescription("No se pudo cargar el block de documentos: " +
                    inDocumento + " de la serie " + stSerie + ". Asegúrese de que el block se encuentra activo.");
            oFolios = null;
            return null;
        }

        /// <summary>
        /// Genera una Requisicion  de Ingredientes a partir de las recetas
        /// </summary>
        /// <param name="inpkDocumento">ID del documento de tipo Centro de Produccion </param>
        /// <param name="inpktipo">Clave del tipo para la requisicion de ingredientes </param>
        /// <param name="stSerie"> Valor String con una serie</param>
        /// <param name="inpkusuario">Pk del usuario ejecutor en la creacion de la requisicion</param>
        /// <param name="NumFolio"> El folio que debera de poseer el documento</param>
        /// <returns>Documento de requisicion de ingredientes</returns>
        public docf_Documento generarRequisicionIngredientes(int inpkDocumento, int inpktipo, string stSerie, int inpkusuario, int NumFolio)
        {
            // Declared before the try so the catch can tell whether a transaction is open and
            // needs a rollback.
            bool transaccionIniciada = false;
            try
            {
                // A null stSerie throws on Length and ends in the catch with the generic message.
                // NumFolio is not validated here: 0 or less lets nuevoFolio pick the next number,
                // and a positive value must be free.
                if (!(inpkDocumento >= 1 && inpktipo >= 1 && inpkusuario >= 1 && stSerie.Length != 0))
                {
                    this.setLastErrDescription("No se han indicado los parámetros correctos");
                    return null;
                }
                // instancia tabla Documento
                docf_Documento oDocumento = (docf_Documento)this.oDriver.GetEntityObject("docf_Documento");
                // carga documento tipo centro de producción
                bool resultado = this.oDriver.Manipulation.load(oDocumento, inpkDocumento);
                if (!resultado)
                {
                    this.setLastErrDescription("No se pudo obtener el documento");
                    return null;
                }
                // creo un documento nuevo
                docf_Documento inDoc = (docf_Documento)this.oDriver.GetEntityObject("docf_Documento");
                // The new requisition inherits the source document's currency and exchange rate,
                // so all its line prices are expressed in the source's currency.
                inDoc.IDivisa = oDocumento.IDivisa;
                inDoc.TCambio = oDocumento.TCambio;
                // Instancia Tipo de documento
                docf_Tipo oTipo = (docf_Tipo)this.oDriver.GetEntityObject("docf_Tipo");
                // carga tipo de la requisicion
                resultado = this.oDriver.Manipulation.load(oTipo, inpktipo);
                // inpktipo is used as a primary key here, through the int overload of load, unlike
                // the ID-column filters used for statuses and seeded types.
                if (!resultado)
                {
                    this.setLastErrDescription("No es posible obtener el tipo del documento");
                    return null;
                }
                inDoc.ITipo = oTipo;
                // Instancia Usuario ejecutor
                TUser oUserE = (TUser)this.oDriver.GetEntityObject("TUser");
                resultado = this.oDriver.Manipulation.load(oUserE, inpkusuario);
                if (!resultado)
                {
                    this.setLastErrDescription("No existe el usuario");
                    return null;
                }

                // The executing user is both the sender and the recipient of the requisition.
                inDoc.IUsuario = oUserE;
                inDoc.IDestinatario = oUserE;
                // asigna nuevo folio para documento reque ingred
                FoliosDocumentos ofolio = this.nuevoFolio(this.cDocumento_IDDoc, stSerie, NumFolio);
                if (ofolio == null)
                    return null;
                inDoc.IFolio = ofolio;
                // Both warehouse fields take the source document's destination warehouse.
                // IngredientesDeLaReceta later reads it through IAlmacen to query stock.
                inDoc.IAlmacen = oDocumento.IAlmacen_Destino;
                inDoc.IAlmacen_Destino = oDocumento.IAlmacen_Destino;
                // AsiGNACION DE STATUS, el inicial en este caso es PEDIDO

                // Instancia Parametros
                Parameters parameters = new Parameters();
                // The status query receives inpktipo as pStatusActual, and only the first row's
                // Sys_PK is used. An empty result makes Rows[0] throw, which the catch reports
                // with the generic message. The other Parameters object stays empty until the
                // recipe query.
                Parameters parameterQuery = new Parameters();
                // Pasa instancia Tipo y agrega el tipo actual
                parameterQuery.add("pStatusActual", inpktipo);
                // consulta status actual desde tipo actual
                DataSet tablaResul = this.oDriver.Query.dataset("qryDocFlujo_CargarStatus", parameterQuery);
                // Instancia Status
                docf_Status ostatus = (docf_Status)this.oDriver.GetEntityObject("docf_Status");
                // carga status y asigna a documento PEDIDO 
                resultado = this.oDriver.Manipulation.load(ostatus, Convert.ToInt32(tablaResul.Tables[0].Rows[0]["Sys_PK"]));
                if (!resultado)
                {
                    this.setLastErrDescription("El status no es correcto");
                    return null;
                }
                inDoc.IStatus = ostatus;
                tablaResul = null;
                parameterQuery = null;
                // The recipe query is keyed by the source document's sys_pk. It returns one row
                // per item, and the row's IClase decides whether that row is expanded through
                // IngredientesDeLaReceta.
                parameters.add("pDocumento", oDocumento.sys_pk);
                DataSet tablaResul2 = this.oDriver.Query.dataset("qryDocFlujo_NvaRequisicionDeIngredientesAPartirDeRecetas_bl", parameters);
                // One Divisa entity is shared across all rows and is also passed into
                // IngredientesDeLaReceta, which reloads it. Each use reloads it just before
                // reading TCambio, so no line is priced with another product's rate.
                Divisa mdivisaProducto = (Divisa)this.oDriver.GetEntityObject("Divisa");
                foreach (DataRow detalle in tablaResul2.Tables[0].Rows)
                {
                    // Rows with IClase 2 or 5 are expanded into their ingredients, and any other
                    // class becomes a line directly. Direct lines are appended without looking for
                    // an existing line for the same product, whereas the expansion merges into
                    // existing lines.
                    if (!(Convert.ToInt32(detalle["IClase"]) == 2 || Convert.ToInt32(detalle["IClase"]) == 5))
                    {
                        Producto oProducto = (Producto)this.oDriver.GetEntityObject("Producto");
                        docf_DDocumento dddoc = inDoc.Detalle.NewItem();
                        // carga producto
                        resultado = this.oDriver.Manipulation.load(oProducto, Convert.ToInt32(detalle["sys_pk"]));
                        if (!resultado)
                        {
                            this.setLastErrDescription("No existe ese producto");
                            return null;
                        }
                        dddoc.IProducto = oProducto;
                        dddoc.Factor = 1;
                        dddoc.Unidad = detalle["unidad"].ToString();
                        dddoc.Cantidad = Convert.ToDecimal(detalle["cantidad"]);
                        dddoc.Ejercido = 0;
                        //Obtengo existencias
                        if (detalle["existenciaAlmacen"] == System.DBNull.Value)
                            dddoc.Exist_Almacen = 0;
                        else
                            dddoc.Exist_Almacen = Convert.ToDecimal(detalle["existenciaAlmacen"]);

                        // A DBNull stock value counts as 0 for both warehouse and global stock.
                        // The other converted columns have no such guard and throw on DBNull.
                        if (detalle["existenciaGlobal"] == System.DBNull.Value)
                            dddoc.Exist_Global = 0;
                        else
                            dddoc.Exist_Global = Convert.ToDecimal(detalle["existenciaGlobal"]);
                        // carga divisa
                        resultado = this.oDriver.Manipulation.load(mdivisaProducto, oProducto.IDivisa.sys_pk);
                        if (!resultado)
                        {
                            this.setLastErrDescription("Error en la nueva divisa");
                            return null;
                        }
                        // Uses the same conversion as the below-minimum builder: value × product
                        // TCambio ÷ requisition TCambio. For example, costoultimo 5 with product
                        // TCambio 18 and requisition TCambio 1 gives 90.
                        dddoc.Costo = Convert.ToDecimal(detalle["costoultimo"]) * mdivisaProducto.TCambio / inDoc.TCambio;
                        dddoc.Precio = Convert.ToDecimal(detalle["precio1"]) * mdivisaProducto.TCambio / inDoc.TCambio;

                        dddoc.IDocumento = inDoc;
                        inDoc.Detalle.add(dddoc);
                        dddoc = null;
                    }
                    else
                    {
                        // The row's quantity becomes cantidadAProducir. The call adds or merges
                        // ingredient lines into inDoc and returns it, or returns null after
                        // setting its own error text; null ends this method before any write.
                        inDoc = IngredientesDeLaReceta(Convert.ToInt32(detalle["sys_pk"]), inDoc, mdivisaProducto, Convert.ToDecimal(detalle["cantidad"]));
                        if (inDoc == null)
                        {
                            return null;
                        }
                    }
                }

                tablaResul2 = null;

                // Validation, folio reservation and saving follow the same order as in
                // documento_atm_prodDebajoDelMinimo: begin, fijarFolio without its own
                // transaction, save, commit, with a rollback after either failure.
                if (inDoc.validateRequiredFields())
                {
                    //Insercion en base de datos valida
                    this.oDriver.Manipulation.begin();
                    transaccionIniciada = true;
                    if (!this.fijarFolio(ofolio, true, false))
                    {
                        this.oDriver.Manipulation.rollback();
                        inDoc = null;
                        return null;
                    }

                    if (!this.oDriver.Manipulation.save(inDoc))
                    {
                        this.setLastErrDescription("Error al guardar documento");
                        this.oDriver.Manipulation.rollback();
                        inDoc = null;
                        return null;
                    }

                    this.oDriver.Manipulation.commit();
                    return inDoc;
                }
                else
                {
                    this.setLastErrDescription("No se pudieron obtener o asignar los valores de campos requeridos.");
                    inDoc = null;
                    return null;
                }
            }
            catch (Exception e)
            {
                if (transaccionIniciada)
                    this.oDriver.Manipulation.rollback();
                // Whatever failed, the stored text is this fixed sentence; the exception's own
                // message is not kept.
                this.setLastErrDescription("No se pudieron obtener o asignar los valores de campos requeridos."); return null;
            }
        }


        /// <summary>
        /// Obtiene ingredientes de una receta
        /// </summary>
        /// <param name="pkProductoReceta"> LLave Primaria de la  receta </param>
        /// <param name="doc">Documento en el que se agregaran estos ingredientes de receta </param>
        /// <param name="div"> Divisa de los ingredientes pertenecientes a la receta </param>
        /// <param name="cantidadAProducir"> La cantidad a producir, esta nos servira para saber cuanto de producto necesitara el ingrediente de la receta</param>
        /// <returns> Un documento con  los consumos de recetas </returns>
        private docf_Documento IngredientesDeLaReceta(int pkProductoReceta, docf_Documento doc, Divisa div, decimal cantidadAProducir)
        {
            // Adds the ingredients of product pkProductoReceta to doc, scaled by
            // cantidadAProducir, and returns the same doc, or null on failure. Nested recipes
            // (IClase 2 or 5) recurse with the quantity multiplied down, so the whole recipe tree
            // is walked depth first. An ingredient already in doc is merged into the existing line
            // by raising its Cantidad, rather than being added as a second line.
            try
            {
                Parameters parameters = new Parameters();
                parameters.add("PKProducto", pkProductoReceta);
                DataSet tablaProductosEnReceta = this.oDriver.Query.dataset("qryDocFlujo_IngredientesDeRecetas", parameters);
                docf_DDocumento dddoc = null;
                // Set by the merge search and reset after each merged row, so every ingredient row
                // starts its search with existe false.
                bool existe = false;
                foreach (DataRow detalle in tablaProductosEnReceta.Tables[0].Rows)
                {
                    // A nested recipe's quantity is its need per unit times the units being
                    // produced. For example, making 3 of a recipe that needs 2 of a sub-recipe
                    // recurses with 6; an ingredient needing 0.5 per sub-recipe unit then
                    // contributes 3.
                    if (Convert.ToInt32(detalle["IClase"]) == 2 || Convert.ToInt32(detalle["IClase"]) == 5)
                    {
                        doc = IngredientesDeLaReceta(Convert.ToInt32(detalle["sys_pk"]), doc, div, Convert.ToDecimal(detalle["cantidadNecesaria"]) * cantidadAProducir);
                    }
                    else
                    {
                        // Every line whose product matches gets the amount added, scaled by that
                        // line's own Factor, so if two lines hold the same product, both grow.
                        foreach (docf_DDocumento detalled in doc.Detalle)
                        {
                            if (detalled.IProducto.sys_pk == Convert.ToInt32(detalle["sys_pk"]))
                            {
                                existe = true;
                                // Example: a line at Cantidad 4 with Factor 1, an ingredient
                                // needing 0.25 and cantidadAProducir 8 gives 4 + 0.25 × 8 × 1 = 6.
                                detalled.Cantidad = detalled.Cantidad + ((Convert.ToDecimal(detalle["cantidadNecesaria"]) * cantidadAProducir) * detalled.Factor);
                            }
                        }
                        if (!existe)
                        {
                            Producto oProducto = (Producto)this.oDriver.GetEntityObject("Producto");
                            dddoc = doc.Detalle.NewItem();
                            // carga producto
                            bool resultado = this.oDriver.Manipulation.load(oProducto, Convert.ToInt32(detalle["sys_pk"]));
                            if (!resultado)
                            {
                                this.setLastErrDescription("No existe ese producto");
                                return null;
                            }
                            dddoc.IProducto = oProducto;
                            dddoc.Factor = 1;
                            dddoc.Unidad = detalle["unidad"].ToString();
                            // New lines use Factor 1, so Cantidad is simply need × quantity: 0.25
                            // × 8 gives 2.
                            dddoc.Cantidad = (Convert.ToDecimal(detalle["cantidadNecesaria"]) * cantidadAProducir) * dddoc.Factor;
                            dddoc.Ejercido = 0;
                            Parameters pExistencias = new Parameters();

                            pExistencias.add("PKProducto", Convert.ToInt32(detalle["sys_pk"]));
                            // Warehouse stock comes from a separate query keyed by product and
                            // doc.IAlmacen. A null IAlmacen throws and ends in the catch, and a
                            // query that returns no rows counts as 0.
                            pExistencias.add("PKAlmacen", doc.IAlmacen.sys_pk); //% Funcion de obtencion de existencias
                            DataSet existenciaProducto = this.oDriver.Query.dataset("qryDocFlujo_ExistenciaProducto",pExistencias);
                            if(existenciaProducto.Tables[0].Rows.Count >=1)
                               dddoc.Exist_Almacen =  Convert.ToDecimal(existenciaProducto.Tables[0].Rows[0]["existenciaAlmacen"]);
                            else
                                dddoc.Exist_Almacen = 0;
                            // Global stock comes from the recipe row itself, with DBNull counted
                            // as 0.
                            if (detalle["existenciaGlobal"] == System.DBNull.Value)
                                dddoc.Exist_Global = 0;
                            else
                                dddoc.Exist_Global = Convert.ToDecimal(detalle["existenciaGlobal"]);
                            // carga divisa
                            resultado = this.oDriver.Manipulation.load(div, oProducto.IDivisa.sys_pk);
                            // div is the caller's Divisa entity, reloaded here for each new line,
                            // so after the call it holds the currency of the last ingredient
                            // added.
                            if (!resultado)
                            {
                                this.setLastErrDescription("Error en la nueva divisa");
                                return null;
                            }
                            // Prices are converted into doc's currency the same way as direct
                            // lines: value × ingredient TCambio ÷ doc.TCambio.
                            dddoc.Costo = Convert.ToDecimal(detalle["costoultimo"]) * div.TCambio / doc.TCambio;
                            dddoc.Precio = Convert.ToDecimal(detalle["precio1"]) * div.TCambio / doc.TCambio;


                            dddoc.IDocumento = doc;
                            doc.Detalle.add(dddoc);
                            dddoc = null;
                        }
                        else
                            existe = false;
                    }
                }
                // doc comes back as the same instance; if the recipe query returns no rows, it is
                // unchanged.
                return doc;
            }
            catch (Exception e)
            { this.setLastErrDescription("Error en método ingredientes de la receta." + e.Message); return null; }
        }

        /// <summary>
        /// Retorna verdadero si es correcto el folio, falso si no lo es.
        /// </summary>
        /// <param name="inPKBlock">PK del Block</param>
        /// <param name="inValFolio">Folio a Evaluar</param>
        /// <returns></returns>
        private bool folioCorrecto(int inPKBlock, int inValFolio)
        {
            // Returns true exactly when no FoliosDocumentos row with that Block key and Folio
            // number loads, that is, when the number is still free in the block.
            FoliosDocumentos oFolios = (FoliosDocumentos)this.oDriver.GetEntityObject("FoliosDocumentos");

            if (!this.oDriver.Manipulation.load(oFolios,
                        "Block= " + inPKBlock + " AND Folio = " + inValFolio))
                return true;
            else
            {
                oFolios = null;
                return false;
            }
        }

        /// <summary>
        /// Returns FUltimo of the active block for the series and document; this is the value
        /// nuevoFolio adds one to when no folio is requested.
        /// </summary>
        public int ultimoFolio(int inDocumento, string stSerie)
        {
            BlockDocumentos oBlockDoc = (BlockDocumentos)this.oDriver.GetEntityObject("BlockDocumentos");

            this.oDriver.Manipulation.load(oBlockDoc, "Serie = '" +
                (stSerie ?? "").Replace("'", "''") + "' AND Documento = " + inDocumento + " AND Activo <>0");

            return oBlockDoc.FUltimo;
        }

        /// <summary>
        /// Convenience form that increments on a collision and opens and commits its own
        /// transaction.
        /// </summary>
        public bool fijarFolio(FoliosDocumentos f)
        {
            return fijarFolio(f, true, true);
        }
      
        /// <summary>
        /// Fija un folio ya que no puedan existir 2 documentos con el mismo folio
        /// </summary>
        /// <param name="f">Entidad de tipo cFolioDocumentos</param>
        /// <param name="boIncrementar">Parámetro para incrementar el valor del folio o no.</param>
        /// <param name="boWithTrans">Indica si la función inicia transacción (si es falso, no inicia)</param>
        /// <returns></returns>
        public bool fijarFolio(FoliosDocumentos f, bool boIncrementar, bool boWithTrans)
        {
            // Saves folio f, retrying with the next number after each failed save, and then runs
            // the block update command. It returns false for a null f, for exhausted retries, for
            // a failed save when boIncrementar is false, or for an exception. With boWithTrans
            // false, the caller owns the transaction and must roll back after a false result, as
            // both requisition builders do.
            this.clearLastErrDescription();

            // Trace of the retries: numIntento starts at 1 and is tested after each failed save.
            // With a first folio of 10, the saves try 10, 11, 12, 13, 14 and 15; after the sixth
            // failure f.Folio is 16 and the method gives up.
            int maxIntentos = 5;
            int numIntento = 1;

            try
            {
                // A null folio returns false, and lastErrorDescription stays empty because it was
                // cleared above.
                if (f == null)
                {
                    return false;
                }

                if (boWithTrans)
                    this.oDriver.Manipulation.begin();

                // A failed save is treated as a clash on the folio number. Each retry saves the
                // same entity again with its number raised by one.
                while (!this.oDriver.Manipulation.save(f))
                {
                    if (!boIncrementar)
                    {
                        if (boWithTrans)
                            this.oDriver.Manipulation.rollback();

                        return false;
                    }

                    // Folio is advanced before the limit check, so on giving up f.Folio already
                    // holds the next untried number, not the last one tried.
                    f.Folio = f.Folio + 1;

                    if (numIntento > maxIntentos)
                    {
                        if (boWithTrans)
                            this.oDriver.Manipulation.rollback();

                        return false;
                    }

                    ++numIntento;
                }

                // The block command receives the folio number that was actually saved twice, as
                // Folio and as FolioF, together with BlockPK to identify the block.
                Parameters updateParams = new Parameters();
                updateParams.add("Folio", f.Folio);
                updateParams.add("BlockPK", f.Block.sys_pk);
                updateParams.add("FolioF", f.Folio);

                this.oDriver.Query.execute("cmdDocFlujo_UpdateBlockDocumentos_bl", updateParams);

                if (boWithTrans)
                    this.oDriver.Manipulation.commit();

                return true;
            }
            catch (Exception e)
            {
                // Rolls back only a transaction this method opened. In caller-owned mode, the
                // rollback after an exception is left to the caller.
                if (boWithTrans)
                    this.oDriver.Manipulation.rollback();

                this.setLastErrDescription(e.Message);
                return false;
            }
        }

        //---------------------- CREATE SCHEMA REFORMADO ---------------------------
        public bool createSchema()
        {
            // Creates the module's tables from entity objects in a fixed sequence. It stops at the
            // first CreateTable that returns false and names that table in lastErrorDescription;
            // tables already created stay in place. On success it refreshes the listed existing
            // tables and seeds the initial data.
            this.clearLastErrDescription();

            // These three system-table calls run before the try, so an exception from them reaches
            // the caller instead of being stored.
            this.definicion.create_sys_catalog();
            this.definicion.create_sys_lockinfo();
            this.definicion.create_sys_session();

            try
            {
                // Each entity object is created only to describe its table to Struct.CreateTable
                // and is dropped right after.
                docf_Tipo oTipo = (docf_Tipo)this.oDriver.GetEntityObject("docf_Tipo");
                //Crear Tabla Tipo
                bool create = this.oDriver.Struct.CreateTable(oTipo);
                if (!create)
                {
                    this.setLastErrDescription("Error al crear tabla docf_tipo");
                    return false;
                }
                oTipo = null;

                //Crear Tabla Status
                docf_Status oStatus = (docf_Status)this.oDriver.GetEntityObject("docf_Status");
                create = this.oDriver.Struct.CreateTable(oStatus);
                if (!create)
                {
                    this.setLastErrDescription("Error al crear tabla docf_status");
                    return false;
                }
                oStatus = null;

                //Crear Tabla para controlar los cambios de estado permitidos
                docf_CambioEstado oCambioE = (docf_CambioEstado)this.oDriver.GetEntityObject("docf_CambioEstado");
                create = this.oDriver.Struct.CreateTable(oCambioE);
                if (!create)
                {
                    this.setLastErrDescription("Error al crear tabla docf_CambioEstado");
                    return false;
                }
                oCambioE = null;

                //Crear Tabla para Controlar los permisos
                docf_Permiso oPermiso = (docf_Permiso)this.oDriver.GetEntityObject("docf_Permiso");
                create = this.oDriver.Struct.CreateTable(oPermiso);
                if (!create)
                {
                    this.setLastErrDescription("Error al crear tabla docf_permisos");
                    return false;
                }

                docf_BlockXGrupoUsuarios oBlockXGru = (docf_BlockXGrupoUsuarios)this.oDriver.GetEntityObject("docf_BlockXGrupoUsuarios");
                create = this.oDriver.Struct.CreateTable(oBlockXGru);
                if (!create)
                {
                    this.setLastErrDescription("Error al crear tabla docf_blockxgrupousuarios");
                    return false;
                }
                oBlockXGru = null;

                docf_BlockXTipo oBlock = (docf_BlockXTipo)this.oDriver.GetEntityObject("docf_BlockXTipo");
                create = this.oDriver.Struct.CreateTable(oBlock);
                if (!create)
                {
                    this.setLastErrDescription("Error al crear tabla docf_blockxtipo");
                    return false;
                }
                oBlock = null;

                //Crear Tabla para Controlar los Documentos
                docf_Documento oDoc = (docf_Documento)this.oDriver.GetEntityObject("docf_Documento");
                create = this.oDriver.Struct.CreateTable(oDoc);
                if (!create)
                {
                    this.setLastErrDescription("Error al crear tabla docf_documento");
                    return false;
                }
                oDoc = null;

                docf_DDocumento oDDoc = (docf_DDocumento)this.oDriver.GetEntityObject("docf_DDocumento");
                create = this.oDriver.Struct.CreateTable(oDDoc);
                if (!create)
                {
                    this.setLastErrDescription("Error al crear tabla docf_ddocumento");
                    return false;
                }
                oDDoc = null;

                docf_HistorialStatus oHistorial = (docf_HistorialStatus)this.oDriver.GetEntityObject("docf_HistorialStatus");
                create = this.oDriver.Struct.CreateTable(oHistorial);
                if (!create)
                {
                    this.setLastErrDescription("Error al crear tabla docf_historialstatus");
                    return false;
                }
                oHistorial = null;

                docf_bitcompra oBitcompra = (docf_bitcompra)this.oDriver.GetEntityObject("docf_bitcompra");
                 create = this.oDriver.Struct.CreateTable(oBitcompra);
                 if (!create)
                 {
                     this.setLastErrDescription("Error al crear tabla docf_bitcompra");
                     return false;
                 }
                 oBitcompra = null;


                 docf_tipomovimiento tipoMov = (docf_tipomovimiento)this.oDriver.GetEntityObject("docf_tipomovimiento");
                 create = this.oDriver.Struct.CreateTable(tipoMov);
                 if (!create)
                 {
                     this.setLastErrDescription("Error al crear tabla de tipos de movimientos");
                     return false;
                 }
                 tipoMov = null;

                 docf_tipo_tipomov tipo_tipo_mov = (docf_tipo_tipomov)this.oDriver.GetEntityObject("docf_tipo_tipomov");
                 create = this.oDriver.Struct.CreateTable(tipo_tipo_mov);
                 if (!create)
                 {
                     this.setLastErrDescription("Error al crear tabla relacional a tipos de movimientos.");
                     return false;
                 }
                 tipo_tipo_mov = null;
                 // Creacion de los valores iniciales en las tablas
                 this.definicion.update_table("Almacen");
                 // Brings the listed existing tables up to date before seeding. Several of them,
                 // such as Divisa, TUser and Almacen, are targets of the entity fields declared in
                 // createSchema2.
                 this.definicion.update_table("TUser");
                 this.definicion.update_table("BlockDocumentos");
                 this.definicion.update_table("FoliosDocumentos");
                 this.definicion.update_table("Divisa");
                 this.definicion.update_table("Producto");
                 this.definicion.update_table("Cardex");
                 this.definicion.update_table("CConsumo");
                 this.definicion.update_table("Cliente");
                 this.definicion.update_table("Compra");
                 this.definicion.update_table("DCompra");
                 this.definicion.update_table("CPoliza");
                 this.definicion.update_table("Proveedor");
                 this.definicion.update_table("Venta");
                 this.definicion.update_table("UserGroup");
                 this.definicion.update_table("profile");
                 this.definicion.update_table("sitem");
                 this.definicion.update_table("tuser");
                 this.definicion.update_table("user_usergroup_");
                 this.definicion.update_table("usergroup");
                 // The seeding result is not examined: createSchema returns true once seeding has
                 // run, and a seeding failure shows only in lastErrorDescription.
                 this.insertardatosiniciales();
                 return true;
            }
            catch (Exception e)
            {
                // Unlike most methods, this stores the whole exception text, stack trace included.
                this.lastErrorDescription = e.ToString();
                return false;
            }
        }
        //---------------------- CREATE SCHEMA ORIGINAL ---------------------------
        public bool createSchema2()
        {
            // Builds the schema field by field through the Definition API instead of from entity
            // classes, and also defines docf_HistorialStatusEnvio. The system tables are created
            // at the end here, not first. Field constructors take a name and two flags, plus size
            // arguments for strings and decimals. Entity fields point at another table through
            // entity and keyfield.
            this.clearLastErrDescription();

            try
            {
                //Crear Tabla Tipo
                definicion.createTable("docf_Tipo");
                // One list is reused for every table. Clearing it after each addFields call is
                // what stops one table's fields from being added again to the next table.
                System.Collections.Generic.List<object> Campos = new System.Collections.Generic.List<object>();
                Campos.Add(new intField("ID", true, true));
                Campos.Add(new stringField("Descripcion", true, false, 35));
                Campos.Add(new boolField("Rel_Cliente", true, false));
                Campos.Add(new boolField("Rel_Proveedor", true, false));
                Campos.Add(new boolField("Incl_DProductos", true, false));
                Campos.Add(new boolField("Incl_Exis_Almacen", true, false));
                Campos.Add(new boolField("Incl_CostoUltimo", true, false));
                Campos.Add(new boolField("Incl_PrecioVenta", true, false));
                Campos.Add(new boolField("Incl_ExistGlobal", true, false));
                Campos.Add(new boolField("Rel_Cardex", true, false));
                Campos.Add(new boolField("Rel_Compra", true, false));
                Campos.Add(new boolField("Rel_Venta", true, false));
                Campos.Add(new boolField("Rel_Poliza", true, false));
                Campos.Add(new boolField("Incl_Limite_Dias_EstadoFinal", true, false));
                Campos.Add(new boolField("Incl_Campo1", true, false));
                Campos.Add(new boolField("Incl_Campo2", true, false));
                Campos.Add(new boolField("Incl_Campo3", true, false));
                Campos.Add(new boolField("Omitir_Asunto", true, false));
                Campos.Add(new boolField("Omitir_Notas", true, false));
                // Every reference field in this schema names its target table and that table's
                // Sys_PK column as the key.
                entityField idDivPredeterminada = new entityField("IDivisa_Predeterminada", true, false);
                idDivPredeterminada.entity = "Divisa";
                idDivPredeterminada.keyfield = "Sys_PK";
                Campos.Add(idDivPredeterminada);

                definicion.addFields("docf_Tipo", Campos);
                Campos.Clear();
                idDivPredeterminada = null;

                //Crear Tabla Status
                definicion.createTable("docf_Status");
                Campos.Add(new intField("ID", true, true));
                Campos.Add(new stringField("Descripcion", true, false, 50));
                entityField idTipo = new entityField("ITipo", true, false);
                idTipo.entity = "docf_Tipo";
                idTipo.keyfield = "Sys_PK";
                Campos.Add(idTipo);

                definicion.addFields("docf_Status", Campos);
                Campos.Clear();
                idTipo = null;

                //Crear Tabla para controlar los cambios de estado permitidos
                definicion.createTable("docf_CambioEstado");
                entityField idActual = new entityField("IActual", true, false);
                idActual.entity = "docf_Status";
                idActual.keyfield = "Sys_PK";
                Campos.Add(idActual);

                entityField idNuevo = new entityField("INuevo", true, false);
                idNuevo.entity = "docf_Status";
                idNuevo.keyfield = "Sys_PK";
                Campos.Add(idNuevo);

                definicion.addFields("docf_CambioEstado", Campos);
                Campos.Clear();
                idActual = null;
                idNuevo = null;

                //Crear Tabla para Controlar los permisos
                definicion.createTable("docf_Permiso");
                entityField idUserGroup = new entityField("IUserGroup", true, false);
                idUserGroup.entity = "UserGroup";
                idUserGroup.keyfield = "Sys_PK";
                Campos.Add(idUserGroup);

                entityField idEStatus = new entityField("IStatus", true, false);
                idEStatus.entity = "docf_Status";
                idEStatus.keyfield = "Sys_PK";
                Campos.Add(idEStatus);

                definicion.addFields("docf_Permiso", Campos);
                Campos.Clear();
                idUserGroup = null;
                idEStatus = null;

                definicion.createTable("docf_BlockXGrupoUsuarios");
                entityField idGrupo = new entityField("IGrupo", true, false);
                idGrupo.entity = "UserGroup";
                idGrupo.keyfield = "Sys_PK";
                Campos.Add(idGrupo);

                entityField idETipo = new entityField("ITipo", true, false);
                idETipo.entity = "docf_Tipo";
                idETipo.keyfield = "Sys_PK";
                Campos.Add(idETipo);

                entityField idBlock = new entityField("IBlock", true, false);
                idBlock.entity = "BlockDocumentos";
                idBlock.keyfield = "Sys_PK";
                Campos.Add(idBlock);

                definicion.addFields("docf_BlockXGrupoUsuarios", Campos);
                Campos.Clear();
                idGrupo = null;
                idETipo = null;
                idBlock = null;

                definicion.createTable("docf_BlockXTipo");
                entityField idBETipo = new entityField("ITipo", true, false);
                idBETipo.entity = "docf_Tipo";
                idBETipo.keyfield = "Sys_PK";
                Campos.Add(idBETipo);

                entityField idBEBlock = new entityField("IBlock", true, false);
                idBEBlock.entity = "BlockDocumentos";
                idBEBlock.keyfield = "Sys_PK";
                Campos.Add(idBEBlock);

                definicion.addFields("docf_BlockXTipo", Campos);
                Campos.Clear();
                idBETipo = null;
                idBEBlock = null;

                definicion.createTable("docf_Documento");
                entityField idDocEStatus = new entityField("IStatus", true, false);
                idDocEStatus.entity = "docf_Status";
                idDocEStatus.keyfield = "Sys_PK";
                Campos.Add(idDocEStatus);

                entityField idUsuario = new entityField("IUsuario", true, false);
                idUsuario.entity = "TUser";
                idUsuario.keyfield = "Sys_PK";
                Campos.Add(idUsuario);

                entityField idDocETipo = new entityField("ITipo", true, false);
                idDocETipo.entity = "docf_Tipo";
                idDocETipo.keyfield = "Sys_PK";
                Campos.Add(idDocETipo);

                Campos.Add(new stringField("Notas", false, false, 5000));
                Campos.Add(new stringField("Asunto", false, false, 500));
                entityField divisa = new entityField("IDivisa", true, false);
                divisa.entity = "Divisa";
                divisa.keyfield = "Sys_PK";
                Campos.Add(divisa);
                // Exchange rates, quantities and amounts all use decimal fields with the same 19
                // and 8 arguments.
                Campos.Add(new decimalField("TCambio", true, false, 19, 8));
                entityField cliente = new entityField("ICliente", false, false);
                cliente.entity = "Cliente";
                cliente.keyfield = "Sys_PK";
                Campos.Add(cliente);
                entityField proveedor = new entityField("IProveedor", false, false);
                proveedor.entity = "Proveedor";
                proveedor.keyfield = "Sys_PK";
                Campos.Add(proveedor);
                entityField almacen = new entityField("IAlmacen", false, false);
                almacen.entity = "Almacen";
                almacen.keyfield = "Sys_PK";
                Campos.Add(almacen);
                entityField almacen_destino = new entityField("IAlmacen_Destino", false, false);
                almacen_destino.entity = "Almacen";
                almacen_destino.keyfield = "Sys_PK";
                Campos.Add(almacen_destino);
                entityField cardex = new entityField("ICardex", false, false);
                cardex.entity = "Cardex";
                cardex.keyfield = "Sys_PK";
                Campos.Add(cardex);
                entityField compra = new entityField("ICompra", false, false);
                compra.entity = "Compra";
                compra.keyfield = "Sys_PK";
                Campos.Add(compra);
                entityField venta = new entityField("IVenta", false, false);
                venta.entity = "Venta";
                venta.keyfield = "Sys_PK";
                Campos.Add(venta);
                entityField poliza = new entityField("IPoliza", false, false);
                poliza.entity = "CPoliza";
                poliza.keyfield = "Sys_PK";
                Campos.Add(poliza);
                Campos.Add(new intField("Limite_Dias_EstadoFinal", false, false));
                Campos.Add(new stringField("Campo1", false, false, 500));
                Campos.Add(new stringField("Campo2", false, false, 500));
                Campos.Add(new stringField("Campo3", false, false, 500));
                entityField idFolioDocumento = new entityField("IFolio", true, false);
                idFolioDocumento.entity = "FoliosDocumentos";
                idFolioDocumento.keyfield = "Sys_PK";
                Campos.Add(idFolioDocumento);

                entityField idDestinatario = new entityField("IDestinatario", false, false);
                idDestinatario.entity = "TUser";
                idDestinatario.keyfield = "Sys_PK";
                Campos.Add(idDestinatario);

                definicion.addFields("docf_Documento", Campos);
                Campos.Clear();
                idUsuario = null;
                idDocETipo = null;
                idDocEStatus = null;
                idDestinatario = null;
                idFolioDocumento = null;
                poliza = null;
                venta = null;
                compra = null;
                cardex = null;
                almacen_destino = null;
                almacen = null;
                proveedor = null;
                cliente = null;
                divisa = null;

                // Detail lines point to their header through IDocumento, matching the IDocumento
                // that the requisition builders set on each line.
                definicion.createTable("docf_DDocumento");
                entityField idProducto = new entityField("IProducto", true, false);
                idProducto.entity = "Producto";
                idProducto.keyfield = "Sys_PK";
                Campos.Add(idProducto);

                Campos.Add(new decimalField("Exist_Almacen", true, false, 19, 8));
                Campos.Add(new decimalField("Exist_Global", true, false, 19, 8));
                Campos.Add(new stringField("Unidad", true, false, 10));
                Campos.Add(new decimalField("Factor", true, false, 19, 8));
                Campos.Add(new decimalField("Costo", true, false, 19, 8));
                Campos.Add(new decimalField("Precio", true, false, 19, 8));
                Campos.Add(new decimalField("Cantidad", true, false, 19, 8));
                Campos.Add(new decimalField("Ejercido", true, false, 19, 8));
                entityField idDocXDoc = new entityField("IDocumento", true, false);
                idDocXDoc.entity = "docf_Documento";
                idDocXDoc.keyfield = "Sys_PK";
                Campos.Add(idDocXDoc);

                definicion.addFields("docf_DDocumento", Campos);
                Campos.Clear();
                idProducto = null;
                idDocXDoc = null;

                definicion.createTable("docf_HistorialStatus");
                entityField idHDocumento = new entityField("IDocumento", true, false);
                idHDocumento.entity = "docf_Documento";
                idHDocumento.keyfield = "Sys_PK";
                Campos.Add(idHDocumento);

                entityField idHStatus = new entityField("IStatus", true, false);
                idHStatus.entity = "docf_Status";
                idHStatus.keyfield = "Sys_PK";
                Campos.Add(idHStatus);

                entityField idHUsuario = new entityField("IUsuario", true, false);
                idHUsuario.entity = "TUser";
                idHUsuario.keyfield = "Sys_PK";
                Campos.Add(idHUsuario);

                Campos.Add(new stringField("Notas", false, false, 250));
                definicion.addFields("docf_HistorialStatus", Campos);
                Campos.Clear();
                idHDocumento = null;
                idHStatus = null;
                idHUsuario = null;

                // Only this method defines this table; createSchema has no matching creation step.
                definicion.createTable("docf_HistorialStatusEnvio");
                entityField idEDocumento = new entityField("IDocumento", true, false);
                idEDocumento.entity = "docf_Documento";
                idEDocumento.keyfield = "Sys_PK";
                Campos.Add(idEDocumento);

                entityField idRemitente = new entityField("IRemitente", true, false);
                idRemitente.entity = "TUser";
                idRemitente.keyfield = "Sys_PK";
                Campos.Add(idRemitente);

                entityField idEDestinatario = new entityField("IDestinatario", true, false);
                idEDestinatario.entity = "TUser";
                idEDestinatario.keyfield = "Sys_PK";
                Campos.Add(idEDestinatario);

                entityField idEStatusResul = new entityField("IStatus", true, false);
                idEStatusResul.entity = "docf_Status";
                idEStatusResul.keyfield = "Sys_PK";
                Campos.Add(idEStatusResul);

                definicion.addFields("docf_HistorialStatusEnvio", Campos);
                Campos.Clear();
                idEDocumento = null;
                idRemitente = null;
                idEDestinatario = null;
                idEStatusResul = null;

                definicion.update_table("Almacen");
                definicion.update_table("TUser");
                definicion.update_table("BlockDocumentos");
                definicion.update_table("FoliosDocumentos");
                definicion.update_table("Divisa");
                definicion.update_table("Producto");
                definicion.update_table("Cardex");
                definicion.update_table("CConsumo");
                definicion.update_table("Cliente");
                definicion.update_table("Compra");
                definicion.update_table("DCompra");
                definicion.update_table("CPoliza");
                definicion.update_table("Proveedor");
                definicion.update_table("Venta");
                definicion.update_table("UserGroup");
                definicion.update_table("profile");
                definicion.update_table("sitem");
                definicion.update_table("tuser");
                definicion.update_table("user_usergroup_");
                definicion.update_table("usergroup");
                definicion.create_sys_catalog();
                definicion.create_sys_lockinfo();
                definicion.create_sys_session();
                this.insertardatosiniciales();
                return true;
            }
            catch (Exception e)
            {
                // Stores the full exception text, as createSchema does.
                this.lastErrorDescription = e.ToString();
                return false;
            }
        }


        private bool insertardatosiniciales()
        {
            // Seeds the fixed catalog rows: four movement types, four document types, six statuses
            // with their allowed transitions, and the links between document types and movement
            // types. It returns false at the first failed save it tests, or when a seeded type
            // cannot be read back. The document-type saves and the status and transition inserts
            // do not stop it.
            this.clearLastErrDescription();
            try
            {
                //Tipos de Movimientos
                docf_tipomovimiento oTipoMov = (docf_tipomovimiento)this.oDriver.GetEntityObject("docf_tipomovimiento");
                // Catalog IDs come from the private enums at the end of the class, converted to
                // short before assignment.
                oTipoMov.ID= Convert.ToInt16(TipoMovimiento.Movimientos_Internos);
                oTipoMov.Descripcion= "Movimientos internos";
                
                bool resultado = this.oDriver.Manipulation.save(oTipoMov);
                if (!resultado)
                {
                    this.setLastErrDescription("Error al guardar Tipo de movimiento: Movimientos internos.");
                    return false;
                }
                // One entity object serves all four rows; clear() resets it between saves before
                // the next ID and description are set.
                oTipoMov.clear();

                oTipoMov.ID = Convert.ToInt16(TipoMovimiento.Pedido_Proveedor);
                oTipoMov.Descripcion = "Pedidos a proveedor";

                resultado = this.oDriver.Manipulation.save(oTipoMov);
                if (!resultado)
                {
                    this.setLastErrDescription("Error al guardar Tipo de movimiento: Pedidos a proveedor.");
                    return false;
                }
                oTipoMov.clear();

                oTipoMov.ID = Convert.ToInt16(TipoMovimiento.Produccion);
                oTipoMov.Descripcion = "Produccion";

                resultado = this.oDriver.Manipulation.save(oTipoMov);
                if (!resultado)
                {
                    this.setLastErrDescription("Error al guardar Tipo de movimiento: Produccion.");
                    return false;
                }
                oTipoMov.clear();

                oTipoMov.ID = Convert.ToInt16(TipoMovimiento.Otros_usos);
                oTipoMov.Descripcion = "Otros usos";

                resultado = this.oDriver.Manipulation.save(oTipoMov);
                if (!resultado)
                {
                    this.setLastErrDescription("Error al guardar Tipo de movimiento: Otros usos.");
                    return false;
                }
                oTipoMov.clear();
                oTipoMov = null;

                // Tipos de Documentos
                docf_Tipo mTipo = (docf_Tipo)this.oDriver.GetEntityObject("docf_Tipo");

                // The four document types are built on fresh entities and differ only in ID,
                // Descripcion and the Rel_ and Incl_ flags. Each one is saved only if
                // validateRequiredFields passes.
                mTipo.ID = Convert.ToInt16(Tipo_Predeterminado.Punto_Venta);
                mTipo.Descripcion = "Punto de venta";
                mTipo.Rel_Cliente = false;
                mTipo.Rel_Proveedor = false;
                mTipo.Incl_DProductos = true;
                mTipo.Incl_Exis_Almacen = true;
                mTipo.Incl_CostoUltimo = false;
                mTipo.Incl_PrecioVenta = true;
                mTipo.Incl_ExistGlobal = true;
                mTipo.Rel_Cardex = true;
                mTipo.Rel_Compra = true;
                mTipo.Rel_Venta = false;
                mTipo.Rel_Poliza = false;
                mTipo.Incl_Limite_Dias_EstadoFinal = false;
                mTipo.Incl_Campo1 = true;
                mTipo.Incl_Campo2 = true;
                mTipo.Incl_Campo3 = true;
                mTipo.Omitir_Asunto = true;
                mTipo.Omitir_Notas = true;
                mTipo.Activo = true;
                Divisa mDivisaPredeterminada = (Divisa)this.oDriver.GetEntityObject("Divisa");
                // The default currency is looked up by Codigo PMX or MXN and shared by all four
                // types. The load result is not tested, so the entity is assigned as it stands
                // after the lookup.
                this.oDriver.Manipulation.load(mDivisaPredeterminada, "Codigo = 'PMX' or Codigo = 'MXN'");
                mTipo.IDivisa_Predeterminada = mDivisaPredeterminada;


                if (mTipo.validateRequiredFields())
                {
                    this.oDriver.Manipulation.save(mTipo);
                }

                mTipo = (docf_Tipo)this.oDriver.GetEntityObject("docf_Tipo");
                mTipo.ID = Convert.ToInt16(Tipo_Predeterminado.Almacen);
                mTipo.Descripcion = "Almacen";
                mTipo.Rel_Cliente = false;
                mTipo.Rel_Proveedor = false;
                mTipo.Incl_DProductos = true;
                mTipo.Incl_Exis_Almacen = true;
                mTipo.Incl_CostoUltimo = true;
                mTipo.Incl_PrecioVenta = true;
                mTipo.Incl_ExistGlobal = true;
                mTipo.Rel_Cardex = true;
                mTipo.Rel_Compra = true;
                mTipo.Rel_Venta = false;
                mTipo.Rel_Poliza = false;
                mTipo.Incl_Limite_Dias_EstadoFinal = false;
                mTipo.Incl_Campo1 = true;
                mTipo.Incl_Campo2 = true;
                mTipo.Incl_Campo3 = true;
                mTipo.Omitir_Asunto = true;
                mTipo.Omitir_Notas = true;
                mTipo.IDivisa_Predeterminada = mDivisaPredeterminada;
                mTipo.Activo = true;

                if (mTipo.validateRequiredFields())
                {
                    this.oDriver.Manipulation.save(mTipo);
                }

                mTipo = (docf_Tipo)this.oDriver.GetEntityObject("docf_Tipo");
                mTipo.ID = Convert.ToInt16(Tipo_Predeterminado.Centro_Produccion);
                mTipo.Descripcion = "Centro de produccion";
                mTipo.Rel_Cliente = false;
                mTipo.Rel_Proveedor = false;
                mTipo.Incl_DProductos = true;
                mTipo.Incl_Exis_Almacen = true;
                mTipo.Incl_CostoUltimo = false;
                mTipo.Incl_PrecioVenta = true;
                mTipo.Incl_ExistGlobal = true;
                mTipo.Rel_Cardex = true;
                mTipo.Rel_Compra = true;
                mTipo.Rel_Venta = false;
                mTipo.Rel_Poliza = false;
                mTipo.Incl_Limite_Dias_EstadoFinal = false;
                mTipo.Incl_Campo1 = true;
                mTipo.Incl_Campo2 = true;
                mTipo.Incl_Campo3 = true;
                mTipo.Omitir_Asunto = true;
                mTipo.Omitir_Notas = true;
                mTipo.IDivisa_Predeterminada = mDivisaPredeterminada;
                mTipo.Activo = true;

                if (mTipo.validateRequiredFields())
                {
                    this.oDriver.Manipulation.save(mTipo);
                }

                mTipo = (docf_Tipo)this.oDriver.GetEntityObject("docf_Tipo");
                mTipo.ID = Convert.ToInt16(Tipo_Predeterminado.General);
                mTipo.Descripcion = "General";
                mTipo.Rel_Cliente = true;
                mTipo.Rel_Proveedor = true;
                mTipo.Incl_DProductos = true;
                mTipo.Incl_Exis_Almacen = true;
                mTipo.Incl_CostoUltimo = true;
                mTipo.Incl_PrecioVenta = true;
                mTipo.Incl_ExistGlobal = true;
                mTipo.Rel_Cardex = true;
                mTipo.Rel_Compra = true;
                mTipo.Rel_Venta = true;
                mTipo.Rel_Poliza = true;
                mTipo.Incl_Limite_Dias_EstadoFinal = true;
                mTipo.Incl_Campo1 = true;
                mTipo.Incl_Campo2 = true;
                mTipo.Incl_Campo3 = true;
                mTipo.Omitir_Asunto = true;
                mTipo.Omitir_Notas = true;
                mTipo.IDivisa_Predeterminada = mDivisaPredeterminada;
                mTipo.Activo = true;

                if (mTipo.validateRequiredFields())
                {
                    this.oDriver.Manipulation.save(mTipo);
                }

                //Status
                docf_Status oNuevo = insertarstatus("Nuevo", Convert.ToInt32(StatusRequisicion.Nuevo));
                // Statuses get IDs 101 to 106 from StatusRequisicion. insertarstatus returns null
                // on failure, and these results go straight into insertCambioE.
                docf_Status oAutorizado = insertarstatus("Autorizado", Convert.ToInt32(StatusRequisicion.Autorizado));
                docf_Status oPedido = insertarstatus("Pedido", Convert.ToInt32(StatusRequisicion.Pedido));
                docf_Status oTransito = insertarstatus("En transito", Convert.ToInt32(StatusRequisicion.En_Transito));
                docf_Status oTerminado = insertarstatus("Terminado", Convert.ToInt32(StatusRequisicion.Terminado));
                docf_Status oCancelado = insertarstatus("Cancelado", Convert.ToInt32(StatusRequisicion.Cancelado));

                //Cambios de status validos
                insertCambioE(oNuevo, oAutorizado);
                // Allowed transitions: Nuevo to Autorizado or Cancelado, and Autorizado to itself,
                // Terminado or Cancelado. Pedido and En transito get no transitions here.
                insertCambioE(oNuevo, oCancelado);
                insertCambioE(oAutorizado, oAutorizado);
                insertCambioE(oAutorizado, oTerminado);
                insertCambioE(oAutorizado, oCancelado);

                //Relación de tipos de documento con tipos de movimiento.
                docf_tipo_tipomov mRelacionTipo = (docf_tipo_tipomov)this.oDriver.GetEntityObject("docf_tipo_tipomov");

                // Types and movement types are read back by ID instead of reusing the saved
                // entities, so the links point at the stored rows. Any missing row stops the
                // seeding with false.
                docf_Tipo mTipoPuntoVenta = getTipo(Convert.ToInt32(Tipo_Predeterminado.Punto_Venta));
                docf_Tipo mTipoAlmacen = getTipo(Convert.ToInt32(Tipo_Predeterminado.Almacen));
                docf_Tipo mTipoCentroProd = getTipo(Convert.ToInt32(Tipo_Predeterminado.Centro_Produccion));
                docf_Tipo mTipoGeneral = getTipo(Convert.ToInt32(Tipo_Predeterminado.General));

                if (mTipoPuntoVenta == null || mTipoAlmacen == null || mTipoCentroProd == null || mTipoGeneral == null)
                {
                    mTipoPuntoVenta = null;
                    mTipoAlmacen = null;
                    mTipoCentroProd = null;
                    mTipoGeneral = null;
                    return false;
                }

                docf_tipomovimiento TipoMovMovInternos = getTipoMovimiento(Convert.ToInt32(TipoMovimiento.Movimientos_Internos));
                docf_tipomovimiento TipoMovPedProv = getTipoMovimiento(Convert.ToInt32(TipoMovimiento.Pedido_Proveedor));
                docf_tipomovimiento TipoMovProduccion = getTipoMovimiento(Convert.ToInt32(TipoMovimiento.Produccion));
                docf_tipomovimiento TipoMovOtrosUsos = getTipoMovimiento(Convert.ToInt32(TipoMovimiento.Otros_usos));

                if (TipoMovMovInternos == null || TipoMovPedProv == null || TipoMovProduccion == null || TipoMovOtrosUsos == null)
                {
                    TipoMovMovInternos = null;
                    TipoMovPedProv = null;
                    TipoMovProduccion = null;
                    TipoMovOtrosUsos = null;
                    return false;
                }

                //////////////////// TIPOS PUNTO DE VENTA ////////////////////////
                mRelacionTipo.ITipo = mTipoPuntoVenta;
                // Links saved: Punto de venta with internal moves; Almacen with internal moves and
                // supplier orders; Centro de produccion with internal moves and production;
                // General with all four movement types.
                mRelacionTipo.ITipo_Mov = TipoMovMovInternos;

                // Every link row is saved with a second argument of false, unlike the one-argument
                // saves elsewhere in this class.
                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                // clear() resets the link entity so the next pair is set on an emptied object.
                mRelacionTipo.clear();
                /////////////////////////////////////////////////////////////////////////////////

                //////////////////// TIPOS ALMACEN  ////////////////////////
                mRelacionTipo.ITipo = mTipoAlmacen;
                mRelacionTipo.ITipo_Mov = TipoMovMovInternos;

                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                mRelacionTipo.clear();


                mRelacionTipo.ITipo = mTipoAlmacen;
                mRelacionTipo.ITipo_Mov = TipoMovPedProv;

                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                mRelacionTipo.clear();
                /////////////////////////////////////////////////////////////////////////////////

                //////////////////// TIPOS CENTRO PRODUCCION  /////////////////////
                mRelacionTipo.ITipo = mTipoCentroProd;
                mRelacionTipo.ITipo_Mov = TipoMovMovInternos;

                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                mRelacionTipo.clear();

                mRelacionTipo.ITipo = mTipoCentroProd;
                mRelacionTipo.ITipo_Mov = TipoMovMovInternos;

                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                mRelacionTipo.clear();

                mRelacionTipo.ITipo = mTipoCentroProd;
                mRelacionTipo.ITipo_Mov = TipoMovProduccion;

                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                mRelacionTipo.clear();
                /////////////////////////////////////////////////////////////////////////////////

                //////////////////// TIPOS GENERAL /////////////////////
                mRelacionTipo.ITipo = mTipoGeneral;
                mRelacionTipo.ITipo_Mov = TipoMovMovInternos;

                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                mRelacionTipo.clear();

                mRelacionTipo.ITipo = mTipoGeneral;
                mRelacionTipo.ITipo_Mov = TipoMovPedProv;

                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                mRelacionTipo.clear();

                mRelacionTipo.ITipo = mTipoGeneral;
                mRelacionTipo.ITipo_Mov = TipoMovProduccion;

                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                mRelacionTipo.clear();

                mRelacionTipo.ITipo = mTipoGeneral;
                mRelacionTipo.ITipo_Mov = TipoMovOtrosUsos;

                resultado = this.oDriver.Manipulation.save(mRelacionTipo, false);
                if (!resultado)
                {
                    this.setLastErrDescription("Error guardar relación de tipos de movimiento.");
                    return false;
                }
                mRelacionTipo.clear();
                /////////////////////////////////////////////////////////////////////////////////




                oNuevo = null;
                oAutorizado = null;
                oPedido = null;
                oTransito = null;
                oTerminado = null;
                oCancelado = null;
                mTipoPuntoVenta = null;
                mTipoAlmacen = null;
                mTipoCentroProd = null;
                mTipoGeneral = null;

                TipoMovMovInternos = null;
                TipoMovPedProv = null;
                TipoMovProduccion = null;
                TipoMovOtrosUsos = null;
                return true;
            }
            catch (Exception e)
            {
                this.lastErrorDescription = e.ToString();
                return false;
            }
        }
        /// <summary>
        /// Loads a movement type by its ID column, not its primary key. Returns null with an error
        /// text when no row matches or when the load throws.
        /// </summary>
        private docf_tipomovimiento getTipoMovimiento(int ID)
        {
            docf_tipomovimiento oTMov = (docf_tipomovimiento)this.oDriver.GetEntityObject("docf_tipomovimiento");
            try
            {
                bool resultado = this.oDriver.Manipulation.load(oTMov, "ID = " + ID);
                if (!resultado)
                {
                    this.setLastErrDescription("Error al obtener tipo de movimiento con ID: " + ID);
                    return null;
                }
                return oTMov;

            }
            catch (Exception e)
            {
                this.setLastErrDescription("Ocurrió un error al intentar obtener el tipo de movimiento con ID: " + ID);
                oTMov = null;
                return null;
            }
        }

        /// <summary>
        /// Works like getTipoMovimiento for document types: the lookup is by ID column, and the
        /// result is null on a miss or an exception.
        /// </summary>
        private docf_Tipo getTipo(int ID)
        {
            docf_Tipo oTipo = (docf_Tipo)this.oDriver.GetEntityObject("docf_Tipo");
            try
            {
                bool resultado = this.oDriver.Manipulation.load(oTipo, "ID = "+ID);
                if (!resultado)
                {
                    this.setLastErrDescription("Error al obtener tipo con ID: "+ID);
                    oTipo = null;
                    return null;
                }
                return oTipo;

            }
            catch (Exception e)
            {
                this.setLastErrDescription("Ocurrió un error al intentar obtener el tipo con ID: " + ID);
                oTipo = null;
                return null;
            }
        }

        /// <summary>
        /// Insertar status
        /// </summary>
        /// <param name="stDescripcion">Descripción del status</param>
        /// <param name="inID">ID del status</param>
        /// <returns>El status insertado o null</returns>
        public docf_Status insertarstatus(string stDescripcion, int inID)
        {
            // Saves a new status with the given ID and description and returns the saved entity,
            // or null. A validation or save failure returns null with lastErrorDescription left
            // empty; only an exception stores text.
            this.clearLastErrDescription();
            docf_Status oStatus = (docf_Status)this.oDriver.GetEntityObject("docf_Status");

            try
            {
                oStatus.ID = inID;
                oStatus.Descripcion = stDescripcion;

                if (oStatus.validateRequiredFields() && this.oDriver.Manipulation.save(oStatus))
                {
                    return oStatus;
                }
                else
                {
                    oStatus = null;
                    return null;
                }
            }
            catch (Exception e)
            {
                this.lastErrorDescription = e.ToString();
                oStatus = null;
                return null;
            }
        }

        /// <summary>
        /// Insertar registro de los estados permitidos.
        /// </summary>
        /// <param name="oActual">Status actual.</param>
        /// <param name="oNuevo">Status al que se cambiara.</param>
        /// <returns>Verdadero= OK</returns>
        private bool insertCambioE(docf_Status oActual, docf_Status oNuevo)
        {
            // Saves one allowed transition from oActual to oNuevo. Returns true when the save
            // succeeds and false otherwise; as with insertarstatus, only an exception leaves text
            // in lastErrorDescription.
            this.clearLastErrDescription();
            docf_CambioEstado oCambioE = (docf_CambioEstado)this.oDriver.GetEntityObject("docf_CambioEstado");

            try
            {
                oCambioE.IActual = oActual;
                oCambioE.INuevo = oNuevo;

                if (oCambioE.validateRequiredFields() && this.oDriver.Manipulation.save(oCambioE))
                {
                    oCambioE = null;
                    return true;
                }
                else
                {
                    oCambioE = null;
                    return false;
                }
            }
            catch (Exception e)
            {
                this.lastErrorDescription = e.ToString();
                oCambioE = null;
                return false;
            }
        }

        // enum de los estatus de los documentos
        private enum StatusRequisicion
        {
            /// <summary>
            /// IDs written into docf_Status.ID. These are the values that the ID filter in
            /// documento_atm_prodDebajoDelMinimo can match for the seeded statuses.
            /// </summary>
            Nuevo = 101,
            Autorizado = 102,
            Pedido = 103,
            En_Transito = 104,
            Terminado = 105,
            Cancelado = 106
        };

        // enum de tipos
        private enum TipoMovimiento
        {
            /// <summary>
            /// Values stored in docf_tipomovimiento.ID and read back through getTipoMovimiento.
            /// </summary>
            Movimientos_Internos = 1,
            Pedido_Proveedor = 2,
            Produccion = 3,
            Otros_usos = 4
        };

        // enum de tipos predeterminados de primera prioridad para documentos Flujo de documentos
        private enum Tipo_Predeterminado
        {
            /// <summary>
            /// Values stored in docf_Tipo.ID and read back through getTipo when the type links are
            /// seeded.
            /// </summary>
            Punto_Venta=1,
            Almacen = 2,
            Centro_Produccion = 3,
            General = 4
        };
    }
}
