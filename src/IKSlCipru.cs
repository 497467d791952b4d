#region Namespaces

using System;
using System.Runtime.InteropServices;

#endregion

namespace KSlCipruBD
{
    /// <summary>
    /// Client code binds to this GUID, so it and the member order must stay fixed.
    /// </summary>
    [ComVisible(true)]
    [Guid("B7587D37-7CF6-425C-B935-DF33A7035996")]
    public interface IKSlCipru
    {
        /// <summary>
        /// Has to be called before any other member, since it creates the channel to the server at
        /// host valueA and port valueB; the names stay as COM clients know them.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int EnviarCorreo(object pDataIn, out object pDataOut, out string pStError);
    }
}
