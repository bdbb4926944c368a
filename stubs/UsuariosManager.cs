// STAND-IN: reemplazo sencillo del objeto administrador de usuarios del programa anfitrión
// (sGApps.UsuariosManager), que cMain recibe en setCOMobjects. Responde con los permisos que le
// concede quien lo crea.
using System.Collections.Generic;

namespace sGApps
{
    public class UsuariosManager
    {
        private readonly HashSet<string> permisos;

        public UsuariosManager(params string[] permisosConcedidos)
        {
            this.permisos = new HashSet<string>(permisosConcedidos);
        }

        public bool CheckItem(string idPermiso, ref bool allowView, ref bool allowEdit, string reasons)
        {
            allowView = allowEdit = permisos.Contains(idPermiso);
            return allowView;
        }
    }
}
