/*
 * An abstract view model that holds two sets of controller data: confirmed copies of the goal
 * collections (MetasIndicador, MetasSensor, MetasAlarme) and Parametros, and editable clones of
 * each that the UI can change. Base-class callbacks keep them in step. ControladorInicializado
 * builds everything from the controller configuration, ControladorAlterado refreshes live sensor
 * and indicator values, and the device callbacks rebuild goals or parameters. Three commands send
 * the editable clones over the Bus through the device repositories and show the returned notices
 * in a MessageDialog. Subclasses supply ComandoColheitaFlorestal and PreenchendoComponenteTeorico.
 */
namespace Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal;

using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.TiposAplicacao;

using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;

using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

using Controladores.Mensagens.ColheitaFlorestal;
using System.Windows.Input;
using Framework.Aplicacao.Messaging;
using Presentation.View;
using Mathematics.Model.Dimensions.Time;

public abstract class ModeloAplicacaoControladorColheitaFlorestal : ModeloAplicacaoControlador, System.IDisposable
{
  /// <summary>
  /// Threshold for UpdateFloorLines in ControladorAlterado: a speed of 1.4 gives false, while 1.5
  /// or more gives true. Because the test is negated, a NaN speed also gives true.
  /// </summary>
  private const float VelocidadeMinima = 1.5f;

  private MetasIndicadorColheitaFlorestal _metasIndicador;
  private MetasSensorColheitaFlorestal _metasSensor;
  private MetasAlarmeColheitaFlorestal _metasAlarme;
  private IndicadoresColheitaFlorestal _indicadores;
  private SensoresColheitaFlorestal _sensores;
  private ParametroTipoAplicacaoColheitaFlorestal _parametros;
  /// <summary>
  /// The Editavel fields hold the copies the commands send. The non-editable ones reflect what the
  /// controller or device last reported.
  /// </summary>
  private ParametroTipoAplicacaoColheitaFlorestal _parametrosEditavel;
  private MetasIndicadorColheitaFlorestal _metasIndicadorEditavel;
  private MetasSensorColheitaFlorestal _metasSensorEditavel;
  private MetasAlarmeColheitaFlorestal _metasAlarmeEditavel;
  private bool _perspectiveMode;
  private bool _navigationMode;
  private bool _updateFloorLines;
  private Second? _tempoTotal;

  public abstract ComandoColheitaFlorestal ComandoColheitaFlorestal { get; }

  protected ModeloAplicacaoControladorColheitaFlorestal(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizationContext)
    : base(bus, messageDialog, synchronizationContext)
  {
    // Each command wraps one private async method below. Dispose casts these properties back to
    // SynchronizedCommand, so they must stay of that type.
    ComandoAlteraComponentes = new SynchronizedCommand(ComandoAlterarComponentesColheitaFlorestal, SynchronizationBehavior.Forbid, true);
    ComandoAlteraParametro = new SynchronizedCommand(ComandoAlterarParametroColheitaFlorestal, SynchronizationBehavior.Forbid, true);
    ComandoAlteraMetas = new SynchronizedCommand(ComandoAlteraMetasColheitaFlorestal, SynchronizationBehavior.Forbid, true);

    // Everything starts empty so bindings see non-null objects before ControladorInicializado
    // replaces them with controller data.
    MetasIndicador = new();
    MetasSensor = new();
    MetasAlarme = new();
    Indicadores = new();
    Sensores = new();
    Parametros = new();
    MetasIndicadorEditavel = new();
    MetasSensorEditavel = new();
    MetasAlarmeEditavel = new();
    ParametrosEditavel = new();

    // Both collections are created once here and never reassigned, since they have getters only.
    // Nothing in this class fills them.
    ColecaoDeInformacaoShapePontos = new();
    ColecaoDeInformacaoShapePolinogos = new();
  }

  #region Propriedades

  public MetasIndicadorColheitaFlorestal MetasIndicador

  {
    get => _metasIndicador;

    private set => Set(Atualizar.MetasIndicador,
                       ref _metasIndicador, value);
  }

  public MetasSensorColheitaFlorestal MetasSensor
  {
    get => _metasSensor;

    private set => Set(Atualizar.MetasSensor,
                       ref _metasSensor, value);
  }

  public MetasAlarmeColheitaFlorestal MetasAlarme
  {
    get => _metasAlarme;

    private set => Set(Atualizar.MetasAlarme,
                       ref _metasAlarme, value);
  }

  public IndicadoresColheitaFlorestal Indicadores
  {
    get => _indicadores;

    private set => Set(Atualizar.Indicadores,
                       ref _indicadores, value);
  }

  public SensoresColheitaFlorestal Sensores
  {
    get => _sensores;

    private set => Set(Atualizar.Sensores,
                       ref _sensores, value);
  }

  public ParametroTipoAplicacaoColheitaFlorestal Parametros
  {
    get => _parametros;

    // Unlike the other confirmed values, this setter is protected, so subclasses can replace the
    // parameters directly.
    protected set => Set(Atualizar.Parametros,
                       ref _parametros, value);
  }

  public ParametroTipoAplicacaoColheitaFlorestal ParametrosEditavel
  {
    get => _parametrosEditavel;

    // Public setters let the UI swap in a whole edited object. The commands read whatever instance
    // is current when they run.
    set => Set(Atualizar.ParametrosEditavel,
               ref _parametrosEditavel, value);
  }

  public MetasIndicadorColheitaFlorestal MetasIndicadorEditavel

 {
    get => _metasIndicadorEditavel;

    set => Set(Atualizar.MetasIndicadorEditavel,
               ref _metasIndicadorEditavel, value);
  }

  public MetasSensorColheitaFlorestal MetasSensorEditavel
  {
    get => _metasSensorEditavel;

    set => Set(Atualizar.MetasSensorEditavel,
               ref _metasSensorEditavel, value);
  }

  public MetasAlarmeColheitaFlorestal MetasAlarmeEditavel
  {
    get => _metasAlarmeEditavel;

    set => Set(Atualizar.MetasAlarmeEditavel,
               ref _metasAlarmeEditavel, value);
  }

  public ICommand ComandoAlteraParametro { get; }

  public ICommand ComandoAlteraMetas { get; }
  public ICommand ComandoAlteraComponentes { get; }

  public bool PerspectiveMode
  {
    get => _perspectiveMode;

    private set => Set(Atualizar.PerspectiveMode,
                       ref _perspectiveMode, value);
  }

  public bool NavigationMode
  {
    get => _navigationMode;

    private set => Set(Atualizar.NavigationMode,
                       ref _navigationMode, value);
  }

  public bool UpdateFloorLines
  {
    get => _updateFloorLines;

    // The value is recomputed on every ControladorAlterado, so an outside write lasts only until
    // the next controller change.
    set => Set(Atualizar.UpdateFloorLines,
               ref _updateFloorLines, value);
  }

  public ObservableCollection<InformacaoShapePonto> ColecaoDeInformacaoShapePontos { get; }

  public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePolinogos { get; }

  public Second? TempoTotal
  {
    get => _tempoTotal;

    private set => Set(Atualizar.TempoTotal,
                       ref _tempoTotal, value);
  }

  #endregion

  #region Methods

  /// <summary>
  /// The class lists System.IDisposable itself, so interface calls reach this method. It disposes
  /// the three commands it created before handing off to the base Dispose.
  /// </summary>
  public new void Dispose()
  {
    ((SynchronizedCommand)ComandoAlteraParametro).Dispose();
    ((SynchronizedCommand)ComandoAlteraMetas).Dispose();
    ((SynchronizedCommand)ComandoAlteraComponentes).Dispose();
    base.Dispose();
  }

  /// <summary>
  /// Turning perspective on forces navigation on, and navigation is set first so observers of
  /// PerspectiveMode already see it true. Turning perspective off leaves navigation as it was. For
  /// example, true → (nav true, persp true), then false → (nav true, persp false).
  /// </summary>
  public void SetPerspectiveMode(bool perspectiveMode)
  {
    if (perspectiveMode)
    {
      NavigationMode = true;
      PerspectiveMode = true;
    }
    else
    {
      PerspectiveMode = false;
    }
  }

  public void SetNavigationMode(bool navigationMode)
  {
    // While perspective is on, navigation requests are ignored, so navigation stays true until
    // SetPerspectiveMode(false) is called.
    if (PerspectiveMode) return;
    NavigationMode = navigationMode;
  }

  /// <summary>
  /// Controlador is assumed to be set by the time this callback runs. The confirmed values are
  /// loaded first and the editable ones are cloned from them, so both sets start equal. Floor lines
  /// stay off until the first ControladorAlterado.
  /// </summary>
  protected override void ControladorInicializado()
  {
    MetasIndicador = new(Controlador!.ConfiguracaoControlador.ColecaoMetaIndicador.ListaMetas);

    MetasSensor = new(Controlador.ConfiguracaoControlador.ColecaoMetaSensor.ListaMetas);

    MetasAlarme = new(Controlador.ConfiguracaoControlador.ColecaoMetaAlarme.ListaMetas);

    Indicadores = new(Controlador.ConfiguracaoControlador.SessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores);

    Sensores = new(Controlador.StatusControlador.Sensores);

    Parametros = Controlador.ConfiguracaoControlador.ObterParametro<ParametroTipoAplicacaoColheitaFlorestal>();

    MetasIndicadorEditavel = MetasIndicador.Clone();

    MetasSensorEditavel = MetasSensor.Clone();

    MetasAlarmeEditavel = MetasAlarme.Clone();

    ParametrosEditavel = Parametros.Clone();

    UpdateFloorLines = false;
  }

  protected override void ControladorAlterado()
  {
    // Sensors and indicators are updated in place rather than replaced, so existing references to
    // these objects stay valid. Goals and parameters are not touched here.
    Sensores.SubstituirValores(Controlador!.StatusControlador.Sensores);

    Indicadores.SubstituirValores(Controlador.ConfiguracaoControlador.SessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores);

    // Example: at speed 0.8, 0.8 < 1.5 is true and negates to false, so floor lines are not
    // updated.
    UpdateFloorLines = !(Controlador.StatusControlador.Velocidade.Value < VelocidadeMinima);
  }

  protected override void SessaoDeTrabalhoAlterado()
  {
    // A new session replaces the whole indicator object instead of updating its values in place.
    Indicadores = new(Controlador!.ConfiguracaoControlador.SessaoDeTrabalho.ColecaoValorIndicador.ListaIndicadores);
  }

  /// <summary>
  /// Only the confirmed goals change here. The editable copies keep any pending edits.
  /// </summary>
  protected override void DispositivoAplicandoAlterado(DispositivoAplicando dispositivoAplicando)
  {
    MetasIndicador = new(dispositivoAplicando.ColecaoMetaIndicador.ListaMetas);

    MetasSensor = new(dispositivoAplicando.ColecaoMetaSensor.ListaMetas);

    MetasAlarme = new(dispositivoAplicando.ColecaoMetaAlarme.ListaMetas);
  }

  protected override void DispositivoControlandoAlterado(DispositivoControlando dispositivoControlando)
  {
    if (Controlador is null) return;

    // This reads the controller's parameters before the device's new ones are applied, so the
    // comparison below detects a real change.
    var parametroAnterior = Controlador.ConfiguracaoControlador.ObterParametro<ParametroTipoAplicacaoColheitaFlorestal>();

    Parametros = new(dispositivoControlando.ColecaoParametros.ListaParametros);
    // Resetting the editable copy discards unsaved parameter edits whenever the device reports
    // parameters.
    ParametrosEditavel = Parametros.Clone();

    // When the parameters differ, Controlador is rebuilt from a clone. Identity, status, sections
    // and every configuration field are kept, except that the parameter collection now comes from
    // the new Parametros. When they are equal, Controlador is left as is.
    if (!parametroAnterior.Equals(Parametros))
    {
      var controladorClone = Controlador.Clone();

      Controlador = new
      (
        controladorClone.Identidade,
        controladorClone.StatusControlador,
        new
        (
          sessaoDeTrabalho: controladorClone.ConfiguracaoControlador.SessaoDeTrabalho,
          configurado: controladorClone.ConfiguracaoControlador.Configurado,
          licenca: controladorClone.ConfiguracaoControlador.Licenca,
          controladorClone.ConfiguracaoControlador.ColecaoMetaSensor,
          controladorClone.ConfiguracaoControlador.ColecaoMetaAlarme,
          controladorClone.ConfiguracaoControlador.ColecaoMetaIndicador,
          colecaoParametroTipoAplicacao: new(Parametros.ListarParametros()),
          controladorClone.ConfiguracaoControlador.IdentidadeMicrocontrolador
        ),
        controladorClone.Secoes.ToArray()
      );
    }
  }

  /// <summary>
  /// If no device is found, the method returns without showing anything. Otherwise the editable
  /// parameters are assigned to the device and sent, and the repository's notices are shown
  /// whatever their outcome.
  /// </summary>
  private async Task ComandoAlterarParametroColheitaFlorestal()
  {
    DispositivoControlando<ParametroTipoAplicacaoColheitaFlorestal>? dispositivoControlando = await ObterDispositivoControlando<ParametroTipoAplicacaoColheitaFlorestal>().WithSync();

    if (dispositivoControlando is null) return;

    dispositivoControlando.Parametros = ParametrosEditavel;

    AvisosDispositivoControlando alterarDispositivoControlando = await RepositorioDispositivoControlandoColheitaFlorestal.Alterar(Bus, SessaoDoDispositivo.Identidade.IdentidadeDispositivo, dispositivoControlando).WithSync();

    await MessageDialog.ShowAsync(alterarDispositivoControlando.ToString()).NoSync();
  }

  /// <summary>
  /// Same flow as the parameter command, except that the subclass hook fills the device's
  /// components instead of assigning ParametrosEditavel.
  /// </summary>
  private async Task ComandoAlterarComponentesColheitaFlorestal()
  {
    DispositivoControlando<ParametroTipoAplicacaoColheitaFlorestal>? dispositivoControlando = await ObterDispositivoControlando<ParametroTipoAplicacaoColheitaFlorestal>().WithSync();

    if (dispositivoControlando is null) return;

    PreenchendoComponenteTeorico(dispositivoControlando);

    AvisosDispositivoControlando alterarDispositivoControlando = await RepositorioDispositivoControlandoColheitaFlorestal.Alterar(Bus, SessaoDoDispositivo.Identidade.IdentidadeDispositivo, dispositivoControlando).WithSync();

    await MessageDialog.ShowAsync(alterarDispositivoControlando.ToString()).NoSync();
  }

  /// <summary>
  /// Called just before the device is sent, so whatever the subclass writes into the device is what
  /// the repository receives.
  /// </summary>
  protected abstract void PreenchendoComponenteTeorico(DispositivoControlando<ParametroTipoAplicacaoColheitaFlorestal> dispositivoControlando);

  private async Task ComandoAlteraMetasColheitaFlorestal()
  {
    // With no identity set, the command does nothing, and no dialog is shown.
    if (Identidade == Nenhum) return;

    Result<DispositivoAplicando<MetasSensorColheitaFlorestal, MetasAlarmeColheitaFlorestal, MetasIndicadorColheitaFlorestal, ParametroTipoAplicacaoColheitaFlorestal>,
           AvisosDispositivoAplicando
          > resultadoObterDispositivoAplicando = await RepositorioDispositivoAplicandoColheitaFlorestal.Obter(Bus, SessaoDoDispositivo.Identidade.IdentidadeDispositivo, SessaoDoDispositivo.Identidade.IdentidadeDispositivo).WithSync();

    // On success, all four editable objects are written to the device and sent, and the notices
    // from the update are shown. On failure, the notice from the read is shown with an error title
    // and nothing is sent.
    if (resultadoObterDispositivoAplicando.TryGetValue(out var dispositivoAplicando, out var aviso))
    {
      dispositivoAplicando.MetasSensor = MetasSensorEditavel;
      dispositivoAplicando.MetasAlarme = MetasAlarmeEditavel;
      dispositivoAplicando.MetasIndicador = MetasIndicadorEditavel;
      dispositivoAplicando.Parametros = ParametrosEditavel;

      AvisosDispositivoAplicando alterarDispositivoAplicando = await RepositorioDispositivoAplicandoColheitaFlorestal.Alterar(Bus, SessaoDoDispositivo.Identidade.IdentidadeDispositivo, dispositivoAplicando).WithSync();
      await MessageDialog.ShowAsync(alterarDispositivoAplicando.ToString()).NoSync();
    }
    else
    {
      await MessageDialog.ShowAsync(aviso.ToString(), "Erro: Obter Dispositivo Aplicando").NoSync();
    }
  }

  /// <summary>
  /// Every subclass reports the same application-type identity.
  /// </summary>
  protected IdentidadeTipoAplicacao IdentidadeTipoAplicacao => FabricaIdentidadeTipoAplicacao.ColheitaFlorestal;

  #endregion
}
