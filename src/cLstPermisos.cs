/*
 * Declares a public class that holds no state and has only an empty parameterless constructor.
 */
using inDriver.Data;
using acFlujoDocumentos;
using System.Data.SqlClient;

namespace blFlujoDocumentos
{
    public class cLstPermisos
    {
        public cLstPermisos()
        {
        }
    }
}
