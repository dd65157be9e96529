/*
 * xUnit tests that drive the five forestry controller models resolved from a container. Each model
 * runs against a ControladorSimulado that answers on the same bus. Iniciar creates the simulator
 * before it runs ComandoInicializar, so the simulator's handlers are in place when the request is
 * sent. Dialog text written to standard output goes into a StringWriter, and Dialogos reads it
 * back line by line. The tests assert straight after each Execute call, with no await, so they
 * rely on the command's effects being visible by then.
 */
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.ModeloControlador;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalHarvesterManual;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal.ControlandoColheitaFlorestalSkidderManual;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal;
using Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal.DependencyInversion;
using Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal.Utils;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Solribex.Presentation.View;
using Stubs;
using Xunit;

namespace Tests;

// Dialogs go to standard output, which each test captures; the tests of this class run one at a time.
public sealed class ColheitaFlorestalTests : IDisposable
{
    /// <summary>
    /// The first entry is Nenhum, so Skip(1) below leaves the four models whose SensorPosicao and
    /// Transistor1 to Transistor6 properties are read by reflection.
    /// </summary>
    private static readonly Type[] Modelos =
    [
        typeof(ModeloAplicacaoControladorColheitaFlorestalNenhum), typeof(ModeloAplicacaoControladorColheitaFlorestalHarvesterManual),
        typeof(ModeloAplicacaoControladorColheitaFlorestalSkidderManual), typeof(ModeloAplicacaoControladorColheitaFlorestalFellerManual),
        typeof(ModeloAplicacaoControladorColheitaFlorestalForwarderManual)
    ];

    public static IEnumerable<object[]> CadaModelo => Modelos.Select(tipo => new object[] { tipo });

    /// <summary>
    /// Pairs each of the four models with 3 sections, fewer than the six transistors, and 7
    /// sections, more than six, which gives eight rows.
    /// </summary>
    public static IEnumerable<object[]> ModelosComTransistoresESecoes => from tipo in Modelos.Skip(1) from secoes in new[] { 3, 7 } select new object[] { tipo, secoes };

    /// <summary>
    /// xUnit makes a new class instance per test, so each test gets its own container and its own
    /// singletons, and Dispose releases them.
    /// </summary>
    private readonly ServiceProvider _container = new ControladorModeloAplicacaoColheitaFlorestal().Build();
    private readonly StringWriter _dialogos = new();
    /// <summary>
    /// Kept so that Dispose can put the real standard output back.
    /// </summary>
    private readonly TextWriter _saida = Console.Out;

    public ColheitaFlorestalTests() => Console.SetOut(_dialogos);

    public void Dispose()
    {
        Console.SetOut(_saida);
        _container.Dispose();
    }

    private Bus Bus => _container.GetRequiredService<Bus>();

    /// <summary>
    /// Returns the lines written since the last call and then empties the buffer.
    /// RemoveEmptyEntries drops the empty piece after a trailing newline, so no output gives an
    /// empty array.
    /// </summary>
    private string[] Dialogos()
    {
        var linhas = _dialogos.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        _dialogos.GetStringBuilder().Clear();
        return linhas;
    }

    /// <summary>
    /// tipoControlador lets the simulator claim a type other than the model's. The default of 6
    /// sections matches the six transistor properties.
    /// </summary>
    private (ModeloAplicacaoControladorColheitaFlorestal Modelo, ControladorSimulado Controlador) Iniciar(Type tipo, int secoes = 6, IdentidadeTipoControlador? tipoControlador = null)
    {
        var modelo = (ModeloAplicacaoControladorColheitaFlorestal)_container.GetRequiredService(tipo);
        var controlador = new ControladorSimulado(Bus, tipoControlador ?? modelo.IdentidadeTipoControlador, secoes);
        modelo.ComandoInicializar.Execute(null);
        return (modelo, controlador);
    }

    private (ModeloAplicacaoControladorColheitaFlorestalHarvesterManual Modelo, ControladorSimulado Controlador) Harvester()
    {
        var (modelo, controlador) = Iniciar(typeof(ModeloAplicacaoControladorColheitaFlorestalHarvesterManual));
        return ((ModeloAplicacaoControladorColheitaFlorestalHarvesterManual)modelo, controlador);
    }

    [Fact]
    public void ContainerResolvesTheFiveModelsAsSingletons()
    {
        // Resolving the base type collects every model registered under it. The loop checks that
        // each concrete type resolves to one cached instance within that set, and Distinct count 5
        // shows the five are different objects.
        var registrados = _container.GetServices<ModeloAplicacaoControladorColheitaFlorestal>().ToList();
        foreach (var tipo in Modelos)
        {
            var modelo = (ModeloAplicacaoControlador)_container.GetRequiredService(tipo);
            Assert.Same(modelo, _container.GetRequiredService(tipo));
            Assert.Contains(modelo, registrados);
            Assert.Same(Bus, modelo.Bus);
            Assert.Same(_container.GetRequiredService<MessageDialog>(), modelo.MessageDialog);
        }
        Assert.Equal(5, registrados.Distinct().Count());
        Assert.Same(_container.GetRequiredService<SynchronizationContext>(), _container.GetRequiredService<SynchronizationContext>());
    }

    [Theory]
    [MemberData(nameof(CadaModelo))]
    public void InitializationFillsTheModel(Type tipo)
    {
        // The expected values come from the simulator constructor: sensor goals 10 and 20, alarm
        // goal 30, indicator goals 40 and 50, parameters 1, 2 and 3, and zero sensor and indicator
        // readings.
        var (modelo, _) = Iniciar(tipo);

        Assert.Empty(Dialogos());
        Assert.Equal([10f, 20f], modelo.MetasSensor.Metas);
        Assert.Equal([30f], modelo.MetasAlarme.Metas);
        Assert.Equal([40f, 50f], modelo.MetasIndicador.Metas);
        Assert.Equal([0f, 0f], modelo.Indicadores.Valores);
        Assert.Equal([0f, 0f], modelo.Sensores.Valores);
        Assert.Equal([1f, 2f, 3f], modelo.Parametros.Parametros);
        Assert.Equal(modelo.MetasSensor.Metas, modelo.MetasSensorEditavel.Metas);
        Assert.Equal(modelo.MetasAlarme.Metas, modelo.MetasAlarmeEditavel.Metas);
        Assert.Equal(modelo.MetasIndicador.Metas, modelo.MetasIndicadorEditavel.Metas);
        // Equal but NotSame: the editable parameters are a separate copy, so editing them does not
        // change Parametros.
        Assert.Equal(modelo.Parametros, modelo.ParametrosEditavel);
        Assert.NotSame(modelo.Parametros, modelo.ParametrosEditavel);
    }

    [Fact]
    public void InitializationIsRefusedForAnotherControllerType()
    {
        // The simulator claims SkidderManual while the Harvester model asks for its own type. The
        // reply's name becomes the only dialog line, and the model keeps no controller and no
        // parameters.
        var skidder = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.ColheitaFlorestal, (byte)TipoControladorColheitaFlorestal.SkidderManual);
        var (modelo, _) = Iniciar(typeof(ModeloAplicacaoControladorColheitaFlorestalHarvesterManual), tipoControlador: skidder);

        Assert.Equal(["TipoControladorIncompativel"], Dialogos());
        Assert.Null(modelo.Controlador);
        Assert.Equal(ModeloAplicacaoControlador.Nenhum, modelo.Identidade);
        Assert.Empty(modelo.Parametros.Parametros);
    }

    [Fact]
    public void OperationsReachTheControllerAndShowItsReply()
    {
        var (modelo, controlador) = Harvester();

        // With six sections, section 5 is the last valid index and 6 equals the count, so the
        // expected lines are nine Nenhum (the eight operations plus section 5) followed by
        // SecaoInvalida. The expected list has no separate line for AlterarComando.
        ICommand[] operacoes = [modelo.ComandoAlterarCorteSecao, modelo.ComandoAlterarStatus, modelo.ComandoAlterarParametros, modelo.ComandoAlterarContorno,
            modelo.ComandoAlterarLinha, modelo.ComandoAlterarReta, modelo.ComandoPausarLinha, modelo.ComandoCancelarLinha];
        foreach (var operacao in operacoes) operacao.Execute(null);
        modelo.ComandoAlterarStatusSecao.Execute(5);
        modelo.ComandoAlterarStatusSecao.Execute(6);
        modelo.ComandoAlterarComando.Execute(null);

        Assert.Equal([.. Enumerable.Repeat("Nenhum", 9), "SecaoInvalida"], Dialogos());

        // Finalizar still gets Nenhum, but it closes the simulator session. So the speed
        // notification with sensors 9 and 9 leaves the readings at zero, and the next operation
        // gets DispositivoDesconhecido.
        modelo.ComandoFinalizar.Execute(null);
        controlador.AlterarVelocidade(3, 9, 9);
        modelo.ComandoAlterarStatus.Execute(null);

        Assert.Equal(["Nenhum", "DispositivoDesconhecido"], Dialogos());
        Assert.Null(modelo.Controlador);
        Assert.Equal(ModeloAplicacaoControlador.Nenhum, modelo.Identidade);
        Assert.Equal([0f, 0f], modelo.Sensores.Valores);
    }

    [Theory]
    [MemberData(nameof(CadaModelo))]
    public void TheEditedCommandIsSent(Type tipo)
    {
        var (modelo, _) = Iniciar(tipo);
        ((ComandoColheitaFlorestal)tipo.GetProperty("ComandoEditavel")!.GetValue(modelo)!).Ligado = true;

        modelo.ComandoAlterarComando.Execute(null);

        // The check reads the current command, not the edited one, so it passes only if the sent
        // command comes back and is stored.
        Assert.True(modelo.ComandoColheitaFlorestal.Ligado);
    }

    [Fact]
    public void EditedParametersAreSentAndOnlyADifferentReplyRebuildsTheController()
    {
        var (modelo, _) = Harvester();
        var controlador = modelo.Controlador;

        // Sending unchanged parameters keeps the same Controlador instance. Changing the first
        // value to 9 and sending again yields a new one that carries 9, 2, 3. Each send shows one
        // Nenhum.
        modelo.ComandoAlteraParametro.Execute(null);
        Assert.Same(controlador, modelo.Controlador);

        modelo.ParametrosEditavel.Parametros[0] = 9;
        modelo.ComandoAlteraParametro.Execute(null);

        Assert.Equal(["Nenhum", "Nenhum"], Dialogos());
        Assert.Equal([9f, 2f, 3f], modelo.Parametros.Parametros);
        Assert.NotSame(controlador, modelo.Controlador);
        Assert.Equal([9f, 2f, 3f], modelo.Controlador!.ConfiguracaoControlador.ColecaoParametroTipoAplicacao.ListaParametros);
    }

    [Theory]
    [MemberData(nameof(ModelosComTransistoresESecoes))]
    public async Task ComponentsAreSentIntoTheFirstSixSections(Type tipo, int secoes)
    {
        var (modelo, _) = Iniciar(tipo, secoes);
        modelo.ComandoAlteraComponentes.Execute(null);
        // The first send writes the default identities, so the read-back shows them in the first
        // six sections.
        var inicial = (await Bus.Enviar<DispositivoControlando?>(new PedidoObterDispositivoControlando(modelo.Identidade)))!;
        Assert.All(inicial.Secoes.Take(6), secao => Assert.Equal(new IdentidadeComponente(), secao.ComponenteTeorico1.IdentidadeComponente));

        tipo.GetProperty("SensorPosicao")!.SetValue(modelo, new IdentidadeComponente(9));
        for (var porta = 1; porta <= 6; porta++) tipo.GetProperty($"Transistor{porta}")!.SetValue(modelo, new IdentidadeComponente((byte)porta));

        modelo.ComandoAlteraComponentes.Execute(null);

        Assert.Equal(["Nenhum", "Nenhum"], Dialogos());
        var dispositivo = (await Bus.Enviar<DispositivoControlando?>(new PedidoObterDispositivoControlando(modelo.Identidade)))!;
        Assert.Equal(new IdentidadeComponente(9), dispositivo.ComponenteTeoricoSensorPosicao.IdentidadeComponente);
        // Sections 1 to 6 get ports 1 to 6. With 7 sections, the seventh is expected as null
        // because nothing writes it, which is why only Take(6) was checked earlier.
        Assert.Equal(Enumerable.Range(1, secoes).Select(porta => porta <= 6 ? new IdentidadeComponente((byte)porta) : null),
            dispositivo.Secoes.Select(secao => secao.ComponenteTeorico1.IdentidadeComponente));
    }

    [Fact]
    public void EditedGoalsAreSentAndComeBack()
    {
        var (modelo, _) = Harvester();
        // The edits are 11, 31 and 51. One send gives one Nenhum, and the edited values reappear
        // in the goals that are not editable.
        modelo.MetasSensorEditavel.Metas[0] = 11;
        modelo.MetasAlarmeEditavel.Metas[0] = 31;
        modelo.MetasIndicadorEditavel.Metas[1] = 51;

        modelo.ComandoAlteraMetas.Execute(null);

        Assert.Equal(["Nenhum"], Dialogos());
        Assert.Equal([11f, 20f], modelo.MetasSensor.Metas);
        Assert.Equal([31f], modelo.MetasAlarme.Metas);
        Assert.Equal([40f, 51f], modelo.MetasIndicador.Metas);
    }

    [Fact]
    public void AFailedGoalsReadShowsItsErrorAndSendsNothing()
    {
        var (modelo, controlador) = Harvester();
        // After Desligar, the read of the applying device fails first. That single error line is
        // the whole output, and no change request follows it.
        controlador.Desligar();

        modelo.ComandoAlteraMetas.Execute(null);

        Assert.Equal(["Erro: Obter Dispositivo Aplicando: DispositivoDesconhecido"], Dialogos());
    }

    [Fact]
    public void CommandsBeforeInitializationSendAndShowNothing()
    {
        // The model is never initialized, so none of the three commands produces a dialog, even
        // though a simulator is listening.
        var modelo = _container.GetRequiredService<ModeloAplicacaoControladorColheitaFlorestalHarvesterManual>();
        _ = new ControladorSimulado(Bus, modelo.IdentidadeTipoControlador, 6);

        modelo.ComandoAlteraParametro.Execute(null);
        modelo.ComandoAlteraComponentes.Execute(null);
        modelo.ComandoAlteraMetas.Execute(null);

        Assert.Empty(Dialogos());
    }

    [Fact]
    public void ControllerNotificationsUpdateTheModel()
    {
        var (modelo, controlador) = Harvester();
        var (sensores, indicadores) = (modelo.Sensores, modelo.Indicadores);

        // Speed 2 with sensors 5 and 6 updates the existing sensor object in place. NovaSessao
        // instead replaces the indicators object.
        controlador.AlterarVelocidade(2, 5, 6);
        Assert.Same(sensores, modelo.Sensores);
        Assert.Equal([5f, 6f], modelo.Sensores.Valores);
        Assert.Equal(2, modelo.Controlador!.StatusControlador.Velocidade.Value);

        controlador.NovaSessao(8);
        Assert.NotSame(indicadores, modelo.Indicadores);
        Assert.Equal([8f], modelo.Indicadores.Valores);

        var comando = new ComandoHarvesterManual { Ligado = true };
        // A published Harvester command is stored as a copy, not the same object. The Skidder
        // command is ignored, so Ligado stays true.
        Bus.Publicar(comando);
        Bus.Publicar(new ComandoSkidderManual());
        Assert.True(modelo.ComandoAtual.Ligado);
        Assert.NotSame(comando, modelo.ComandoAtual);
    }

    [Fact]
    public void FloorLinesUpdateFromExactlyTheMinimumSpeed()
    {
        var (modelo, controlador) = Harvester();

        // The limit is inclusive: exactly 1.5 turns floor line updates on, and 1.49 turns them
        // off.
        controlador.AlterarVelocidade(1.5f);
        Assert.True(modelo.UpdateFloorLines);

        controlador.AlterarVelocidade(1.49f);
        Assert.False(modelo.UpdateFloorLines);
    }

    [Fact]
    public void PerspectiveModeHoldsNavigationModeOn()
    {
        var modelo = _container.GetRequiredService<ModeloAplicacaoControladorColheitaFlorestalHarvesterManual>();

        // While perspective mode is on, SetNavigationMode(false) has no effect. Turning
        // perspective off leaves navigation on until it is set off again.
        modelo.SetPerspectiveMode(true);
        modelo.SetNavigationMode(false);
        Assert.True(modelo.NavigationMode);

        modelo.SetPerspectiveMode(false);
        Assert.False(modelo.PerspectiveMode);
        Assert.True(modelo.NavigationMode);

        modelo.SetNavigationMode(false);
        Assert.False(modelo.NavigationMode);
    }

    [Fact]
    public void DisposeStopsTheCommandsAndTheNotifications()
    {
        var (modelo, controlador) = Harvester();

        // After Dispose, notifications and commands have no effect: the sensors stay at zero, no
        // dialog appears, and the component and goal commands report CanExecute false.
        modelo.Dispose();
        controlador.AlterarVelocidade(3, 9, 9);
        modelo.ComandoAlteraParametro.Execute(null);
        modelo.ComandoFinalizar.Execute(null);

        Assert.False(modelo.ComandoAlteraMetas.CanExecute(null));
        Assert.False(modelo.ComandoAlteraComponentes.CanExecute(null));
        Assert.Empty(Dialogos());
        Assert.Equal([0f, 0f], modelo.Sensores.Valores);
    }

    [Fact]
    public void AddRangeAddsInOrderKeepingDuplicatesAndSkipsNull()
    {
        // Items are appended in source order with duplicates kept. A null source adds nothing, and
        // a null target does not throw.
        ICollection<int> lista = [1];

        lista.AddRange([3, 2, 2]);
        lista.AddRange(null);
        ((ICollection<int>)null!).AddRange([4]);

        Assert.Equal([1, 3, 2, 2], lista);
    }
}
