/*
 * Specializes the forest-harvest controller application model for the controller type whose enum
 * value is Nenhum. Each base operation is pinned to AvisosColheitaFlorestalNenhum or
 * ComandoColheitaFlorestalNenhum, with the shared forest-harvest sensor, alarm and indicator
 * types. ComandoEditavel is what AlterarComando sends, while ComandoAtual holds the last matching
 * command reported through ComandoControladorAlterado. Only a position sensor identity is copied
 * into the DispositivoControlando, and no section components are assigned.
 */
using System;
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
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalNenhum;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal;

public class ModeloAplicacaoControladorColheitaFlorestalNenhum(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext) : ModeloAplicacaoControladorColheitaFlorestal(bus, messageDialog, synchronizationContext)
{
    /// <summary>
    /// Rebuilt on every read from the application type identity and the Nenhum enum value cast to
    /// byte.
    /// </summary>
    public override IdentidadeTipoControlador IdentidadeTipoControlador => new (IdentidadeTipoAplicacao, (byte) TipoControladorColheitaFlorestal.Nenhum);

    public override ComandoColheitaFlorestal ComandoColheitaFlorestal => ComandoAtual;

    /// <summary>
    /// Also surfaced as ComandoColheitaFlorestal, so a change notifies both names. Assigning a
    /// value that Equals the current one raises no notification.
    /// </summary>
    public ComandoColheitaFlorestalNenhum ComandoAtual
    {
        get;
        private set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(nameof(ComandoColheitaFlorestal), nameof(ComandoAtual));
        }
    } = new ();

    /// <summary>
    /// Edited independently of ComandoAtual and sent only when AlterarComando runs.
    /// </summary>
    public ComandoColheitaFlorestalNenhum ComandoEditavel { get; set => OnPropriedadeAlterada(ref field, value, nameof(ComandoEditavel)); } = new ();

    public IdentidadeComponente SensorPosicao { get; set => OnPropriedadeAlterada(ref field, value, nameof(SensorPosicao)); } = new ();



    /// <summary>
    /// Only the position sensor is filled in. Sections, if any, keep whatever component identities
    /// they already hold.
    /// </summary>
    protected override void PreenchendoComponenteTeorico(DispositivoControlando<ParametroTipoAplicacaoColheitaFlorestal> dispositivoControlando)
    {
        dispositivoControlando.ComponenteTeoricoSensorPosicao.IdentidadeComponente = SensorPosicao;
    }

    protected override async Task Inicializar()
    {
        // ControladorInicializado is reached only when the generic base initialization returns
        // true.
        if (await base.Inicializar<AvisosColheitaFlorestalNenhum, ComandoColheitaFlorestalNenhum, MetasSensorColheitaFlorestal, MetasAlarmeColheitaFlorestal, IndicadoresColheitaFlorestal, SensoresColheitaFlorestal>().WithSync())
        {
            ControladorInicializado();
        }
    }

    protected override Task Finalizar() => base.Finalizar<AvisosColheitaFlorestalNenhum>();

    protected override Task AlterarCorteSecao() => base.AlterarCorteSecao<AvisosColheitaFlorestalNenhum>();

    /// <summary>
    /// The editable command is sent as is. ComandoAtual changes only when the controller reports a
    /// command back.
    /// </summary>
    protected override Task AlterarComando() => base.AlterarComando<ComandoColheitaFlorestalNenhum>(ComandoEditavel);

    protected override Task AlterarStatus() => base.AlterarStatus<AvisosColheitaFlorestalNenhum>();

    protected override Task AlterarStatusSecao(object? arg) => base.AlterarStatusSecao<AvisosColheitaFlorestalNenhum>(arg);

    protected override Task AlterarParametros() => base.AlterarParametros<AvisosColheitaFlorestalNenhum>();

    protected override Task AlterarContorno() => base.AlterarContorno<AvisosColheitaFlorestalNenhum>();

    protected override Task AlterarLinha() => base.AlterarLinha<AvisosColheitaFlorestalNenhum>();

    protected override Task AlterarReta() => base.AlterarReta<AvisosColheitaFlorestalNenhum>();

    protected override Task PausarLinha() => base.PausarLinha<AvisosColheitaFlorestalNenhum>();

    protected override Task CancelarLinha() => base.CancelarLinha<AvisosColheitaFlorestalNenhum>();

    protected override void ComandoControladorAlterado<TComando>(TComando comando)
    {
        // Any command not of type ComandoColheitaFlorestalNenhum is dropped. A match is stored as
        // its Clone() result through the ComandoAtual setter.
        if (comando is ComandoColheitaFlorestalNenhum comandoColheitaFlorestalNenhum)
        {
            ComandoAtual = comandoColheitaFlorestalNenhum.Clone();
        }
    }

    protected override void ControladorFinalizado()
    {
        
    }
}
