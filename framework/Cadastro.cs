/*
 * Defines the registration-side data for forest-harvest devices and the repositories that move it
 * over the Bus. Each device exists in an untyped form that holds flat float lists and in a generic
 * form that adds typed wrappers built from those lists. The repositories convert between the two:
 * Obter builds the typed wrappers from the lists in a reply, and Alterar rewrites the lists from
 * the typed wrappers before sending. The typed wrappers are therefore what callers edit. Replies
 * carry int codes that are cast to the Avisos enums, whose Nenhum member is 0. The Comando classes
 * are per-controller-type command payloads compared by runtime type and Ligado.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.TiposAplicacao;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using System.Collections.ObjectModel;
using DispositivoAplicandoColheitaFlorestal = Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando.DispositivoAplicando<
    Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Sensores.MetasSensorColheitaFlorestal,
    Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Alarmes.MetasAlarmeColheitaFlorestal,
    Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Indicadores.MetasIndicadorColheitaFlorestal,
    Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.TiposAplicacao.ParametroTipoAplicacaoColheitaFlorestal>;

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao
{
    public static class FabricaIdentidadeTipoAplicacao
    {
        /// <summary>
        /// One shared identity value for the forest-harvest application type;
        /// IdentidadeTipoControlador pairs it with a controller type byte.
        /// </summary>
        public static IdentidadeTipoAplicacao ColheitaFlorestal { get; } = new(1);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando
{
    public class DispositivoControlando
    {
        /// <summary>
        /// Holds an empty list by default, so a fresh device carries no parameters.
        /// </summary>
        public ColecaoParametroTipoAplicacao ColecaoParametros { get; set; } = new([]);
        public ComponenteTeorico ComponenteTeoricoSensorPosicao { get; set; } = new();
        public List<Secao> Secoes { get; set; } = [];
    }

    public class DispositivoControlando<TParametro> : DispositivoControlando
    {
        /// <summary>
        /// default! leaves this null until it is assigned;
        /// RepositorioDispositivoControlandoColheitaFlorestal.Alterar reads it, so it must be set
        /// before that call.
        /// </summary>
        public TParametro Parametros { get; set; } = default!;
    }

    /// <summary>
    /// Members map to the int reply codes by position, with Nenhum as 0.
    /// </summary>
    public enum AvisosDispositivoControlando { Nenhum, DispositivoDesconhecido }

    public sealed record PedidoObterDispositivoControlando(IdentidadeDispositivo IdentidadeDispositivo);

    public sealed record PedidoAlterarDispositivoControlando(IdentidadeDispositivo IdentidadeDispositivo, DispositivoControlando Dispositivo);
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando
{
    public class DispositivoAplicando
    {
        public ColecaoMeta ColecaoMetaSensor { get; set; } = new([]);
        public ColecaoMeta ColecaoMetaAlarme { get; set; } = new([]);
        public ColecaoMeta ColecaoMetaIndicador { get; set; } = new([]);
        public ColecaoParametroTipoAplicacao ColecaoParametros { get; set; } = new([]);
    }

    /// <summary>
    /// A typed view of the same device. The base collections and these wrappers are kept in step
    /// only by the repository methods, not by the properties themselves.
    /// </summary>
    public class DispositivoAplicando<TMetasSensor, TMetasAlarme, TMetasIndicador, TParametro> : DispositivoAplicando
    {
        public TMetasSensor MetasSensor { get; set; } = default!;
        public TMetasAlarme MetasAlarme { get; set; } = default!;
        public TMetasIndicador MetasIndicador { get; set; } = default!;
        /// <summary>
        /// All four typed properties start null and are read by
        /// RepositorioDispositivoAplicandoColheitaFlorestal.Alterar, so each must be set first.
        /// </summary>
        public TParametro Parametros { get; set; } = default!;
    }

    public enum AvisosDispositivoAplicando { Nenhum, DispositivoDesconhecido }

    public sealed record PedidoObterDispositivoAplicando(IdentidadeDispositivo IdentidadeDispositivo, IdentidadeDispositivo IdentidadeDispositivoAplicando);

    public sealed record PedidoAlterarDispositivoAplicando(IdentidadeDispositivo IdentidadeDispositivo, DispositivoAplicando Dispositivo);
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Indicadores
{
    public sealed class MetasIndicadorColheitaFlorestal(List<float> metas)
    {
        public MetasIndicadorColheitaFlorestal() : this([]) { }
        /// <summary>
        /// The spread copies the argument, so later changes to the caller's list do not reach
        /// Metas.
        /// </summary>
        public List<float> Metas { get; } = [.. metas];
        /// <summary>
        /// Clone passes Metas to the constructor, which copies it again, so the clone gets an
        /// independent list.
        /// </summary>
        public MetasIndicadorColheitaFlorestal Clone() => new(Metas);
    }

    public sealed class IndicadoresColheitaFlorestal(List<float> valores)
    {
        public IndicadoresColheitaFlorestal() : this([]) { }
        public ObservableCollection<float> Valores { get; } = new(valores);

        /// <summary>
        /// Clears and refills the same collection instead of replacing it. Observers keep their
        /// reference and see a Reset followed by one Add per value.
        /// </summary>
        public void SubstituirValores(List<float> valores)
        {
            Valores.Clear();
            foreach (var valor in valores) Valores.Add(valor);
        }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Sensores
{
    public sealed class MetasSensorColheitaFlorestal(List<float> metas)
    {
        public MetasSensorColheitaFlorestal() : this([]) { }
        /// <summary>
        /// Copies on construction and in Clone, following the same rules as the indicator goals.
        /// </summary>
        public List<float> Metas { get; } = [.. metas];
        public MetasSensorColheitaFlorestal Clone() => new(Metas);
    }

    public sealed class SensoresColheitaFlorestal(List<float> valores)
    {
        public SensoresColheitaFlorestal() : this([]) { }
        public ObservableCollection<float> Valores { get; } = new(valores);

        /// <summary>
        /// Refills in place, as the indicator values do.
        /// </summary>
        public void SubstituirValores(List<float> valores)
        {
            Valores.Clear();
            foreach (var valor in valores) Valores.Add(valor);
        }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Alarmes
{
    public sealed class MetasAlarmeColheitaFlorestal(List<float> metas)
    {
        public MetasAlarmeColheitaFlorestal() : this([]) { }
        public List<float> Metas { get; } = [.. metas];
        public MetasAlarmeColheitaFlorestal Clone() => new(Metas);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.TiposAplicacao
{
    public sealed class ParametroTipoAplicacaoColheitaFlorestal(List<float> parametros)
    {
        public ParametroTipoAplicacaoColheitaFlorestal() : this([]) { }
        public List<float> Parametros { get; } = [.. parametros];
        /// <summary>
        /// Returns a copy, so callers that keep or change the result leave Parametros untouched.
        /// </summary>
        public List<float> ListarParametros() => [.. Parametros];
        public ParametroTipoAplicacaoColheitaFlorestal Clone() => new(Parametros);
        /// <summary>
        /// Equal means the same values in the same order. EqualityComparer&lt;T&gt;.Default, as
        /// used by setters that compare before notifying, therefore treats a clone as unchanged.
        /// </summary>
        public override bool Equals(object? obj) => obj is ParametroTipoAplicacaoColheitaFlorestal outro && Parametros.SequenceEqual(outro.Parametros);
        /// <summary>
        /// Folds each value into a running hash that starts at 0. An empty list hashes to 0, and
        /// order matters, just as it does in Equals.
        /// </summary>
        public override int GetHashCode() => Parametros.Aggregate(0, HashCode.Combine);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.ModeloControlador
{
    /// <summary>
    /// Backed by byte so a member casts straight to IdentidadeTipoControlador.Tipo; for example,
    /// Nenhum is 0 and HarvesterManual is 1.
    /// </summary>
    public enum TipoControladorColheitaFlorestal : byte { Nenhum, HarvesterManual, SkidderManual, FellerManual, ForwarderManual }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.DispositivosControlando
{
    public static class RepositorioDispositivoControlandoColheitaFlorestal
    {
        public static async Task<AvisosDispositivoControlando> Alterar(Bus bus, IdentidadeDispositivo identidade, DispositivoControlando<ParametroTipoAplicacaoColheitaFlorestal> dispositivo)
        {
            // Rebuilds the untyped list from a copy of the typed parameters so the request carries
            // the edited values.
            dispositivo.ColecaoParametros = new(dispositivo.Parametros.ListarParametros());
            // The int reply is cast to the warning enum, where 0 is Nenhum.
            return (AvisosDispositivoControlando)await bus.Enviar<int>(new PedidoAlterarDispositivoControlando(identidade, dispositivo));
        }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.DispositivosAplicando
{
    public static class RepositorioDispositivoAplicandoColheitaFlorestal
    {
        public static async Task<Result<DispositivoAplicandoColheitaFlorestal, AvisosDispositivoAplicando>> Obter(Bus bus, IdentidadeDispositivo identidade, IdentidadeDispositivo identidadeAplicando)
        {
            // The reply is a Result holding either the untyped device or an int warning code.
            var resposta = await bus.Enviar<Result<DispositivoAplicando, int>>(new PedidoObterDispositivoAplicando(identidade, identidadeAplicando));
            if (!resposta.TryGetValue(out var dispositivo, out var aviso))
                return Result<DispositivoAplicandoColheitaFlorestal, AvisosDispositivoAplicando>.Failure((AvisosDispositivoAplicando)aviso);
            // The untyped collections are shared by reference. Each typed Metas wrapper copies its
            // list, and Parametros is created through ObterParametro, so edits to the typed parts
            // do not reach the shared collections until Alterar runs.
            return Result<DispositivoAplicandoColheitaFlorestal, AvisosDispositivoAplicando>.Success(new()
            {
                ColecaoMetaSensor = dispositivo.ColecaoMetaSensor,
                ColecaoMetaAlarme = dispositivo.ColecaoMetaAlarme,
                ColecaoMetaIndicador = dispositivo.ColecaoMetaIndicador,
                ColecaoParametros = dispositivo.ColecaoParametros,
                MetasSensor = new(dispositivo.ColecaoMetaSensor.ListaMetas),
                MetasAlarme = new(dispositivo.ColecaoMetaAlarme.ListaMetas),
                MetasIndicador = new(dispositivo.ColecaoMetaIndicador.ListaMetas),
                Parametros = dispositivo.ColecaoParametros.ObterParametro<ParametroTipoAplicacaoColheitaFlorestal>()
            });
        }

        public static async Task<AvisosDispositivoAplicando> Alterar(Bus bus, IdentidadeDispositivo identidade, DispositivoAplicandoColheitaFlorestal dispositivo)
        {
            // Each new ColecaoMeta wraps the typed Metas list itself, not a copy, while the
            // parameters go through ListarParametros, which copies.
            dispositivo.ColecaoMetaSensor = new(dispositivo.MetasSensor.Metas);
            dispositivo.ColecaoMetaAlarme = new(dispositivo.MetasAlarme.Metas);
            dispositivo.ColecaoMetaIndicador = new(dispositivo.MetasIndicador.Metas);
            dispositivo.ColecaoParametros = new(dispositivo.Parametros.ListarParametros());
            return (AvisosDispositivoAplicando)await bus.Enviar<int>(new PedidoAlterarDispositivoAplicando(identidade, dispositivo));
        }
    }
}

namespace Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal
{
    public abstract class ComandoColheitaFlorestal
    {
        public bool Ligado { get; set; }

        /// <summary>
        /// Requires the same runtime type, so a ComandoHarvesterManual and a ComandoSkidderManual
        /// with the same Ligado are not equal.
        /// </summary>
        public override bool Equals(object? obj) => obj?.GetType() == GetType() && ((ComandoColheitaFlorestal)obj).Ligado == Ligado;
        /// <summary>
        /// Uses only Ligado, which is consistent with Equals because equal objects always share
        /// Ligado.
        /// </summary>
        public override int GetHashCode() => Ligado.GetHashCode();
    }
}

namespace Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalNenhum
{
    public sealed class ComandoColheitaFlorestalNenhum : ComandoColheitaFlorestal
    {
        /// <summary>
        /// Clone copies Ligado into a new instance; each sibling command class does the same.
        /// </summary>
        public ComandoColheitaFlorestalNenhum Clone() => new() { Ligado = Ligado };
    }

    /// <summary>
    /// All five Avisos enums list the same members in the same order, so one int code reads alike
    /// under any of them.
    /// </summary>
    public enum AvisosColheitaFlorestalNenhum { Nenhum, DispositivoDesconhecido, TipoControladorIncompativel, SecaoInvalida }
}

namespace Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalHarvesterManual
{
    public sealed class ComandoHarvesterManual : ComandoColheitaFlorestal
    {
        public ComandoHarvesterManual Clone() => new() { Ligado = Ligado };
    }

    public enum AvisosHarvesterManual { Nenhum, DispositivoDesconhecido, TipoControladorIncompativel, SecaoInvalida }
}

namespace Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalSkidderManual
{
    public sealed class ComandoSkidderManual : ComandoColheitaFlorestal
    {
        public ComandoSkidderManual Clone() => new() { Ligado = Ligado };
    }

    public enum AvisosSkidderManual { Nenhum, DispositivoDesconhecido, TipoControladorIncompativel, SecaoInvalida }
}

namespace Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalFellerManual
{
    public sealed class ComandoFellerManual : ComandoColheitaFlorestal
    {
        public ComandoFellerManual Clone() => new() { Ligado = Ligado };
    }

    public enum AvisosFellerManual { Nenhum, DispositivoDesconhecido, TipoControladorIncompativel, SecaoInvalida }
}

namespace Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalForwarderManual
{
    public sealed class ComandoForwarderManual : ComandoColheitaFlorestal
    {
        public ComandoForwarderManual Clone() => new() { Ligado = Ligado };
    }

    /// <summary>
    /// As in the other four, the code 3 reads as SecaoInvalida here.
    /// </summary>
    public enum AvisosForwarderManual { Nenhum, DispositivoDesconhecido, TipoControladorIncompativel, SecaoInvalida }
}
