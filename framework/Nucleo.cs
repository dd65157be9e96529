/*
 * Shared building blocks: await helpers whose names say whether the continuation goes back to the
 * captured synchronization context, a result that holds either a value or an error, and one-field
 * time and speed values. A Result is made only by its two factories and read only through
 * TryGetValue.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Solribex
{
    public static class TaskExtensions
    {
        /// <summary>
        /// ConfigureAwait(true) resumes on the context captured at the await, while NoSync, with
        /// false, lets the continuation run without going back to it.
        /// </summary>
        public static ConfiguredTaskAwaitable WithSync(this Task task) => task.ConfigureAwait(true);
        public static ConfiguredTaskAwaitable NoSync(this Task task) => task.ConfigureAwait(false);
        public static ConfiguredTaskAwaitable<T> WithSync<T>(this Task<T> task) => task.ConfigureAwait(true);
        public static ConfiguredTaskAwaitable<T> NoSync<T>(this Task<T> task) => task.ConfigureAwait(false);
    }

    public sealed class Result<TValue, TError>
    {
        private readonly bool _sucesso;
        private readonly TValue? _valor;
        private readonly TError? _erro;

        private Result(bool sucesso, TValue? valor, TError? erro) => (_sucesso, _valor, _erro) = (sucesso, valor, erro);

        public static Result<TValue, TError> Success(TValue valor) => new(true, valor, default);
        public static Result<TValue, TError> Failure(TError erro) => new(false, default, erro);

        public bool TryGetValue([MaybeNullWhen(false)] out TValue valor, [MaybeNullWhen(true)] out TError erro)
        {
            (valor, erro) = (_valor, _erro);
            return _sucesso;
        }
    }
}

namespace Solribex.Mathematics.Model.Dimensions.Time
{
    public readonly record struct Second(double Value);
}

namespace Solribex.Mathematics.Model.Dimensions.Speed
{
    public readonly record struct KilometerPerHour(float Value);
}
