/*
 * Supplies in-process versions of the messaging, dialog, command and container pieces the models
 * build on. Bus maps each request type to one handler and answers synchronously. It also fans
 * published events out to subscribers that filter by type. SynchronizedCommand adapts an async
 * action to ICommand and, with Forbid, ignores Execute while an earlier run is still pending.
 * ContainerBuilder subclasses fill a fresh ServiceCollection on each Build, and
 * ImmutableContainerBuilder either chains other builders or registers singletons, optionally also
 * under their interfaces and base classes.
 */
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.Dependency;
using Solribex.Presentation.View;

namespace Solribex.Framework.Aplicacao.Messaging
{
    public sealed class Bus
    {
        /// <summary>
        /// Holds one handler per exact request type; each wrapper casts the object back to TPedido
        /// before calling the typed handler.
        /// </summary>
        private readonly Dictionary<Type, Func<object, object?>> _tratadores = [];
        /// <summary>
        /// Every subscriber sees every published object and filters by type itself.
        /// </summary>
        private readonly List<Action<object>> _assinantes = [];

        /// <summary>
        /// Registering a second handler for the same TPedido replaces the first.
        /// </summary>
        public void Registrar<TPedido, TResposta>(Func<TPedido, TResposta> tratador) =>
            _tratadores[typeof(TPedido)] = pedido => tratador((TPedido)pedido);

        /// <summary>
        /// Lookup uses the request's runtime type, so a handler registered for a base type is not
        /// found for a derived request. An unregistered type throws KeyNotFoundException, and a
        /// reply of another type throws InvalidCastException. The handler runs on the caller's
        /// thread and the Task is already complete, so its exceptions escape from Enviar itself
        /// rather than through the Task.
        /// </summary>
        public Task<TResposta> Enviar<TResposta>(object pedido) =>
            Task.FromResult((TResposta)_tratadores[pedido.GetType()](pedido)!);

        public IDisposable Assinar<TEvento>(Action<TEvento> acao)
        {
            // The is-test means an Assinar<Base> subscriber also receives derived events, while
            // events of unrelated types are skipped.
            Action<object> assinante = evento => { if (evento is TEvento e) acao(e); };
            _assinantes.Add(assinante);
            // Disposing removes this exact wrapper delegate and leaves other subscriptions for the
            // same action in place.
            return new Assinatura(() => _assinantes.Remove(assinante));
        }

        public void Publicar(object evento)
        {
            // Iterating a snapshot lets a subscriber subscribe or unsubscribe during delivery; any
            // subscriber added during the loop misses the current event.
            foreach (var assinante in _assinantes.ToArray()) assinante(evento);
        }

        private sealed class Assinatura(Action cancelar) : IDisposable
        {
            public void Dispose() => cancelar();
        }
    }
}

namespace Solribex.Presentation.View
{
    public class MessageDialog
    {
        public Task ShowAsync(string mensagem, string titulo = "")
        {
            // An empty title prints the bare message; any other title prints as "title: message".
            Console.WriteLine(titulo == "" ? mensagem : $"{titulo}: {mensagem}");
            return Task.CompletedTask;
        }
    }

    public enum SynchronizationBehavior { Allow, Forbid }

    /// <summary>
    /// With Forbid, CanExecute turns false while a run is pending, so a second Execute in that
    /// window does nothing; with Allow, runs may overlap.
    /// </summary>
    public sealed class SynchronizedCommand(Func<object?, Task> acao, SynchronizationBehavior comportamento, bool habilitado) : ICommand, IDisposable
    {
        private bool _executando;

        /// <summary>
        /// Adapts a parameterless action by discarding the command parameter.
        /// </summary>
        public SynchronizedCommand(Func<Task> acao, SynchronizationBehavior comportamento, bool habilitado) : this(_ => acao(), comportamento, habilitado) { }

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter) => habilitado && !(_executando && comportamento == SynchronizationBehavior.Forbid);

        /// <summary>
        /// Because this is async void, the caller regains control at the first pending await. An
        /// exception from acao is raised on the captured context rather than to the caller, and the
        /// finally block still clears the running flag.
        /// </summary>
        public async void Execute(object? parameter)
        {
            if (!CanExecute(parameter)) return;
            Executando(true);
            try { await acao(parameter); }
            finally { Executando(false); }
        }

        public void Dispose()
        {
            // Clearing the captured flag disables the command for good; nothing sets it back.
            habilitado = false;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Executando(bool executando)
        {
            _executando = executando;
            // Raised at the start and the end of each run so that bound controls re-query
            // CanExecute.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Solribex.Infraestrutura.Dependency
{
    public abstract class ContainerBuilder
    {
        public abstract void Register(IServiceCollection services);

        /// <summary>
        /// Each call builds a new provider, so singletons are not shared between two Build results.
        /// </summary>
        public ServiceProvider Build()
        {
            var services = new ServiceCollection();
            Register(services);
            return services.BuildServiceProvider();
        }
    }

    public sealed record ContainerRegistration(Type Tipo, bool Abstracoes = false)
    {
        /// <summary>
        /// Returns a copy with the flag set and leaves the original record unchanged.
        /// </summary>
        public ContainerRegistration WithAbstractions() => this with { Abstracoes = true };
    }
}

namespace Solribex.Framework.Infraestrutura.DependencyInversion
{
    public class ImmutableContainerBuilder : ContainerBuilder
    {
        private readonly ContainerBuilder[] _builders = [];
        private readonly ContainerRegistration[] _registrations = [];

        /// <summary>
        /// Only one of the two arrays is filled, depending on which constructor is used; the other
        /// keeps its empty initializer.
        /// </summary>
        public ImmutableContainerBuilder(IEnumerable<ContainerBuilder> builders) => _builders = [.. builders];

        public ImmutableContainerBuilder(IEnumerable<ContainerRegistration> registrations) => _registrations = [.. registrations];

        protected static ContainerRegistration CreateSingleton<T>() => new(typeof(T));

        public override void Register(IServiceCollection services)
        {
            // Nested builders register before this builder's own registrations.
            foreach (var builder in _builders) builder.Register(services);
            foreach (var (tipo, abstracoes) in _registrations)
            {
                services.AddSingleton(tipo);
                if (!abstracoes) continue;
                // GetInterfaces also lists interfaces inherited from base classes, and the loop
                // adds every base class below object. Example: for C : B, IX with B : object, the
                // list is [IX, B]. Resolving IX or B then yields the same C singleton, because
                // each factory forwards to GetRequiredService(tipo).
                var tipos = tipo.GetInterfaces().ToList();
                for (var baseType = tipo.BaseType; baseType != typeof(object) && baseType is not null; baseType = baseType.BaseType) tipos.Add(baseType);
                foreach (var abstracao in tipos) services.AddSingleton(abstracao, provider => provider.GetRequiredService(tipo));
            }
        }
    }
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.DependencyInjection
{
    /// <summary>
    /// Registers Bus, MessageDialog and SynchronizationContext as concrete singletons only. The
    /// plain SynchronizationContext's Send runs the callback inline on the calling thread.
    /// </summary>
    public sealed class ModeloApresentacaoContainerRegistration() : ImmutableContainerBuilder(
        [CreateSingleton<Bus>(), CreateSingleton<MessageDialog>(), CreateSingleton<SynchronizationContext>()]);
}
