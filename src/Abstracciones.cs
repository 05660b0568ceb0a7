/*
 * Declares the repository contract that the program calls and the records that travel through it:
 * a material consumption, a material lot, a work voucher (Bono) and the integration result. The
 * records are positional, so `JsonSerializer.Deserialize` in the program builds them through their
 * constructors. With default options, the JSON keys must match the property names exactly as
 * written, including the p_ prefix.
 */
using System;
using Dalrazo.Captura.Api.CasosDeUso.Abstracciones.Recogida;

namespace Dalrazo.Captura.Api.Repositorios.Abstracciones
{
    public interface ICapturaRepositorio
    {
        /// <summary>
        /// The new id and any error message come back through the out parameters, not a return
        /// value, and either may be null.
        /// </summary>
        void InsertarConsumo(ConsumoMaterial consumo, out int? idMat, out string error);
        void InsertarBono(Bono bono);
        /// <summary>
        /// The result is a value type, so a caller always gets a struct back, never null.
        /// </summary>
        IIntegracionCrea.integracion Integrar(string p_idexterno);
        /// <summary>
        /// `LoteMaterial` carries an `int? p_idmat`, the same type as the `idMat` that
        /// `InsertarConsumo` yields.
        /// </summary>
        void InsertarLoteMaterial(LoteMaterial loteMaterial, out int? idLote, out string error);
    }
}

namespace Dalrazo.Captura.Api.CasosDeUso.Abstracciones.Recogida
{
    public interface IIntegracionCrea
    {
        /// <summary>
        /// Being a record struct, its generated `ToString` lists every member by name, which is
        /// what the program prints.
        /// </summary>
        public record struct integracion(String p_idDalrazo, String p_tipoEvento, DateTime p_tipoOperacion, String p_error);
    }

    /// <summary>
    /// Every member is a reference or nullable type, so a key missing from the JSON leaves that
    /// member null.
    /// </summary>
    public record ConsumoMaterial(String p_idDalrazo, String p_IdExterno, int? p_IdBono, DateTime? p_Fecha, String p_Empgrupo_cod,
        String p_Emp_cod, String p_gpoftip_cod, int? p_N_orden, int? p_N_posic, String p_Gaart_cod, String p_Gaalmnom_cod,
        decimal? p_c_uni1, decimal? p_c_uni2, int? p_N_fase);

    public record LoteMaterial(String p_idDalrazo, int? p_idmat, String p_lote, String p_gaubic_cod, decimal? p_c_uni1, decimal? p_c_uni2);

    /// <summary>
    /// Bono de trabajo; lleva el tipo de evento que devolvió su integración
    /// </summary>
    public record Bono(String p_idDalrazo, String p_IdExterno, String p_Empgrupo_cod, String p_Emp_cod, String p_Gpoper_cod,
        DateTime? p_Fecha, DateTime? p_HoraInicio, DateTime? p_HoraFin, decimal? p_Horas, decimal? p_c_uni1, decimal? p_c_uni2,
        String p_Gphoratip_cod, String p_Gptrabtip_cod, String p_Gpoftip_cod, int? p_N_orden, int? p_N_fase, String p_Gpsecc_cod,
        String p_Gpmaqgrupo_cod, String p_Gpmaq_cod, String p_Obser, String p_Turno, String p_salbonos_sn, String p_cierparcial_sn,
        String p_Gpderivtip_cod, String p_Gprechcaus_cod, String p_Gaart_cod, String p_Gaalmnom_cod, String p_Lote, String p_Gaubic_cod,
        String TipoEvento)
    {
        /// <summary>
        /// Returns the same value as the `TipoEvento` property. That parameter is the only one
        /// without the p_ prefix, so its JSON key is plain `TipoEvento`.
        /// </summary>
        public String GetTipoEvento() => TipoEvento;
    }
}
