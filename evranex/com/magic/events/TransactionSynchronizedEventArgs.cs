/*
 * Event arguments wrapping a TinCanTransaction passed to the constructor.
 */
using evranex.com.magic.vo;
using System;

namespace evranex.com.magic.events
{
    public class TransactionSynchronizedEventArgs : EventArgs
    {
        public TransactionSynchronizedEventArgs(TinCanTransaction objTincanInfo)
        {
            TransactionInfo = objTincanInfo;
        }

        /// <summary>
        /// The private setter means only the constructor assigns it, so handlers cannot swap in
        /// another instance.
        /// </summary>
        public TinCanTransaction TransactionInfo
        {
            get;
            private set;
        }
    }
}
