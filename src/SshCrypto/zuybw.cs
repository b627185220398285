/*
 * Declares an asynchronous callback that takes an array segment and yields an int.
 */
using System;
using System.Threading.Tasks;

namespace SshCrypto
{
    internal delegate Task<int> AsyncSegmentHandler<T>(ArraySegment<T> segment);
}
