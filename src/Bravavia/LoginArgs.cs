/*
 * Carries a login outcome to event handlers: a success flag plus the optional SmartFoxServer
 * event, which is null when none is given.
 */
namespace Bravavia
{
    using Sfs2X.Core;
    using System;

    public class LoginArgs : EventArgs
    {
        public LoginArgs(bool success, BaseEvent baseEvent = null)
        {
            Success = success;
            BaseEvent = baseEvent;
        }

        public bool Success
        {
            get;
            set;
        }

        public BaseEvent BaseEvent
        {
            get;
            set;
        }
    }
}
