/*
 * Carries the queued symbol that MdUnSubscribe offers when room opens under the quota.
 */
using System;

namespace BelreNia
{
    public class PendingSymbolRegisterArgs : EventArgs
    {
        public string RegisteringSymbol { get;  private set; }

        public PendingSymbolRegisterArgs(string symbol)
        {
            this.RegisteringSymbol = symbol;
        }
    }
}
