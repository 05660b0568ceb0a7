// Stand-in for the maker's shared libraries, which can't be had: only what this project calls.
using System;
using System.Data;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Npgsql;
using Dalrazo.Bd.Llamadas;
using Dalrazo.Inyecciones.Modelos;

namespace Dalrazo.Inyecciones.Modelos
{
    public class ProveedorDeOpcionesDeConfiguracion { }

    public class ProveedorDeOpcionesDeInyeccion { }
}

namespace Dalrazo.Inyecciones.Configuraciones
{
    public interface IModulo
    {
        void ConfiguraAplicacion(ProveedorDeOpcionesDeConfiguracion p_opciones, IHostEnvironment p_entorno);
        void ConfiguraServicios(ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion, String p_entorno);
    }
}

namespace Dalrazo.CasosDeUso.Atributos
{
    /// <summary>
    /// Marca un repositorio con el servicio que atiende y su ciclo de vida
    /// </summary>
    public class RepositorioAttribute(Type atiendeA, ServiceLifetime ciclo) : Attribute
    {
        public ServiceDescriptor Descriptor(Type p_tipo) => new(atiendeA, p_tipo, ciclo);
    }
}

namespace Dalrazo.Bd.Servicios
{
    public interface IUnidadDeTrabajo
    {
        IDbTransaction Transaccion { get; }
        T Ejecuta<T>(Func<T> p_accion);
        void Ejecuta(Action p_accion);
    }

    /// <summary>
    /// Unidad de trabajo sobre PostgreSQL; confirma al liberarse
    /// </summary>
    public class UnidadDeTrabajo : IUnidadDeTrabajo, IDisposable
    {
        private readonly NpgsqlConnection conexion;
        public IDbTransaction Transaccion { get; }

        public UnidadDeTrabajo(IConfiguration p_configuracion)
        {
            conexion = new NpgsqlConnection(p_configuracion.GetConnectionString("Dalrazo"));
            conexion.Open();
            Transaccion = conexion.BeginTransaction();
        }

        public T Ejecuta<T>(Func<T> p_accion)
        {
            try
            {
                return p_accion();
            }
            catch
            {
                Transaccion.Rollback();
                throw;
            }
        }

        public void Ejecuta(Action p_accion) => Ejecuta(() => { p_accion(); return 0; });

        public void Dispose()
        {
            if (Transaccion.Connection != null)
            {
                Transaccion.Commit();
            }
            conexion.Dispose();
        }
    }
}

namespace Dalrazo.Bd.Llamadas
{
    public static class Llamada
    {
        /// <summary>
        /// Llama al procedimiento en la transacción y devuelve sus p_salidas salidas
        /// </summary>
        public static object[] Procedimiento(IDbTransaction p_transaccion, String p_nombre, int p_salidas, params object[] p_entradas)
        {
            using var comando = new NpgsqlCommand(p_nombre, (NpgsqlConnection)p_transaccion.Connection, (NpgsqlTransaction)p_transaccion)
            {
                CommandType = CommandType.StoredProcedure
            };
            comando.Parameters.AddRange(p_entradas.Select(p_entrada => new NpgsqlParameter { Value = p_entrada ?? DBNull.Value }).ToArray());
            var salidas = Enumerable.Range(0, p_salidas).Select(_ => new NpgsqlParameter { Direction = ParameterDirection.Output }).ToArray();
            comando.Parameters.AddRange(salidas);
            comando.ExecuteNonQuery();
            return salidas.Select(p_salida => p_salida.Value).ToArray();
        }
    }
}

namespace Dalrazo.Bd
{
    public static class Csingp_api_pkg
    {
        public static void CSINGP_INSERTAR(IDbTransaction p_transaction, String p_idexterno, out String aIdDalrazo, out String aTipoEvento,
            out DateTime? aTipoOperacion, out String aError)
        {
            var salidas = Llamada.Procedimiento(p_transaction, "csingp_api_pkg.csingp_insertar", 4, p_idexterno);
            aIdDalrazo = salidas[0] as String;
            aTipoEvento = salidas[1] as String;
            aTipoOperacion = salidas[2] as DateTime?;
            aError = salidas[3] as String;
        }

        public static void CSINGPMAT_INSERTAR(IDbTransaction p_transaction, String p_idDalrazo, String p_IdExterno, int? p_IdBono,
            DateTime? p_Fecha, String p_Empgrupo_cod, String p_Emp_cod, String p_gpoftip_cod, int? p_N_orden, int? p_N_posic,
            String p_Gaart_cod, String p_Gaalmnom_cod, decimal? p_c_uni1, decimal? p_c_uni2, int? p_N_fase, out int? aIdMat, out String aError)
        {
            var salidas = Llamada.Procedimiento(p_transaction, "csingp_api_pkg.csingpmat_insertar", 2, p_idDalrazo, p_IdExterno, p_IdBono,
                p_Fecha, p_Empgrupo_cod, p_Emp_cod, p_gpoftip_cod, p_N_orden, p_N_posic, p_Gaart_cod, p_Gaalmnom_cod, p_c_uni1, p_c_uni2, p_N_fase);
            aIdMat = salidas[0] as int?;
            aError = salidas[1] as String;
        }

        public static void CSINGPMATLOTE_INSERTAR(IDbTransaction p_transaction, String p_idDalrazo, int? p_idmat, String p_lote,
            String p_gaubic_cod, decimal? p_c_uni1, decimal? p_c_uni2, out int? aIdMat, out String aError)
        {
            var salidas = Llamada.Procedimiento(p_transaction, "csingp_api_pkg.csingpmatlote_insertar", 2, p_idDalrazo, p_idmat, p_lote,
                p_gaubic_cod, p_c_uni1, p_c_uni2);
            aIdMat = salidas[0] as int?;
            aError = salidas[1] as String;
        }

        public static void BONO_INSERTAR(IDbTransaction p_transaction, String p_idDalrazo, String p_IdExterno, String p_TipoEvento,
            String p_Empgrupo_cod, String p_Emp_cod, String p_Gpoper_cod, DateTime? p_Fecha, DateTime? p_HoraInicio, DateTime? p_HoraFin,
            decimal? p_Horas, decimal? p_c_uni1, decimal? p_c_uni2, String p_Gphoratip_cod, String p_Gptrabtip_cod, String p_Gpoftip_cod,
            int? p_N_orden, int? p_N_fase, String p_Gpsecc_cod, String p_Gpmaqgrupo_cod, String p_Gpmaq_cod, String p_Obser, String p_Turno,
            String p_salbonos_sn, String p_cierparcial_sn, String p_Gpderivtip_cod, String p_Gprechcaus_cod, String p_Gaart_cod,
            String p_Gaalmnom_cod, String p_Lote, String p_Gaubic_cod, out int? aIdbono, out String aError)
        {
            var salidas = Llamada.Procedimiento(p_transaction, "csingp_api_pkg.bono_insertar", 2, p_idDalrazo, p_IdExterno, p_TipoEvento,
                p_Empgrupo_cod, p_Emp_cod, p_Gpoper_cod, p_Fecha, p_HoraInicio, p_HoraFin, p_Horas, p_c_uni1, p_c_uni2, p_Gphoratip_cod,
                p_Gptrabtip_cod, p_Gpoftip_cod, p_N_orden, p_N_fase, p_Gpsecc_cod, p_Gpmaqgrupo_cod, p_Gpmaq_cod, p_Obser, p_Turno,
                p_salbonos_sn, p_cierparcial_sn, p_Gpderivtip_cod, p_Gprechcaus_cod, p_Gaart_cod, p_Gaalmnom_cod, p_Lote, p_Gaubic_cod);
            aIdbono = salidas[0] as int?;
            aError = salidas[1] as String;
        }
    }
}
