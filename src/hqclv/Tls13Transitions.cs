using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace hqclv
{
    /// <summary>
    /// Handshake states named in the transition table of fatla.
    /// </summary>
    internal enum mxtxm
    {
        gogif,
        aosgu,
        isbhg,
        qyine,
        toyej,
        lkqxx,
        qpruv,
        zudzh,
        dtweq,
        zouaj,
        nswqy,
        xhxdi,
        sqbzo,
        vuifb,
        sbglh,
        snmgw,
        ewsjj,
        bvrly,
        rxzqp
    }

    /// <summary>
    /// Handshake message kinds named in the transition table of fatla.
    /// </summary>
    internal enum mdkdr
    {
        sqqzy,
        thajb,
        fakbp,
        tkkjo,
        nzabk,
        bypro,
        jhsyi,
        eaopm,
        veetn,
        fjiyr,
        vgtnq,
        drjxd,
        geiyk,
        svuwi,
        nxhgp
    }

    /// <summary>
    /// Checks a step of the handshake against the allowed transitions.
    /// </summary>
    internal interface ywgen
    {
        bool xbcba(mxtxm p0, mxtxm p1, mdkdr p2);

        bool pfuhw(yaita p0, yaita p1, mdkdr p2);

        bool srzyv(yaita p0, yaita p1, qjkuv p2);
    }

    /// <summary>
    /// A handshake state: its kind and its key schedule.
    /// </summary>
    internal interface yaita
    {
        mxtxm yubmy { get; }

        pinlo<qbajy> qeigs { get; }
    }

    /// <summary>
    /// A handshake message; qvmay is its header.
    /// </summary>
    internal interface qjkuv
    {
        MessageHeader qvmay { get; }
    }

    /// <summary>
    /// The header of a handshake message, giving its kind.
    /// </summary>
    internal interface MessageHeader
    {
        mdkdr ucnho { get; }
    }

    /// <summary>
    /// A message to send together with the key schedule to send it under.
    /// </summary>
    internal class vtxvh
    {
        private readonly qjkuv message;
        private readonly pinlo<qbajy> keySchedule;
        private readonly bool p2;
        private readonly bool p3;

        public vtxvh(qjkuv message, pinlo<qbajy> keySchedule, bool p2, bool p3)
        {
            this.message = message;
            this.keySchedule = keySchedule;
            this.p2 = p2;
            this.p3 = p3;
        }
    }

    internal class pinlo<T> { }

    internal interface qbajy { }

    internal static class eyoce
    {
        /// <summary>
        /// Returns a function that computes each answer of the given one once and then remembers it.
        /// </summary>
        public static Func<TArg, TResult> zphwx<TResult, TArg>(Func<TArg, TResult> function)
        {
            var answers = new ConcurrentDictionary<TArg, TResult>();
            return argument => answers.GetOrAdd(argument, function);
        }
    }

    /// <summary>
    /// Marks a field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class xskekAttribute : Attribute { }

    /// <summary>
    /// A session ticket, found in an ISessionTicketStore by its id.
    /// </summary>
    internal class gvmsy
    {
        public gvmsy(oriok<byte> id)
        {
            Id = id;
        }

        public oriok<byte> Id { get; private set; }
    }
}
