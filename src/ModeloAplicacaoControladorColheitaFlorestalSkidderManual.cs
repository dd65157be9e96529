/*
 * Holds the skidder-manual variant of the forest-harvest controller model, with its command and
 * the component identities for its position sensor and up to six section transistors. The
 * constructor creates a default command and an editable copy from Clone. The constructor also
 * creates empty component identities. Each lifecycle and change operation passes
 * AvisosSkidderManual or ComandoSkidderManual as type arguments to the generic base
 * implementation. ComandoAtual is refreshed only when the base reports a changed command, and
 * ComandoEditavel is what AlterarComando sends.
 */
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.ModeloControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.TiposAplicacao;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalSkidderManual;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Presentation.View;
using System.Threading;
using System.Threading.Tasks;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal;

public class ModeloAplicacaoControladorColheitaFlorestalSkidderManual : ModeloAplicacaoControladorColheitaFlorestal
{
    public ModeloAplicacaoControladorColheitaFlorestalSkidderManual(
        Bus bus,
        MessageDialog messageDialog,
        SynchronizationContext synchronizationContext) : base(bus, messageDialog, synchronizationContext)
    {
        ComandoAtual = new ComandoSkidderManual();
        // ComandoEditavel starts from a Clone of ComandoAtual rather than the same reference, so
        // it can be edited and sent without changing ComandoAtual, which only
        // ComandoControladorAlterado replaces.
        ComandoEditavel = ComandoAtual.Clone();
        SensorPosicao = new IdentidadeComponente();
        Transistor1 = new IdentidadeComponente();
        Transistor2 = new IdentidadeComponente();
        Transistor3 = new IdentidadeComponente();
        Transistor4 = new IdentidadeComponente();
        Transistor5 = new IdentidadeComponente();
        Transistor6 = new IdentidadeComponente();
    }

    /// <summary>
    /// Builds a new identity on every read from the application type and the SkidderManual code
    /// cast to a byte.
    /// </summary>
    public override IdentidadeTipoControlador IdentidadeTipoControlador => new IdentidadeTipoControlador(IdentidadeTipoAplicacao, (byte)TipoControladorColheitaFlorestal.SkidderManual);

    public override ComandoColheitaFlorestal ComandoColheitaFlorestal => ComandoAtual;

    public ComandoSkidderManual ComandoAtual { get; private set; }

    public ComandoSkidderManual ComandoEditavel { get; set; }

    public IdentidadeComponente SensorPosicao { get; set; }

    public IdentidadeComponente Transistor1 { get; set; }

    public IdentidadeComponente Transistor2 { get; set; }

    public IdentidadeComponente Transistor3 { get; set; }

    public IdentidadeComponente Transistor4 { get; set; }

    public IdentidadeComponente Transistor5 { get; set; }

    public IdentidadeComponente Transistor6 { get; set; }

    /// <summary>
    /// Maps the configured components onto the device: the position sensor always, then Transistor1
    /// to Transistor6 onto the first component of sections 0 to 5 in order. For example, with 3
    /// sections only Transistor1 to Transistor3 are assigned and the rest go unused. Sections past
    /// the sixth are left as they are.
    /// </summary>
    protected override void PreenchendoComponenteTeorico(DispositivoControlando<ParametroTipoAplicacaoColheitaFlorestal> dispositivoControlando)
    {
        dispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = SensorPosicao;

        if (dispositivoControlando.Secoes.Count > 0)
        {
            dispositivoControlando.Secoes[0].ComponenteTeorico1.IdentidadeComponente = Transistor1;
        }
        if (dispositivoControlando.Secoes.Count > 1)
        {
            dispositivoControlando.Secoes[1].ComponenteTeorico1.IdentidadeComponente = Transistor2;
        }
        if (dispositivoControlando.Secoes.Count > 2)
        {
            dispositivoControlando.Secoes[2].ComponenteTeorico1.IdentidadeComponente = Transistor3;
        }
        if (dispositivoControlando.Secoes.Count > 3)
        {
            dispositivoControlando.Secoes[3].ComponenteTeorico1.IdentidadeComponente = Transistor4;
        }
        if (dispositivoControlando.Secoes.Count > 4)
        {
            dispositivoControlando.Secoes[4].ComponenteTeorico1.IdentidadeComponente = Transistor5;
        }
        if (dispositivoControlando.Secoes.Count > 5)
        {
            dispositivoControlando.Secoes[5].ComponenteTeorico1.IdentidadeComponente = Transistor6;
        }
    }

    protected override async Task Inicializar()
    {
        // ControladorInicializado runs only when the generic base initialization, awaited through
        // WithSync, returns true. On false, the controller is not marked as initialized.
        if (await base.Inicializar<AvisosSkidderManual, ComandoSkidderManual, MetasSensorColheitaFlorestal, MetasAlarmeColheitaFlorestal, IndicadoresColheitaFlorestal, SensoresColheitaFlorestal>()
            .WithSync())
        {
            ControladorInicializado();
        }
    }

    protected override Task Finalizar()
    {
        // This and the following overrides carry no logic of their own and only pick the
        // skidder-manual message types for the shared base implementation.
        return base.Finalizar<AvisosSkidderManual>();
    }

    protected override Task AlterarCorteSecao()
    {
        return base.AlterarCorteSecao<AvisosSkidderManual>();
    }

    protected override Task AlterarComando()
    {
        // Sends the editable command, not ComandoAtual, so pending edits are what reach the
        // controller.
        return base.AlterarComando<ComandoSkidderManual>(ComandoEditavel);
    }

    protected override Task AlterarStatus()
    {
        return base.AlterarStatus<AvisosSkidderManual>();
    }

    protected override Task AlterarStatusSecao(object arg)
    {
        return base.AlterarStatusSecao<AvisosSkidderManual>(arg);
    }

    protected override Task AlterarParametros()
    {
        return base.AlterarParametros<AvisosSkidderManual>();
    }

    protected override Task AlterarContorno()
    {
        return base.AlterarContorno<AvisosSkidderManual>();
    }

    protected override Task AlterarLinha()
    {
        return base.AlterarLinha<AvisosSkidderManual>();
    }

    protected override Task AlterarReta()
    {
        return base.AlterarReta<AvisosSkidderManual>();
    }

    protected override Task PausarLinha()
    {
        return base.PausarLinha<AvisosSkidderManual>();
    }

    protected override Task CancelarLinha()
    {
        return base.CancelarLinha<AvisosSkidderManual>();
    }

    /// <summary>
    /// Adds nothing to the base behaviour.
    /// </summary>
    protected override void ControladorAlterado()
    {
        base.ControladorAlterado();
    }

    /// <summary>
    /// Only a ComandoSkidderManual replaces ComandoAtual, and it is stored as a Clone. Commands of
    /// any other type are ignored, and ComandoEditavel is left as it is.
    /// </summary>
    protected override void ComandoControladorAlterado<TComando>(TComando comando)
    {
        if (comando is ComandoSkidderManual comandoSkidderManual)
        {
            ComandoAtual = comandoSkidderManual.Clone();
        }
    }

    /// <summary>
    /// Nothing extra happens when the controller finishes.
    /// </summary>
    protected override void ControladorFinalizado()
    {
    }
}
