/*
 * Specializes the forest-harvest controller application model for the manual harvester controller
 * type. Each base operation is pinned to AvisosHarvesterManual or ComandoHarvesterManual, with the
 * shared forest-harvest sensor, alarm and indicator types. Two commands are kept apart:
 * ComandoEditavel is what the user edits and what AlterarComando sends, while ComandoAtual holds
 * the last command reported back through ComandoControladorAlterado. The selected position sensor
 * and six transistor identities are copied into a DispositivoControlando when the base calls
 * PreenchendoComponenteTeorico.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.ModeloControlador;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.TiposAplicacao;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalHarvesterManual;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal;

public class ModeloAplicacaoControladorColheitaFlorestalHarvesterManual(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext) : ModeloAplicacaoControladorColheitaFlorestal(bus, messageDialog, synchronizationContext)
{
    /// <summary>
    /// A new identity is built on every read, pairing the application type identity with the
    /// HarvesterManual enum value cast to byte.
    /// </summary>
    public override IdentidadeTipoControlador IdentidadeTipoControlador => new (IdentidadeTipoAplicacao, (byte) TipoControladorColheitaFlorestal.HarvesterManual);

    /// <summary>
    /// Exposes ComandoAtual through the base-typed property, so both names refer to the same
    /// object.
    /// </summary>
    public override ComandoColheitaFlorestal ComandoColheitaFlorestal => ComandoAtual;

    public ComandoHarvesterManual ComandoAtual
    {
        get;
        // Assigning a value that Equals the current one raises nothing. Otherwise both
        // ComandoColheitaFlorestal and ComandoAtual are notified, because the base-typed property
        // reads this one and bindings on it would otherwise go stale.
        private set
        {
            if (Equals(field, value))
                return;

            field = value;
            OnPropertyChanged(nameof(ComandoColheitaFlorestal), nameof(ComandoAtual)); 
        }
    } = new ();

    /// <summary>
    /// Separate from ComandoAtual, so edits stay local until AlterarComando sends them.
    /// </summary>
    public ComandoHarvesterManual ComandoEditavel { get; set => OnPropriedadeAlterada(ref field, value, nameof(ComandoEditavel)); } = new();

    public IdentidadeComponente SensorPosicao { get; set => OnPropriedadeAlterada(ref field, value, nameof(SensorPosicao)); } = new ();

    public IdentidadeComponente Transistor1 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor1)); } = new();

    public IdentidadeComponente Transistor2 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor2)); } = new();

    public IdentidadeComponente Transistor3 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor3)); } = new();

    public IdentidadeComponente Transistor4 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor4)); } = new();

    public IdentidadeComponente Transistor5 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor5)); } = new();

    public IdentidadeComponente Transistor6 { get; set => OnPropriedadeAlterada(ref field, value, nameof(Transistor6)); } = new();

    /// <summary>
    /// Section N receives TransistorN+1 in its first theoretical component, guarded by the section
    /// count. For example, with 3 sections Transistor1 to Transistor3 are assigned and Transistor4
    /// to Transistor6 are ignored. Sections past the sixth get nothing here.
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
        // ControladorInicializado runs only when the generic base initialization reports true. On
        // false, the step is skipped.
        if (await base.Inicializar<AvisosHarvesterManual, ComandoHarvesterManual, MetasSensorColheitaFlorestal, MetasAlarmeColheitaFlorestal, IndicadoresColheitaFlorestal, SensoresColheitaFlorestal>().WithSync())
        {
            ControladorInicializado();
        }
    }

    protected override Task Finalizar() => base.Finalizar<AvisosHarvesterManual>();

    protected override Task AlterarCorteSecao() => base.AlterarCorteSecao<AvisosHarvesterManual>();

    /// <summary>
    /// Sends the editable command, not ComandoAtual. The displayed current command changes only
    /// when the controller reports back.
    /// </summary>
    protected override Task AlterarComando() => base.AlterarComando<ComandoHarvesterManual>(ComandoEditavel);

    protected override Task AlterarStatus() => base.AlterarStatus<AvisosHarvesterManual>();

    protected override Task AlterarStatusSecao(object? arg) => base.AlterarStatusSecao<AvisosHarvesterManual>(arg);

    protected override Task AlterarParametros() => base.AlterarParametros<AvisosHarvesterManual>();

    protected override Task AlterarContorno() => base.AlterarContorno<AvisosHarvesterManual>();

    protected override Task AlterarLinha() => base.AlterarLinha<AvisosHarvesterManual>();

    protected override Task AlterarReta() => base.AlterarReta<AvisosHarvesterManual>();

    protected override Task PausarLinha() => base.PausarLinha<AvisosHarvesterManual>();

    protected override Task CancelarLinha() => base.CancelarLinha<AvisosHarvesterManual>();

    protected override void ControladorAlterado()
    {
        base.ControladorAlterado();
    }

    protected override void ComandoControladorAlterado<TComando>(TComando comando)
    {
        // Commands of any other type are ignored. A match stores the result of Clone() rather than
        // the received object, and then goes through the ComandoAtual setter's equality check and
        // notifications.
        if (comando is ComandoHarvesterManual comandoHarvesterManual)
        {
            ComandoAtual = comandoHarvesterManual.Clone();
        }
    }


    protected override void ControladorFinalizado()
    {
        
    }
}
