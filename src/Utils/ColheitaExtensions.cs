/*
 * Adds every element of a sequence to a collection one at a time, returning without change when
 * either side is null.
 */
using System.Collections.Generic;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.ColheitaFlorestal.Utils;

public static class ColheitaExtensions
{
    public static void AddRange<T>(this ICollection<T> destination, IEnumerable<T>? source)
    {
        if (source == null || destination == null)
        {
            return;
        }

        foreach (var elemento in source)
        {
            destination.Add(elemento);
        }
    }
}
