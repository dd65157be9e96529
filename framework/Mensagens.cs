/*
 * Defines the identity values and message records exchanged over the Bus between the controller
 * models and the controller side. Identities are record structs or records, so they compare by
 * value, and a default IdentidadeDispositivo with serial 0 serves as the no-device marker.
 * Controlador bundles identity, status, configuration and sections. NotificacaoControlador carries
 * a replacement Controlador plus a flag saying whether a new work session began. Operation
 * requests carry a device identity, an Operacao code and an optional argument.
 */
using System.Text.Json;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Mathematics.Model.Dimensions.Speed;

namespace Solribex.Maquina.Mensagens
{
    /// <summary>
    /// The default value has NumeroSerie 0, which is the value ModeloAplicacaoControlador.Nenhum
    /// holds.
    /// </summary>
    public readonly record struct IdentidadeDispositivo(uint NumeroSerie);
}

namespace Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados
{
    /// <summary>
    /// A record class, so two instances with the same Porta are equal; Porta defaults to 0.
    /// </summary>
    public sealed record IdentidadeComponente(byte Porta = 0);
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados
{
    public readonly record struct IdentidadeTipoAplicacao(byte Codigo);
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados
{
    /// <summary>
    /// Equality needs both the application type and the controller type byte to match, as the
    /// Single lookup in Program relies on.
    /// </summary>
    public readonly record struct IdentidadeTipoControlador(IdentidadeTipoAplicacao TipoAplicacao, byte Tipo);
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados
{
    public sealed class ComponenteTeorico
    {
        /// <summary>
        /// Stays null until a component is assigned.
        /// </summary>
        public IdentidadeComponente? IdentidadeComponente { get; set; }
    }

    public sealed class Secao
    {
        public ComponenteTeorico ComponenteTeorico1 { get; set; } = new();
    }

    public sealed record ColecaoParametroTipoAplicacao(List<float> ListaParametros)
    {
        /// <summary>
        /// Builds T through its constructor that takes a List&lt;float&gt;, passing this record's
        /// list. ParametroTipoAplicacaoColheitaFlorestal copies that list, so the result does not
        /// share it. A T without such a constructor makes Activator throw MissingMethodException.
        /// </summary>
        public T ObterParametro<T>() => (T)Activator.CreateInstance(typeof(T), ListaParametros)!;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados
{
    /// <summary>
    /// Record equality compares ListaMetas by reference, not by contents.
    /// </summary>
    public sealed record ColecaoMeta(List<float> ListaMetas);
}

namespace Solribex.Maquina.Controladores.Mensagens.Controladores
{
    public readonly record struct IdentidadeControlador(IdentidadeDispositivo IdentidadeDispositivo, IdentidadeTipoControlador IdentidadeTipoControlador);

    public sealed record ColecaoValorIndicador(List<float> ListaIndicadores);

    public sealed record SessaoDeTrabalho(ColecaoValorIndicador ColecaoValorIndicador);

    public sealed record StatusControlador(List<float> Sensores, KilometerPerHour Velocidade);

    /// <summary>
    /// The constructor parameter names match the property names, which lets System.Text.Json
    /// rebuild the object through this constructor in Controlador.Clone.
    /// </summary>
    public sealed class ConfiguracaoControlador(SessaoDeTrabalho sessaoDeTrabalho, bool configurado, string licenca,
        ColecaoMeta colecaoMetaSensor, ColecaoMeta colecaoMetaAlarme, ColecaoMeta colecaoMetaIndicador,
        ColecaoParametroTipoAplicacao colecaoParametroTipoAplicacao, uint identidadeMicrocontrolador)
    {
        public SessaoDeTrabalho SessaoDeTrabalho { get; } = sessaoDeTrabalho;
        public bool Configurado { get; } = configurado;
        public string Licenca { get; } = licenca;
        public ColecaoMeta ColecaoMetaSensor { get; } = colecaoMetaSensor;
        public ColecaoMeta ColecaoMetaAlarme { get; } = colecaoMetaAlarme;
        public ColecaoMeta ColecaoMetaIndicador { get; } = colecaoMetaIndicador;
        public ColecaoParametroTipoAplicacao ColecaoParametroTipoAplicacao { get; } = colecaoParametroTipoAplicacao;
        public uint IdentidadeMicrocontrolador { get; } = identidadeMicrocontrolador;

        public T ObterParametro<T>() => ColecaoParametroTipoAplicacao.ObterParametro<T>();
    }

    public sealed class Controlador(IdentidadeControlador identidade, StatusControlador statusControlador, ConfiguracaoControlador configuracaoControlador, params Secao[] secoes)
    {
        public IdentidadeControlador Identidade { get; } = identidade;
        public StatusControlador StatusControlador { get; } = statusControlador;
        public ConfiguracaoControlador ConfiguracaoControlador { get; } = configuracaoControlador;
        public Secao[] Secoes { get; } = secoes;

        /// <summary>
        /// Makes a deep copy by a JSON round trip, so the result shares no objects with the source.
        /// Every type involved must serialize and be rebuildable through constructors whose
        /// parameter names match its properties.
        /// </summary>
        public Controlador Clone() => JsonSerializer.Deserialize<Controlador>(JsonSerializer.Serialize(this))!;
    }

    public sealed record PedidoInicializar(IdentidadeTipoControlador IdentidadeTipoControlador);

    /// <summary>
    /// Finalizar is 0; the chosen value travels in PedidoOperacao.Operacao.
    /// </summary>
    public enum Operacao { Finalizar, AlterarCorteSecao, AlterarComando, AlterarStatus, AlterarStatusSecao, AlterarParametros, AlterarContorno, AlterarLinha, AlterarReta, PausarLinha, CancelarLinha }

    public sealed record PedidoOperacao(IdentidadeDispositivo IdentidadeDispositivo, Operacao Operacao, object? Argumento);

    /// <summary>
    /// NovaSessaoDeTrabalho decides which model hook runs after the Controlador is replaced.
    /// </summary>
    public sealed record NotificacaoControlador(Controlador Controlador, bool NovaSessaoDeTrabalho);
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados
{
    public sealed class InformacaoShapePonto;

    public sealed class InformacaoShapePoligono;
}
