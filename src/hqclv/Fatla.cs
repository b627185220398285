/*
 * Decides whether moving from one state to another on a given message is permitted, using a fixed
 * table built once in the static constructor. Each table key pairs a source state with a message
 * type and maps to the list of states that message may lead to. Callers enter through srzyv, pfuhw
 * or xbcba, and each unwraps its arguments until xbcba passes a Transition to a static delegate.
 * The instance constructor sets that delegate from IsAllowedTransition after passing it through
 * eyoce.zphwx. Because the field is static, every instance uses whatever the latest constructor
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace hqclv
{
    internal class fatla : ywgen
    {
        /// <summary>
        /// Keyed by source state and message type, so a pair missing from the table allows no
        /// target at all. The source states split into two groups: every list in the first includes
        /// aosgu, every list in the second includes nswqy, and no list holds both.
        /// </summary>
        private static readonly Dictionary<StateMessageKey, List<mxtxm>> allowedTransitions;

        private static Func<Transition, bool> transitionCheck;

        static fatla()
        {
            // Every sqqzy entry lists its own source state as a target except vuifb, whose sqqzy
            // list is snmgw, ewsjj and nswqy. Keys must stay unique, because a duplicate makes the
            // collection initializer throw while the type initializes.
            allowedTransitions = new Dictionary<StateMessageKey, List<mxtxm>>
                       {
                           //rules
                           { new StateMessageKey(mxtxm.gogif, mdkdr.sqqzy), new List<mxtxm> { mxtxm.gogif, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.gogif, mdkdr.thajb), new List<mxtxm> { mxtxm.isbhg, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.isbhg, mdkdr.sqqzy), new List<mxtxm> { mxtxm.isbhg, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.isbhg, mdkdr.fakbp), new List<mxtxm> { mxtxm.isbhg, mxtxm.qyine, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.qyine, mdkdr.sqqzy), new List<mxtxm> { mxtxm.qyine, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.qyine, mdkdr.tkkjo), new List<mxtxm> { mxtxm.toyej, mxtxm.lkqxx, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.toyej, mdkdr.sqqzy), new List<mxtxm> { mxtxm.toyej, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.toyej, mdkdr.nzabk), new List<mxtxm> { mxtxm.qpruv, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.toyej, mdkdr.bypro), new List<mxtxm> { mxtxm.zudzh, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.qpruv, mdkdr.sqqzy), new List<mxtxm> { mxtxm.qpruv, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.qpruv, mdkdr.bypro), new List<mxtxm> { mxtxm.zudzh, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.zudzh, mdkdr.sqqzy), new List<mxtxm> { mxtxm.zudzh, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.zudzh, mdkdr.jhsyi), new List<mxtxm> { mxtxm.lkqxx, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.lkqxx, mdkdr.sqqzy), new List<mxtxm> { mxtxm.lkqxx, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.lkqxx, mdkdr.eaopm), new List<mxtxm> { mxtxm.dtweq, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.dtweq, mdkdr.sqqzy), new List<mxtxm> { mxtxm.dtweq, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.dtweq, mdkdr.veetn), new List<mxtxm> { mxtxm.dtweq, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.dtweq, mdkdr.fjiyr), new List<mxtxm> { mxtxm.dtweq, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.dtweq, mdkdr.nzabk), new List<mxtxm> { mxtxm.dtweq, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.dtweq, mdkdr.vgtnq), new List<mxtxm> { mxtxm.dtweq, mxtxm.aosgu } },
                           { new StateMessageKey(mxtxm.zouaj, mdkdr.sqqzy), new List<mxtxm> { mxtxm.zouaj, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.zouaj, mdkdr.drjxd), new List<mxtxm> { mxtxm.xhxdi, mxtxm.zouaj, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.zouaj, mdkdr.geiyk), new List<mxtxm> { mxtxm.zouaj, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.xhxdi, mdkdr.sqqzy), new List<mxtxm> { mxtxm.xhxdi, mxtxm.sqbzo, mxtxm.zouaj, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.sqbzo, mdkdr.sqqzy), new List<mxtxm> { mxtxm.sqbzo, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.sqbzo, mdkdr.svuwi), new List<mxtxm> { mxtxm.vuifb, mxtxm.sbglh, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.sbglh, mdkdr.sqqzy), new List<mxtxm> { mxtxm.sbglh, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.sbglh, mdkdr.nxhgp), new List<mxtxm> { mxtxm.vuifb, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.vuifb, mdkdr.sqqzy), new List<mxtxm> { mxtxm.snmgw, mxtxm.ewsjj, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.ewsjj, mdkdr.sqqzy), new List<mxtxm> { mxtxm.ewsjj, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.ewsjj, mdkdr.bypro), new List<mxtxm> { mxtxm.snmgw, mxtxm.bvrly, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.bvrly, mdkdr.sqqzy), new List<mxtxm> { mxtxm.bvrly, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.bvrly, mdkdr.jhsyi), new List<mxtxm> { mxtxm.snmgw, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.snmgw, mdkdr.sqqzy), new List<mxtxm> { mxtxm.snmgw, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.snmgw, mdkdr.eaopm), new List<mxtxm> { mxtxm.rxzqp, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.rxzqp, mdkdr.sqqzy), new List<mxtxm> { mxtxm.rxzqp, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.rxzqp, mdkdr.fjiyr), new List<mxtxm> { mxtxm.rxzqp, mxtxm.nswqy } },
                           { new StateMessageKey(mxtxm.rxzqp, mdkdr.vgtnq), new List<mxtxm> { mxtxm.rxzqp, mxtxm.nswqy } }
                       };
        }

        public fatla()
        {
            // Wraps IsAllowedTransition and then replaces it with whatever eyoce.zphwx returns for
            // it, so xbcba invokes that returned delegate.
            transitionCheck = new Func<Transition, bool>(IsAllowedTransition);
            transitionCheck = eyoce.zphwx<bool, Transition>(transitionCheck);
        }

        private static bool IsAllowedTransition(Transition transition)
        {
            List<mxtxm> targetStates;
            // Both the source state and the message type must match a key, and then the target
            // must appear in that key's list. Example: isbhg to qyine on fakbp is allowed. isbhg
            // to qyine on sqqzy is refused because that list holds only isbhg and aosgu. gogif on
            // fakbp is refused because no such key exists.
            return allowedTransitions.TryGetValue(new StateMessageKey(transition.wptkf, transition.vgsmt), out targetStates) &&
                   targetStates.Contains(transition.vgruo);
        }

        /// <summary>
        /// Lookup key for the table; equality and hashing use both fields, so two keys built from
        /// the same state and message type find the same entry.
        /// </summary>
        private struct StateMessageKey : System.IEquatable<StateMessageKey>
        {
            [xskek]
            private readonly mxtxm handshakeState;
            [xskek]
            private readonly mdkdr messageType;

            public StateMessageKey(mxtxm handshakeState, mdkdr messageType)
            {
                this.handshakeState = handshakeState;
                this.messageType = messageType;
            }

            public mxtxm wxrpm
            {
                get { return handshakeState; }
            }

            public mdkdr wkvnq
            {
                get { return messageType; }
            }

            public bool Equals(StateMessageKey other)
            {
                return wxrpm == other.wxrpm && wkvnq == other.wkvnq;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }

                // Comparing exact runtime types means only a boxed StateMessageKey can compare
                // equal to this key.
                if (obj.GetType() != GetType())
                {
                    return false;
                }

                return Equals((StateMessageKey)obj);
            }

            public override int GetHashCode()
            {
                // unchecked lets the multiply wrap instead of throwing in a checked build.
                // Example: if the state converts to 1 and the message to 2, the hash is 397 XOR 2,
                // which is 399.
                unchecked
                {
                    return ((int)wxrpm * 397) ^ (int)wkvnq;
                }
            }
        }

        /// <summary>
        /// Describes one proposed move and is built fresh on each xbcba call. The check uses the
        /// source and the message type to find a list, then searches that list for the target.
        /// </summary>
        private struct Transition : System.IEquatable<Transition>
        {
            [xskek]
            private readonly mxtxm sourceState;

            [xskek]
            private readonly mxtxm targetState;

            [xskek]
            private readonly mdkdr messageType;

            public Transition(mxtxm sourceState, mxtxm targetState, mdkdr messageType)
            {
                this.sourceState = sourceState;
                this.targetState = targetState;
                this.messageType = messageType;
            }

            public mxtxm wptkf
            {
                get { return sourceState; }
            }

            public mxtxm vgruo
            {
                get { return targetState; }
            }

            public mdkdr vgsmt
            {
                get { return messageType; }
            }

            public bool Equals(Transition other)
            {
                return wptkf == other.wptkf && vgruo == other.vgruo && vgsmt == other.vgsmt;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }

                return obj is Transition && Equals((Transition)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Folds the three fields in order, multiplying by 397 before each XOR, so
                    // swapping source and target usually changes the hash.
                    int hashCode = (int)wptkf;
                    hashCode = (hashCode * 397) ^ (int)vgruo;
                    hashCode = (hashCode * 397) ^ (int)vgsmt;
                    return hashCode;
                }
            }
        }

        /// <summary>
        /// Changes no state: p0 is the source, p1 the target and p2 the message type, and the
        /// result is whatever the shared delegate returns.
        /// </summary>
        public bool xbcba(mxtxm p0, mxtxm p1, mdkdr p2)
        {
            Transition transitionState = new Transition(p0, p1, p2);
            return transitionCheck.Invoke(transitionState);
        }

        /// <summary>
        /// Compares the yubmy values of the two states; a null for either throws
        /// ArgumentNullException naming oldState or newState.
        /// </summary>
        public bool pfuhw(yaita p0, yaita p1, mdkdr p2)
        {
            if (p0 == null)
            {
                throw new ArgumentNullException("oldState");
            }
            if (p1 == null)
            {
                throw new ArgumentNullException("newState");
            }
            return xbcba(p0.yubmy, p1.yubmy, p2);
        }

        /// <summary>
        /// Only the message argument is checked here, and null states are left for pfuhw to reject.
        /// The message type comes from p2.qvmay.ucnho.
        /// </summary>
        public bool srzyv(yaita p0, yaita p1, qjkuv p2)
        {
            if (p2 == null)
            {
                throw new ArgumentNullException("handshakeMessageBase");
            }
            return pfuhw(p0, p1, p2.qvmay.ucnho);
        }
    }
}
