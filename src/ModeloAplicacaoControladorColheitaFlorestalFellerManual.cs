/*
 * Model for the Feller manual controller type, which fixes the generic base operations to the
 * Feller notice and command types. Each operation override only forwards to a base generic method,
 * so the requests and the replies shown are handled in the base class. ComandoEditavel is the
 * command AlterarComando sends. ComandoAtual changes only through ComandoControladorAlterado,
 * which stores a copy. PreenchendoComponenteTeorico copies the chosen sensor and transistor
 * identities into a device.
 */
using System.Threading;
using System.Threading.Tasks;
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.ModeloControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.TiposAplicacao;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalFellerManual;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal;

public class ModeloAplicacaoControladorColheitaFlorestalFellerManual(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext) : ModeloAplicacaoControladorColheitaFlorestal(bus, messageDialog, synchronizationContext)
{
    /// <summary>
    /// Built anew on each read from the base application type and the FellerManual value cast to a
    /// byte.
    /// </summary>
    public override IdentidadeTipoControlador IdentidadeTipoControlador => new (IdentidadeTipoAplicacao, (byte) TipoControladorColheitaFlorestal.FellerManual);

    public override ComandoColheitaFlorestal ComandoColheitaFlorestal => ComandoAtual;

    public ComandoFellerManual ComandoAtual
    {
        get;
        private set
        {
            // object.Equals makes this a no-op that raises no notification in three cases: the
            // same instance, two nulls, or a value that ComandoFellerManual's Equals accepts.
            if (Equals(field, value))
                return;

            field = value;
            // Both names are raised because ComandoColheitaFlorestal returns this property, so
            // bindings on either one see the change.
            OnPropertyChanged(nameof(ComandoColheitaFlorestal), nameof(ComandoAtual));
        }
    } = new ();

    /// <summary>
    /// Editing this object leaves ComandoAtual as it is. AlterarComando passes this very instance
    /// to the base, not a copy.
    /// </summary>
    public ComandoFellerManual ComandoEditavel { get; set => OnPropriedadeAlterada(ref field, value, nameof(ComandoEditavel)); } = new();

    public IdentidadeComponente SensorPosicao { get; set => OnPropriedadeAlterada(ref field, value, nameof(SensorPosicao)); } = new ();

    public IdentidadeComponente Transistor1 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor1)); } = new();

    public IdentidadeComponente Transistor2 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor2)); } = new();

    public IdentidadeComponente Transistor3 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor3)); } = new();

    public IdentidadeComponente Transistor4 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor4)); } = new();

    public IdentidadeComponente Transistor5 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor5)); } = new();

    public IdentidadeComponente Transistor6 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor6)); } = new();

    /// <summary>
    /// Section i gets Transistor(i+1) for i from 0 to 5, but only if the device has that section.
    /// With 3 sections, Transistor4 to Transistor6 go unused. With 7 sections, the seventh is not
    /// touched here. The position sensor is set whatever the section count.
    /// </summary>
    protected override void PreenchendoComponenteTeorico(DispositivoControlando<ParametroTipoAplicacaoColheitaFlorestal> dispositivoControlando)
    {
        dispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = SensorPosicao;

        if (dispositivoControlando.Secoes.Count > 0)
            dispositivoControlando.Secoes[0].ComponenteTeorico1.IdentidadeComponente = Transistor1;
        if (dispositivoControlando.Secoes.Count > 1)
            dispositivoControlando.Secoes[1].ComponenteTeorico1.IdentidadeComponente = Transistor2;
        if (dispositivoControlando.Secoes.Count > 2)
            dispositivoControlando.Secoes[2].ComponenteTeorico1.IdentidadeComponente = Transistor3;
        if (dispositivoControlando.Secoes.Count > 3)
            dispositivoControlando.Secoes[3].ComponenteTeorico1.IdentidadeComponente = Transistor4;
        if (dispositivoControlando.Secoes.Count > 4)
            dispositivoControlando.Secoes[4].ComponenteTeorico1.IdentidadeComponente = Transistor5;
        if (dispositivoControlando.Secoes.Count > 5)
            dispositivoControlando.Secoes[5].ComponenteTeorico1.IdentidadeComponente = Transistor6;
    }

    protected override async Task Inicializar()
    {
        // The type arguments name the Feller notice and command types and the forestry goal,
        // indicator and sensor types. ControladorInicializado runs only when the base returns
        // true, and WithSync brings the continuation back to the captured context before it runs.
        if (await base.Inicializar<AvisosFellerManual, ComandoFellerManual, MetasSensorColheitaFlorestal, MetasAlarmeColheitaFlorestal, IndicadoresColheitaFlorestal, SensoresColheitaFlorestal>().WithSync())
        {
            ControladorInicializado();
        }
    }

    /// <summary>
    /// Every operation below forwards to the base with AvisosFellerManual as the notice type. Only
    /// AlterarComando differs: it gives the edited command instead.
    /// </summary>
    protected override Task Finalizar() => base.Finalizar<AvisosFellerManual>();

    protected override Task AlterarCorteSecao() => base.AlterarCorteSecao<AvisosFellerManual>();

    protected override Task AlterarComando() => base.AlterarComando<ComandoFellerManual>(ComandoEditavel);

    protected override Task AlterarStatus() => base.AlterarStatus<AvisosFellerManual>();

    protected override Task AlterarStatusSecao(object? arg) => base.AlterarStatusSecao<AvisosFellerManual>(arg);

    protected override Task AlterarParametros() => base.AlterarParametros<AvisosFellerManual>();

    protected override Task AlterarContorno() => base.AlterarContorno<AvisosFellerManual>();

    protected override Task AlterarLinha() => base.AlterarLinha<AvisosFellerManual>();

    protected override Task AlterarReta() => base.AlterarReta<AvisosFellerManual>();

    protected override Task PausarLinha() => base.PausarLinha<AvisosFellerManual>();

    protected override Task CancelarLinha() => base.CancelarLinha<AvisosFellerManual>();

    protected override void ComandoControladorAlterado<TComando>(TComando comando)
    {
        // A command of any other type leaves ComandoAtual unchanged.
        if (comando is ComandoFellerManual comandoFellerManual)
        {
            // Storing a clone keeps later changes to the received object away from ComandoAtual.
            // The setter raises notifications only if the clone is not equal to the current
            // command.
            ComandoAtual = comandoFellerManual.Clone();
        }
    }

    /// <summary>
    /// Left empty, since this model keeps nothing of its own to clear at this hook.
    /// </summary>
    protected override void ControladorFinalizado()
    {
    }
}
