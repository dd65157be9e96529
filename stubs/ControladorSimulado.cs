// Stand-in for the embedded forestry controller, a device that is not here. It answers the models'
// requests on the in-process Bus from the state it holds, hands out copies as a wire would, and
// publishes what changes.
using System.Text.Json;
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;

namespace Stubs;

public sealed class ControladorSimulado
{
    private enum Aviso { Nenhum, DispositivoDesconhecido, TipoControladorIncompativel, SecaoInvalida }

    private const uint NumeroSerie = 1001;
    private const uint Microcontrolador = 7;

    private readonly Bus _bus;
    private readonly IdentidadeControlador _identidade;
    private DispositivoControlando _controlando;
    private DispositivoAplicando _aplicando;
    private StatusControlador _status = new([0, 0], new(0));
    private SessaoDeTrabalho _sessao = new(new([0, 0]));
    private bool _ligado = true;
    private bool _sessaoAberta;

    public ControladorSimulado(Bus bus, IdentidadeTipoControlador tipo, int secoes)
    {
        _bus = bus;
        _identidade = new(new(NumeroSerie), tipo);
        _controlando = new() { ColecaoParametros = new([1, 2, 3]), Secoes = [.. Enumerable.Range(0, secoes).Select(_ => new Secao())] };
        _aplicando = new() { ColecaoMetaSensor = new([10, 20]), ColecaoMetaAlarme = new([30]), ColecaoMetaIndicador = new([40, 50]), ColecaoParametros = _controlando.ColecaoParametros };

        bus.Registrar<PedidoInicializar, Result<Controlador, int>>(Inicializar);
        bus.Registrar<PedidoOperacao, int>(Operar);
        bus.Registrar<PedidoObterDispositivoControlando, DispositivoControlando?>(pedido => Conhece(pedido.IdentidadeDispositivo) ? Copia(_controlando) : null);
        bus.Registrar<PedidoAlterarDispositivoControlando, int>(AlterarControlando);
        bus.Registrar<PedidoObterDispositivoAplicando, Result<DispositivoAplicando, int>>(ObterAplicando);
        bus.Registrar<PedidoAlterarDispositivoAplicando, int>(AlterarAplicando);
    }

    public void AlterarVelocidade(float velocidade, params float[] sensores)
    {
        _status = new([.. sensores], new(velocidade));
        _bus.Publicar(new NotificacaoControlador(Controlador(), false));
    }

    public void NovaSessao(params float[] indicadores)
    {
        _sessao = new(new([.. indicadores]));
        _bus.Publicar(new NotificacaoControlador(Controlador(), true));
    }

    public void Desligar() => _ligado = false;

    private Result<Controlador, int> Inicializar(PedidoInicializar pedido)
    {
        if (!_ligado) return Result<Controlador, int>.Failure((int)Aviso.DispositivoDesconhecido);
        if (pedido.IdentidadeTipoControlador != _identidade.IdentidadeTipoControlador)
            return Result<Controlador, int>.Failure((int)Aviso.TipoControladorIncompativel);
        _sessaoAberta = true;
        return Result<Controlador, int>.Success(Controlador());
    }

    private int Operar(PedidoOperacao pedido)
    {
        if (!Conhece(pedido.IdentidadeDispositivo)) return (int)Aviso.DispositivoDesconhecido;
        switch (pedido.Operacao)
        {
            case Operacao.Finalizar:
                _sessaoAberta = false;
                break;
            case Operacao.AlterarStatusSecao when pedido.Argumento is not int secao || secao < 0 || secao >= _controlando.Secoes.Count:
                return (int)Aviso.SecaoInvalida;
            case Operacao.AlterarComando:
                _bus.Publicar(Copia(pedido.Argumento!, pedido.Argumento!.GetType()));
                break;
        }
        return (int)Aviso.Nenhum;
    }

    private int AlterarControlando(PedidoAlterarDispositivoControlando pedido)
    {
        if (!Conhece(pedido.IdentidadeDispositivo)) return (int)Aviso.DispositivoDesconhecido;
        _controlando = Copia(pedido.Dispositivo);
        _aplicando.ColecaoParametros = _controlando.ColecaoParametros;
        _bus.Publicar(Copia(_controlando));
        return (int)Aviso.Nenhum;
    }

    private Result<DispositivoAplicando, int> ObterAplicando(PedidoObterDispositivoAplicando pedido) =>
        Conhece(pedido.IdentidadeDispositivo) && Conhece(pedido.IdentidadeDispositivoAplicando)
            ? Result<DispositivoAplicando, int>.Success(Copia(_aplicando))
            : Result<DispositivoAplicando, int>.Failure((int)Aviso.DispositivoDesconhecido);

    private int AlterarAplicando(PedidoAlterarDispositivoAplicando pedido)
    {
        if (!Conhece(pedido.IdentidadeDispositivo)) return (int)Aviso.DispositivoDesconhecido;
        _aplicando = Copia(pedido.Dispositivo);
        _controlando.ColecaoParametros = _aplicando.ColecaoParametros;
        _bus.Publicar(Copia(_aplicando));
        return (int)Aviso.Nenhum;
    }

    private bool Conhece(IdentidadeDispositivo identidade) => _ligado && _sessaoAberta && identidade == _identidade.IdentidadeDispositivo;

    private Controlador Controlador() => new Controlador(_identidade, _status,
        new(_sessao, true, "", _aplicando.ColecaoMetaSensor, _aplicando.ColecaoMetaAlarme, _aplicando.ColecaoMetaIndicador, _controlando.ColecaoParametros, Microcontrolador),
        [.. _controlando.Secoes]).Clone();

    private static T Copia<T>(T valor, Type? tipo = null)
    {
        tipo ??= typeof(T);
        return (T)JsonSerializer.Deserialize(JsonSerializer.Serialize(valor, tipo), tipo)!;
    }
}
