using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace hqclv {
    /// <summary>
    /// Awaiting tasks with or without the captured context.
    /// </summary>
    internal static class lxdrm {
        public static ConfiguredTaskAwaitable<T> hgkey<T>(Task<T> task, bool continueOnCapturedContext) {
            return task.ConfigureAwait(continueOnCapturedContext);
        }

        public static ConfiguredTaskAwaitable apxnt(Task task, bool continueOnCapturedContext) {
            return task.ConfigureAwait(continueOnCapturedContext);
        }
    }

    /// <summary>
    /// Task combinators.
    /// </summary>
    internal static class wxlnw {
        public static Task qnwpm(Task[] tasks) {
            return Task.WhenAll(tasks);
        }
    }

    /// <summary>
    /// A pool of arrays; <see cref="hgyrl"/> is the shared one.
    /// </summary>
    internal class esfzf<T> {
        public static readonly esfzf<T> hgyrl = new esfzf<T>();

        private esfzf() {
        }

        public T[] avwbv(int minimumLength) {
            return ArrayPool<T>.Shared.Rent(minimumLength);
        }

        public void ylcqn(T[] array) {
            ArrayPool<T>.Shared.Return(array);
        }
    }

    /// <summary>
    /// Leases of pooled arrays.
    /// </summary>
    internal static class ttsah {
        public static Lease<T> easqq<T>(esfzf<T> pool, int length) {
            return new Lease<T>(pool, length);
        }

        /// <summary>
        /// A rented array of the asked length, given back to its pool when disposed.
        /// </summary>
        public struct Lease<T> : IDisposable {
            private readonly esfzf<T> pool;

            public Lease(esfzf<T> pool, int length) {
                this.pool = pool;
                epqmh = new ArraySegment<T>(pool.avwbv(length), 0, length);
            }

            public ArraySegment<T> epqmh { get; private set; }

            public void Dispose() {
                pool.ylcqn(epqmh.Array);
            }
        }
    }
}
