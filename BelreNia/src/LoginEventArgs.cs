/*
 * Carries an account and password pair as event data; both are set once, in the constructor, and
 * only read afterwards.
 */
using System;

namespace BelreNia
{
    public class LoginEventArgs : EventArgs
    {
        public string UserID { get; private set; }
        public string UserPsd { get; private set; }

        public LoginEventArgs(string userID, string userPsd)
        {
            this.UserID = userID;
            this.UserPsd = userPsd;
        }
    }
}
