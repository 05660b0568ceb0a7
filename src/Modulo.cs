/*
 * Material consumption, voucher, integration and material-lot requests are turned into calls to
 * the statically imported package procedures. Repositorio_csingp_api_pkg runs each call inside
 * unidadDeTrabajo.Ejecuta and passes it the unit of work's current transaction. Results come back
 * to the caller in different ways: through out parameters, through a returned record, or, for
 * vouchers, as an exception on error. Modulo fulfils IModulo, and both of its configuration hooks
 * are empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Dalrazo.Captura.Api.Repositorios.Abstracciones;
using Dalrazo.CasosDeUso.Atributos;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Inyecciones.Modelos;
using Dalrazo.Bd.Servicios;
using Dalrazo.Bd.Llamadas;
using Dalrazo.Captura.Api.CasosDeUso.Abstracciones.Recogida;
using System.Data;
using static Dalrazo.Bd.Csingp_api_pkg;

namespace Dalrazo.Captura.Api.Repositorios.ProcesosDalrazo
{
    /// <summary>
    /// Dueño de la persistencia (repositorios)
    /// </summary>
    public class Modulo : IModulo
    {
        /// <summary>
        /// No se usa
        /// </summary>
        public void ConfiguraAplicacion(ProveedorDeOpcionesDeConfiguracion p_opciones, IHostEnvironment p_entorno) { }

        /// <summary>
        /// Does nothing; the repository below declares its own interface and lifetime through its
        /// Repositorio attribute.
        /// </summary>
        public void ConfiguraServicios(ProveedorDeOpcionesDeInyeccion p_opciones, IConfiguration p_configuracion, String p_entorno) { }
    }

    /// <summary>
    /// The attribute names ICapturaRepositorio as the served interface and a scoped lifetime, so
    /// one instance is used per dependency-injection scope.
    /// </summary>
    [Repositorio(atiendeA: typeof(ICapturaRepositorio), ciclo: ServiceLifetime.Scoped)]
    public class Repositorio_csingp_api_pkg : ICapturaRepositorio
    {
        /// <summary>
        /// The unit of work supplies both the transaction passed to every procedure and the Ejecuta
        /// wrapper that runs each call.
        /// </summary>
        private readonly IUnidadDeTrabajo unidadDeTrabajo;
        public Repositorio_csingp_api_pkg(IUnidadDeTrabajo laUnidadDeTrabajo)
        {
            unidadDeTrabajo = laUnidadDeTrabajo;
        }

        /// <summary>
        /// The procedure's error text is not turned into an exception here. It goes back through
        /// error next to idMat, so the caller has to check it.
        /// </summary>
        public void InsertarConsumo(ConsumoMaterial consumo, out int? idMat, out string error)
        {
            // The transaction is read once, before the delegate is built, and the delegate
            // captures it.
            IDbTransaction transaccion = unidadDeTrabajo.Transaccion;
            (idMat, error) = unidadDeTrabajo.Ejecuta(() =>
            {
                CSINGPMAT_INSERTAR(
                    p_transaction: transaccion,
                    p_idDalrazo: consumo.p_idDalrazo,
                    p_IdExterno: consumo.p_IdExterno,
                    p_IdBono: consumo.p_IdBono,
                    p_Fecha: consumo.p_Fecha,
                    p_Empgrupo_cod: consumo.p_Empgrupo_cod,
                    p_Emp_cod: consumo.p_Emp_cod,
                    p_gpoftip_cod: consumo.p_gpoftip_cod,
                    p_N_orden: consumo.p_N_orden,
                    p_N_posic: consumo.p_N_posic,
                    p_Gaart_cod: consumo.p_Gaart_cod,
                    p_Gaalmnom_cod: consumo.p_Gaalmnom_cod,
                    p_c_uni1: consumo.p_c_uni1,
                    p_c_uni2: consumo.p_c_uni2,
                    p_N_fase: consumo.p_N_fase,
                    aIdMat: out int? _idMat,
                    aError: out string _error
                );
                // Out parameters cannot be assigned inside a lambda, so the delegate returns a
                // tuple instead. The value that Ejecuta gives back is then deconstructed into
                // idMat and error.
                return (_idMat, _error);
            });
        }

        public void InsertarBono(Bono bono)
        {
            unidadDeTrabajo.Ejecuta(() =>
            {
                // Unlike the other methods, this one reads the transaction from the unit of work
                // at the moment the delegate runs. The event type comes from GetTipoEvento rather
                // than from a stored field.
                BONO_INSERTAR(
                    p_transaction: unidadDeTrabajo.Transaccion,
                    p_idDalrazo: bono.p_idDalrazo,
                    p_IdExterno: bono.p_IdExterno,
                    p_TipoEvento: bono.GetTipoEvento(),
                    p_Empgrupo_cod: bono.p_Empgrupo_cod,
                    p_Emp_cod: bono.p_Emp_cod,
                    p_Gpoper_cod: bono.p_Gpoper_cod,
                    p_Fecha: bono.p_Fecha,
                    p_HoraInicio: bono.p_HoraInicio,
                    p_HoraFin: bono.p_HoraFin,
                    p_Horas: bono.p_Horas,
                    p_c_uni1: bono.p_c_uni1,
                    p_c_uni2: bono.p_c_uni2,
                    p_Gphoratip_cod: bono.p_Gphoratip_cod,
                    p_Gptrabtip_cod: bono.p_Gptrabtip_cod,
                    p_Gpoftip_cod: bono.p_Gpoftip_cod,
                    p_N_orden: bono.p_N_orden,
                    p_N_fase: bono.p_N_fase,
                    p_Gpsecc_cod: bono.p_Gpsecc_cod,
                    p_Gpmaqgrupo_cod: bono.p_Gpmaqgrupo_cod,
                    p_Gpmaq_cod: bono.p_Gpmaq_cod,
                    p_Obser: bono.p_Obser,
                    p_Turno: bono.p_Turno,
                    p_salbonos_sn: bono.p_salbonos_sn,
                    p_cierparcial_sn: bono.p_cierparcial_sn,
                    p_Gpderivtip_cod: bono.p_Gpderivtip_cod,
                    p_Gprechcaus_cod: bono.p_Gprechcaus_cod,
                    p_Gaart_cod: bono.p_Gaart_cod,
                    p_Gaalmnom_cod: bono.p_Gaalmnom_cod,
                    p_Lote: bono.p_Lote,
                    p_Gaubic_cod: bono.p_Gaubic_cod,
                    aIdbono: out int? idBono,
                    aError: out string error
                );
                // Any non-null error text becomes a DataException. A voucher failure therefore
                // reaches the caller only as an exception.
                if (error != null)
                {
                    throw new DataException(error);
                }
                // Only the voucher identifier is returned from the delegate, and this method hands
                // nothing back to its caller; a failure throws.
                return idBono;
            });
        }

        /// <summary>
        /// Registers the external identifier and returns what the procedure reports. Any error text
        /// travels inside the returned record instead of being thrown.
        /// </summary>
        public IIntegracionCrea.integracion Integrar(string p_idexterno)
        {
            IDbTransaction transaccion = unidadDeTrabajo.Transaccion;
            // The delegate replaces this instance; it is the value returned if that assignment
            // never happens.
            var laIntegracion = new IIntegracionCrea.integracion();
            unidadDeTrabajo.Ejecuta(() =>
            {
				CSINGP_INSERTAR(
					p_transaction: transaccion,
					p_idexterno: p_idexterno,
					aIdDalrazo: out string idDalrazo,
					aTipoEvento: out string tipoEvento,
					aTipoOperacion: out DateTime? tipoOperacion,
					aError: out string error
				);
				// If tipoOperacion comes back null, GetValueOrDefault stores DateTime.MinValue in
				// the record.
				laIntegracion = new (
					p_idDalrazo: idDalrazo,
					p_tipoEvento: tipoEvento,
					p_tipoOperacion: tipoOperacion.GetValueOrDefault(),
					p_error: error
				);
            });
            
            return laIntegracion;
        }

        /// <summary>
        /// Follows the same pattern as InsertarConsumo, linking a lot and location to material
        /// p_idmat. The new lot identifier arrives through the procedure's aIdMat output.
        /// </summary>
        public void InsertarLoteMaterial(LoteMaterial loteMaterial, out int? idLote, out string error)
        {
            IDbTransaction transaccion = unidadDeTrabajo.Transaccion;
            (idLote, error) = unidadDeTrabajo.Ejecuta(() =>
            {
                CSINGPMATLOTE_INSERTAR(
                    p_transaction: transaccion,
                    p_idDalrazo: loteMaterial.p_idDalrazo,
                    p_idmat: loteMaterial.p_idmat,
                    p_lote: loteMaterial.p_lote,
                    p_gaubic_cod: loteMaterial.p_gaubic_cod,
                    p_c_uni1: loteMaterial.p_c_uni1,
                    p_c_uni2: loteMaterial.p_c_uni2,
                    aIdMat: out int? _idLote,
                    aError: out string _error
                );
                // As in InsertarConsumo, the tuple carries the lot identifier and the error text
                // out through Ejecuta to the method's out parameters.
                return (_idLote, _error);
            });
        }
    }
}
