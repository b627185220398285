/*
 * Holds a next state together with the messages paired with it. Each constructor chains into the
 * last one, which rejects a null state and keeps the state along with its yubmy and qeigs values.
 */
using System;

namespace hqclv
{
    internal class yqptc
    {
        public yqptc(yaita nextState)
            : this(nextState, oriok<vtxvh>.pkiit)
        {
        }

        /// <summary>
        /// Wraps the single message in a one-element list, paired with nextState.qeigs and two
        /// false flags. nextState is read here, before the chained constructor's null check runs.
        /// </summary>
        public yqptc(yaita nextState, qjkuv toSendMessage)
            : this(nextState, (oriok<vtxvh>)new[] { new vtxvh(toSendMessage, nextState.qeigs, false, false) })
        {
        }

        public yqptc(yaita nextState, oriok<vtxvh> messageWithKeySchedulePairs)
        {
            if (nextState == null)
            {
                throw new ArgumentNullException("nextState");
            }
            psbzu = nextState;
            gegkq = nextState.yubmy;
            zjsgh = nextState.qeigs;
            rcfxy = messageWithKeySchedulePairs;
        }

        public mxtxm gegkq { get; private set; }

        public yaita psbzu { get; private set; }

        public oriok<vtxvh> rcfxy { get; private set; }

        public pinlo<qbajy> zjsgh { get; private set; }

        public override string ToString()
        {
            return vcsjx.zqzqm("NextState: {0}",gegkq);
        }
    }
}
