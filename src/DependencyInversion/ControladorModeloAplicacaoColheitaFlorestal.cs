/*
 * Builds the dependency container for the forest-harvest controller models: the presentation-model
 * registrations come first, then a builder with one singleton registration for each of the five
 * controller types, each with WithAbstractions applied.
 */
using System.Collections.Generic;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.DependencyInjection;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal.DependencyInversion;

public sealed class ControladorModeloAplicacaoColheitaFlorestal : ImmutableContainerBuilder
{
    public ControladorModeloAplicacaoColheitaFlorestal() : base(GetBuilders())
    {
    }

    /// <summary>
    /// An iterator method, so each builder is created only when the base constructor (or whoever
    /// holds the sequence) enumerates it, in the order yielded.
    /// </summary>
    private static IEnumerable<ContainerBuilder> GetBuilders()
    {
        yield return new ModeloApresentacaoContainerRegistration();

        yield return new ImmutableContainerBuilder(GetRegistrations());
    }

    /// <summary>
    /// Yields the five controller registrations lazily; adding a new controller model means adding
    /// another CreateSingleton entry here.
    /// </summary>
    private static IEnumerable<ContainerRegistration> GetRegistrations()
    {
        yield return CreateSingleton<ModeloAplicacaoControladorColheitaFlorestalNenhum>()
            .WithAbstractions();

        yield return CreateSingleton<ModeloAplicacaoControladorColheitaFlorestalFellerManual>()
            .WithAbstractions();

        yield return CreateSingleton<ModeloAplicacaoControladorColheitaFlorestalForwarderManual>()
            .WithAbstractions();

        yield return CreateSingleton<ModeloAplicacaoControladorColheitaFlorestalHarvesterManual>()
            .WithAbstractions();

        yield return CreateSingleton<ModeloAplicacaoControladorColheitaFlorestalSkidderManual>()
            .WithAbstractions();
    }
}
