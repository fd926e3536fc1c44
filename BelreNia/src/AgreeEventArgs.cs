/*
 * Carries the user's answer from the agreement dialog: true for agree, false for decline.
 */
using System;

namespace BelreNia
{
    public class AgreeEventArgs : EventArgs
    {
        public bool UserAgreed { get; private set; }

        public AgreeEventArgs(bool userAgreed)
        {
            this.UserAgreed = userAgreed;
        }
    }
}
