/*
 * Checks TLS 1.3 handshake pieces directly through their types: HandshakeStateFactory creating
 * start and follow-on states, HandshakeMessageContext ownership of its message and key schedule,
 * AcceptingTransitionPolicy, the fatla transition table in its three query forms, and the yqptc
 * step value. Small nested fakes at the end record disposal or carry just a kind, so each test
 * observes ownership and lookups without running a real handshake.
 */
using System;
using hqclv;
using Rebex;
using Rebex.Net;
using Xunit;

namespace Security.Tests
{
    public class Tls13HandshakeTests
    {
        [Fact]
        public void StateFactory_StartsWithIdAndLogAndEachNextStateFollowsTheGivenOne()
        {
            var log = new NullLog();
            using var factory = new HandshakeStateFactory();
            var server = (HandshakeState)factory.CreateServerState(9, log);
            var client = (HandshakeState)factory.CreateClientState(7, log);

            Assert.IsType<ServerStartState>(server);
            Assert.Equal(9, server.ConnectionId);
            Assert.IsType<ClientStartState>(client);
            Assert.Same(log, client.Log);
            // Every enum value is tried, so a kind without a matching class named kind + "State"
            // fails here.
            foreach (HandshakeStateKind kind in Enum.GetValues(typeof(HandshakeStateKind)))
            {
                var next = (HandshakeState)factory.CreateNextState(client, kind);
                Assert.Equal(kind + "State", next.GetType().Name);
                // The start kinds are left out of this check; only follow-on states must carry
                // over the id 7 and the log from client.
                if (kind != HandshakeStateKind.ClientStart && kind != HandshakeStateKind.ServerStart)
                {
                    Assert.Equal(7, next.ConnectionId);
                    Assert.Same(log, next.Log);
                }
            }
        }

        [Fact]
        public void StateFactory_DisposesAnOverrideOnceThenThrowsAndRejectsNullLog()
        {
            var random = new CountingRandom();
            var factory = new HandshakeStateFactory(new TlsServices { RandomGenerator = new Option<IRandomGenerator>(random) });
            Assert.Throws<ArgumentNullException>(() => factory.CreateClientState(1, null));
            Assert.Throws<ArgumentNullException>(() => factory.CreateServerState(1, null));

            // The factory disposes the RandomGenerator override; the second Dispose must not
            // dispose it again, so Disposals stays 1.
            factory.Dispose();
            factory.Dispose();

            Assert.Equal(1, random.Disposals);
            Assert.Throws<ObjectDisposedException>(() => factory.CreateClientState(1, new NullLog()));
        }

        [Fact]
        public void MessageContext_DisposesItsCloneAndMessageButNotAReleasedSchedule()
        {
            var schedule = new TrackedSchedule();
            var message = new TrackedMessage();
            // With both trailing flags true the context holds a clone of schedule rather than
            // schedule itself, which the NotSame assertion below confirms.
            var context = new HandshakeMessageContext(message, new Option<KeySchedule>(schedule), true, true);
            var clone = (TrackedSchedule)context.KeySchedule.ValueOr(null);
            var released = new HandshakeMessageContext(new TrackedMessage(), new Option<KeySchedule>(schedule), true);
            var releasedClone = (TrackedSchedule)released.KeySchedule.ValueOr(null);
            // Releasing the schedule before Dispose keeps that context from disposing it.
            released.ReleaseKeySchedule();

            context.Dispose();
            released.Dispose();

            Assert.NotSame(schedule, clone);
            Assert.True(clone.Disposed);
            Assert.True(message.Disposed);
            // The schedule passed in is disposed by neither context.
            Assert.False(schedule.Disposed);
            Assert.False(releasedClone.Disposed);
        }

        [Fact]
        public void MessageContext_ThrowsWhenDisposedOrGivenNull()
        {
            var context = new HandshakeMessageContext(new TrackedMessage(), new Option<KeySchedule>());
            context.Dispose();

            Assert.Throws<ObjectDisposedException>(() => context.Message);
            // ReleaseKeySchedule checks disposal too, so no schedule can be handed out after
            // Dispose.
            Assert.Throws<ObjectDisposedException>(() => context.ReleaseKeySchedule());
            Assert.Throws<ArgumentNullException>(() => new HandshakeMessageContext(null, new Option<KeySchedule>()));
            // An absent schedule is an empty Option; a null Option itself is rejected.
            Assert.Throws<ArgumentNullException>(() => new HandshakeMessageContext(new TrackedMessage(), null));
        }

        [Fact]
        public void AcceptingPolicy_AcceptsEveryStep()
        {
            var policy = new AcceptingTransitionPolicy();

            // Unrelated kinds, null states and a null message are all accepted.
            Assert.True(policy.IsKindTransitionAllowed(HandshakeStateKind.ServerConnected, HandshakeStateKind.ClientStart, HandshakeType.Finished));
            Assert.True(policy.IsStateTransitionAllowed(null, null, HandshakeType.KeyUpdate));
            Assert.True(policy.IsMessageAllowed(null, null, null));
        }

        [Fact]
        public void TransitionTable_AcceptsOnlyItsRowsInEachForm()
        {
            var rules = new fatla();

            // The same query is repeated further down and must give the same answer, while
            // changing only the target or only the source with message kind tkkjo is rejected.
            Assert.True(rules.xbcba(mxtxm.qyine, mxtxm.lkqxx, mdkdr.tkkjo));
            Assert.False(rules.xbcba(mxtxm.qyine, mxtxm.qpruv, mdkdr.tkkjo));
            Assert.False(rules.xbcba(mxtxm.gogif, mxtxm.isbhg, mdkdr.tkkjo));
            Assert.True(rules.xbcba(mxtxm.qyine, mxtxm.lkqxx, mdkdr.tkkjo));
            // A kind may also move to itself when the table lists that pair for sqqzy.
            Assert.True(rules.xbcba(mxtxm.xhxdi, mxtxm.xhxdi, mdkdr.sqqzy));
            // The State overload takes each kind from yubmy: this pair is allowed for thajb but
            // not for sqqzy.
            Assert.True(rules.pfuhw(new State(mxtxm.gogif), new State(mxtxm.isbhg), mdkdr.thajb));
            Assert.False(rules.pfuhw(new State(mxtxm.gogif), new State(mxtxm.isbhg), mdkdr.sqqzy));
            // The Message overload reads the kind through qvmay.ucnho, so between these states
            // svuwi passes and nxhgp does not.
            Assert.True(rules.srzyv(new State(mxtxm.sqbzo), new State(mxtxm.sbglh), new Message(mdkdr.svuwi)));
            Assert.False(rules.srzyv(new State(mxtxm.sqbzo), new State(mxtxm.sbglh), new Message(mdkdr.nxhgp)));
        }

        [Fact]
        public void TransitionTable_RejectsNullStatesAndMessage()
        {
            var rules = new fatla();
            var state = new State(mxtxm.gogif);

            // Each overload checks its arguments, and the reported parameter names are part of
            // what is asserted.
            Assert.Equal("oldState", Assert.Throws<ArgumentNullException>(() => rules.pfuhw(null, state, mdkdr.thajb)).ParamName);
            Assert.Equal("newState", Assert.Throws<ArgumentNullException>(() => rules.srzyv(state, null, new Message(mdkdr.thajb))).ParamName);
            Assert.Equal("handshakeMessageBase", Assert.Throws<ArgumentNullException>(() => rules.srzyv(state, state, null)).ParamName);
        }

        [Fact]
        public void Step_CarriesNextStateItsKindKeyScheduleAndMessages()
        {
            var state = new State(mxtxm.dtweq);

            var step = new yqptc(state, new Message(mdkdr.eaopm));

            Assert.Same(state, step.psbzu);
            Assert.Equal(mxtxm.dtweq, step.gegkq);
            // zjsgh is the state's own qeigs instance, not a copy.
            Assert.Same(state.qeigs, step.zjsgh);
            Assert.Equal(1, step.rcfxy.Count);
            // Built without messages, rcfxy is empty rather than null.
            Assert.Equal(0, new yqptc(state).rcfxy.Count);
        }

        private sealed class NullLog : ILogWriter
        {
            public void Write(LogLevel level, Type objectType, int objectId, string area, string message) { }
        }

        private sealed class CountingRandom : IRandomGenerator
        {
            public int Disposals;

            /// <summary>
            /// Counts calls so a second factory Dispose can be shown not to dispose again.
            /// </summary>
            public void Dispose() => Disposals++;
        }

        private sealed class TrackedSchedule : KeySchedule
        {
            public bool Disposed;

            public override void Dispose() => Disposed = true;
        }

        private sealed class TrackedMessage : HandshakeMessage
        {
            public bool Disposed;

            public override string GetDescription() => "message";

            public override void Dispose() => Disposed = true;
        }

        /// <summary>
        /// Minimal state: a fixed kind from the constructor and a fresh qeigs.
        /// </summary>
        private sealed class State : yaita
        {
            public State(mxtxm kind) => yubmy = kind;

            public mxtxm yubmy { get; }

            public pinlo<qbajy> qeigs { get; } = new pinlo<qbajy>();
        }

        /// <summary>
        /// Acts as its own header, so qvmay returns this and the kind read from it is ucnho.
        /// </summary>
        private sealed class Message : qjkuv, MessageHeader
        {
            public Message(mdkdr kind) => ucnho = kind;

            public MessageHeader qvmay => this;

            public mdkdr ucnho { get; }
        }
    }
}
