/*
 * Serves as the base view model for one controller type. It turns each user command into a Bus
 * request and shows the returned warning code, and it follows controller changes through Bus
 * events. Inicializar must succeed first: it stores the Controlador and the device session whose
 * identity every later request carries, and it subscribes to notification, device and command
 * events. Event handlers run through the SynchronizationContext with Send, and subclasses react
 * through abstract hooks. A Finalizar reply of 0 drops the subscriptions and the session, and
 * Dispose disables every command and drops the subscriptions.
 */
using System.ComponentModel;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloAplicacao;

public readonly record struct SessaoDispositivo(IdentidadeControlador Identidade);

public abstract class ModeloAplicacaoControlador : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Member names double as PropertyChanged names through Set; for example,
    /// Set(Atualizar.Sensores, ...) raises "Sensores".
    /// </summary>
    public enum Atualizar
    {
        MetasIndicador, MetasSensor, MetasAlarme, Indicadores, Sensores, Parametros, ParametrosEditavel,
        MetasIndicadorEditavel, MetasSensorEditavel, MetasAlarmeEditavel, PerspectiveMode, NavigationMode, UpdateFloorLines, TempoTotal
    }

    /// <summary>
    /// The default identity, serial 0, which marks the absence of an initialized session.
    /// </summary>
    public static readonly IdentidadeDispositivo Nenhum;

    private readonly SynchronizationContext _synchronizationContext;
    /// <summary>
    /// Kept so that Dispose can disable every command.
    /// </summary>
    private readonly List<SynchronizedCommand> _comandos = [];
    private readonly List<IDisposable> _assinaturas = [];

    protected ModeloAplicacaoControlador(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext)
    {
        Bus = bus;
        MessageDialog = messageDialog;
        _synchronizationContext = synchronizationContext;
        // Every command uses Forbid, so a second click while the same command's request is pending
        // is ignored. Only ComandoAlterarStatusSecao passes its command parameter on.
        ComandoInicializar = Comando(_ => Inicializar());
        ComandoFinalizar = Comando(_ => Finalizar());
        ComandoAlterarCorteSecao = Comando(_ => AlterarCorteSecao());
        ComandoAlterarComando = Comando(_ => AlterarComando());
        ComandoAlterarStatus = Comando(_ => AlterarStatus());
        ComandoAlterarStatusSecao = Comando(AlterarStatusSecao);
        ComandoAlterarParametros = Comando(_ => AlterarParametros());
        ComandoAlterarContorno = Comando(_ => AlterarContorno());
        ComandoAlterarLinha = Comando(_ => AlterarLinha());
        ComandoAlterarReta = Comando(_ => AlterarReta());
        ComandoPausarLinha = Comando(_ => PausarLinha());
        ComandoCancelarLinha = Comando(_ => CancelarLinha());
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public Bus Bus { get; }

    public MessageDialog MessageDialog { get; }

    public abstract IdentidadeTipoControlador IdentidadeTipoControlador { get; }

    /// <summary>
    /// Raises PropertyChanged only when the value differs. Controlador does not override Equals, so
    /// every new instance from a notification counts as a change.
    /// </summary>
    public Controlador? Controlador { get; protected set => OnPropriedadeAlterada(ref field, value, nameof(Controlador)); }

    public SessaoDispositivo SessaoDoDispositivo { get; private set; }

    /// <summary>
    /// Returns Nenhum before Inicializar succeeds and again after Finalizar.
    /// </summary>
    public IdentidadeDispositivo Identidade => SessaoDoDispositivo.Identidade.IdentidadeDispositivo;

    public ICommand ComandoInicializar { get; }
    public ICommand ComandoFinalizar { get; }
    public ICommand ComandoAlterarCorteSecao { get; }
    public ICommand ComandoAlterarComando { get; }
    public ICommand ComandoAlterarStatus { get; }
    public ICommand ComandoAlterarStatusSecao { get; }
    public ICommand ComandoAlterarParametros { get; }
    public ICommand ComandoAlterarContorno { get; }
    public ICommand ComandoAlterarLinha { get; }
    public ICommand ComandoAlterarReta { get; }
    public ICommand ComandoPausarLinha { get; }
    public ICommand ComandoCancelarLinha { get; }

    public void Dispose()
    {
        // Commands are disabled rather than removed, so bound controls show them as unavailable.
        foreach (var comando in _comandos) comando.Dispose();
        CancelarAssinaturas();
    }

    protected void OnPropertyChanged(params string[] nomes)
    {
        foreach (var nome in nomes) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nome));
    }

    protected void OnPropriedadeAlterada<T>(ref T field, T value, string nome)
    {
        // Compares before assigning, so equal values are neither stored nor announced.
        if (EqualityComparer<T>.Default.Equals(field, value)) return;
        field = value;
        OnPropertyChanged(nome);
    }

    protected void Set<T>(Atualizar atualizar, ref T field, T value) => OnPropriedadeAlterada(ref field, value, atualizar.ToString());

    protected abstract Task Inicializar();
    protected abstract Task Finalizar();
    protected abstract Task AlterarCorteSecao();
    protected abstract Task AlterarComando();
    protected abstract Task AlterarStatus();
    protected abstract Task AlterarStatusSecao(object? arg);
    protected abstract Task AlterarParametros();
    protected abstract Task AlterarContorno();
    protected abstract Task AlterarLinha();
    protected abstract Task AlterarReta();
    protected abstract Task PausarLinha();
    protected abstract Task CancelarLinha();

    protected abstract void ControladorInicializado();
    protected abstract void ControladorAlterado();
    protected abstract void SessaoDeTrabalhoAlterado();
    protected abstract void DispositivoAplicandoAlterado(DispositivoAplicando dispositivoAplicando);
    protected abstract void DispositivoControlandoAlterado(DispositivoControlando dispositivoControlando);
    protected abstract void ComandoControladorAlterado<TComando>(TComando comando);
    protected abstract void ControladorFinalizado();

    protected async Task<bool> Inicializar<TAvisos, TComando, TMetasSensor, TMetasAlarme, TIndicadores, TSensores>() where TAvisos : struct, Enum
    {
        // The reply holds either the Controlador or an int code that is read as TAvisos.
        var resposta = await Bus.Enviar<Result<Controlador, int>>(new PedidoInicializar(IdentidadeTipoControlador)).WithSync();
        if (!resposta.TryGetValue(out var controlador, out var aviso))
        {
            // On failure the warning is shown and no state changes, so later requests still carry
            // Nenhum as the identity.
            await Mostrar<TAvisos>(aviso).WithSync();
            return false;
        }

        // Controlador and session are set before subscribing, so the first handled event already
        // finds a session identity.
        Controlador = controlador;
        SessaoDoDispositivo = new(controlador.Identidade);
        Assinar<NotificacaoControlador>(notificacao =>
        {
            // Controlador is replaced before the hook runs, so the hooks read the new value.
            Controlador = notificacao.Controlador;
            if (notificacao.NovaSessaoDeTrabalho) SessaoDeTrabalhoAlterado();
            else ControladorAlterado();
        });
        // Subscriptions accumulate in _assinaturas until Finalizar succeeds or Dispose runs.
        Assinar<DispositivoAplicando>(DispositivoAplicandoAlterado);
        Assinar<DispositivoControlando>(DispositivoControlandoAlterado);
        Assinar<TComando>(ComandoControladorAlterado);
        return true;
    }

    protected async Task Finalizar<TAvisos>() where TAvisos : struct, Enum
    {
        // Operar always shows the reply, including Nenhum. Any nonzero code leaves the
        // subscriptions, session and Controlador as they were.
        if (await Operar<TAvisos>(Operacao.Finalizar).WithSync() != 0) return;
        CancelarAssinaturas();
        SessaoDoDispositivo = default;
        // Setting null raises PropertyChanged for Controlador before ControladorFinalizado runs.
        Controlador = null;
        ControladorFinalizado();
    }

    protected Task AlterarCorteSecao<TAvisos>() where TAvisos : struct, Enum => Operar<TAvisos>(Operacao.AlterarCorteSecao);
    /// <summary>
    /// Unlike the other operations, this one sends the command object as the argument and does not
    /// show the reply code.
    /// </summary>
    protected Task AlterarComando<TComando>(TComando comando) => Bus.Enviar<int>(new PedidoOperacao(Identidade, Operacao.AlterarComando, comando));
    protected Task AlterarStatus<TAvisos>() where TAvisos : struct, Enum => Operar<TAvisos>(Operacao.AlterarStatus);
    protected Task AlterarStatusSecao<TAvisos>(object? secao) where TAvisos : struct, Enum => Operar<TAvisos>(Operacao.AlterarStatusSecao, secao);
    protected Task AlterarParametros<TAvisos>() where TAvisos : struct, Enum => Operar<TAvisos>(Operacao.AlterarParametros);
    protected Task AlterarContorno<TAvisos>() where TAvisos : struct, Enum => Operar<TAvisos>(Operacao.AlterarContorno);
    protected Task AlterarLinha<TAvisos>() where TAvisos : struct, Enum => Operar<TAvisos>(Operacao.AlterarLinha);
    protected Task AlterarReta<TAvisos>() where TAvisos : struct, Enum => Operar<TAvisos>(Operacao.AlterarReta);
    protected Task PausarLinha<TAvisos>() where TAvisos : struct, Enum => Operar<TAvisos>(Operacao.PausarLinha);
    protected Task CancelarLinha<TAvisos>() where TAvisos : struct, Enum => Operar<TAvisos>(Operacao.CancelarLinha);

    protected async Task<DispositivoControlando<TParametro>?> ObterDispositivoControlando<TParametro>()
    {
        // Without a session no request is sent at all.
        if (Identidade == Nenhum) return null;
        var dispositivo = await Bus.Enviar<DispositivoControlando?>(new PedidoObterDispositivoControlando(Identidade)).WithSync();
        if (dispositivo is null) return null;
        // Collections and sections are shared with the reply by reference; only Parametros is
        // newly built, through ObterParametro.
        return new()
        {
            ColecaoParametros = dispositivo.ColecaoParametros,
            ComponenteTeoricoSensorPosicao = dispositivo.ComponenteTeoricoSensorPosicao,
            Secoes = dispositivo.Secoes,
            Parametros = dispositivo.ColecaoParametros.ObterParametro<TParametro>()
        };
    }

    private SynchronizedCommand Comando(Func<object?, Task> acao)
    {
        var comando = new SynchronizedCommand(acao, SynchronizationBehavior.Forbid, true);
        _comandos.Add(comando);
        return comando;
    }

    private void Assinar<TEvento>(Action<TEvento> acao) =>
        _assinaturas.Add(Bus.Assinar<TEvento>(evento => _synchronizationContext.Send(_ => acao(evento), null)));

    private void CancelarAssinaturas()
    {
        foreach (var assinatura in _assinaturas) assinatura.Dispose();
        // Clearing lets a later Inicializar start from an empty list and stops a second call from
        // disposing the same subscriptions again.
        _assinaturas.Clear();
    }

    private async Task<int> Operar<TAvisos>(Operacao operacao, object? argumento = null) where TAvisos : struct, Enum
    {
        // Every operation is addressed to the current session's device identity.
        var aviso = await Bus.Enviar<int>(new PedidoOperacao(Identidade, operacao, argumento)).WithSync();
        await Mostrar<TAvisos>(aviso).WithSync();
        return aviso;
    }

    private Task Mostrar<TAvisos>(int aviso) where TAvisos : struct, Enum =>
        MessageDialog.ShowAsync(Enum.ToObject(typeof(TAvisos), aviso).ToString()!);
}
