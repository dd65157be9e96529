// Does the host terminal's part: builds the container, starts the controller stand-in and uses the
// model as a screen would. Dialogs and changed model values are printed.
using System.Text.Json;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloColheitaFlorestal.ModeloControlador;
using Solribex.Maquina.Controladores.Mensagens.ColheitaFlorestal;
using Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal;
using Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal.DependencyInversion;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloEmbarcado.Componentes.Dados;
using Stubs;

// Reads the controller type from the first command-line argument by member name and defaults to
// HarvesterManual; Enum.Parse throws on a name that is not a member.
var tipo = Enum.Parse<TipoControladorColheitaFlorestal>(args.FirstOrDefault() ?? nameof(TipoControladorColheitaFlorestal.HarvesterManual));
using var container = new ControladorModeloAplicacaoColheitaFlorestal().Build();
// Pairs the forest-harvest application type with the enum's byte value; for example,
// HarvesterManual gives Tipo 1.
var identidadeTipo = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.ColheitaFlorestal, (byte)tipo);
var controlador = new ControladorSimulado(container.GetRequiredService<Bus>(), identidadeTipo, 4);
// Single keeps the one resolved model whose type identity equals identidadeTipo and throws if none
// or several match.
var modelo = container.GetServices<ModeloAplicacaoControladorColheitaFlorestal>().Single(m => m.IdentidadeTipoControlador == identidadeTipo);
// Every raised name must be a public property of the model's runtime type, because its value is
// read by reflection and printed as JSON.
modelo.PropertyChanged += (_, e) =>
    Console.WriteLine($"  {e.PropertyName} = {JsonSerializer.Serialize(modelo.GetType().GetProperty(e.PropertyName!)!.GetValue(modelo))}");

// SynchronizedCommand.Execute is async void, so Passo may return before the step's work has
// finished.
void Passo(string nome, ICommand comando, object? parametro = null)
{
    Console.WriteLine($"> {nome}");
    comando.Execute(parametro);
}

Passo("Inicializar", modelo.ComandoInicializar);

// Edits the editable parameters in place rather than replacing the object.
modelo.ParametrosEditavel.Parametros[0] = 5;
Passo("Alterar parametros", modelo.ComandoAlteraParametro);

// Reflection reaches properties that the declared model type does not expose. The ! makes
// SensorPosicao required, while ?. skips Transistor1 on models that lack it.
modelo.GetType().GetProperty("SensorPosicao")!.SetValue(modelo, new IdentidadeComponente(9));
modelo.GetType().GetProperty("Transistor1")?.SetValue(modelo, new IdentidadeComponente(1));
Passo("Alterar componentes", modelo.ComandoAlteraComponentes);

modelo.MetasSensorEditavel.Metas[0] = 15;
Passo("Alterar metas", modelo.ComandoAlteraMetas);

Console.WriteLine("> Velocidade 3 km/h");
controlador.AlterarVelocidade(3, 0.5f, 0.8f);
Console.WriteLine("> Nova sessao");
controlador.NovaSessao(12, 4);

Passo("Alterar corte de secao", modelo.ComandoAlterarCorteSecao);
((ComandoColheitaFlorestal)modelo.GetType().GetProperty("ComandoEditavel")!.GetValue(modelo)!).Ligado = true;
Passo("Alterar comando", modelo.ComandoAlterarComando);
Passo("Alterar status", modelo.ComandoAlterarStatus);
Passo("Alterar status da secao 1", modelo.ComandoAlterarStatusSecao, 1);
// Section numbers travel as the command parameter, which only ComandoAlterarStatusSecao forwards
// to its operation.
Passo("Alterar status da secao 9", modelo.ComandoAlterarStatusSecao, 9);
Passo("Alterar parametros do controlador", modelo.ComandoAlterarParametros);
Passo("Alterar contorno", modelo.ComandoAlterarContorno);
Passo("Alterar linha", modelo.ComandoAlterarLinha);
Passo("Alterar reta", modelo.ComandoAlterarReta);
Passo("Pausar linha", modelo.ComandoPausarLinha);
Passo("Cancelar linha", modelo.ComandoCancelarLinha);
Passo("Finalizar", modelo.ComandoFinalizar);
